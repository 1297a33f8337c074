/*
 * Carries what an app instance sends to register: app and version details, device details, a
 * public key and an integer challenge. The class is marked [DataContract] and every property
 * [DataMember], so a serializer that honours these attributes writes the properties and leaves the
 * private backing fields out.
 */
using System;
using System.Runtime.Serialization;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    [DataContract]
	internal class RegisterAppInstanceRequest
    {
        private string appIdentifier;
        /// <summary>
        /// An int cannot be null, so a challenge that was never set is sent as 0.
        /// </summary>
        private int challenge;
        private string version;
        private string hardwareIdentifier;
        private string friendlyName;
        /// <summary>
        /// The key travels as a plain string; this class neither checks nor converts its format.
        /// </summary>
        private string publicKey;
        private string osVersion;
        /// <summary>
        /// This member has no counterpart in UpdateAppRegistrationRequest, so the device model can
        /// only be sent at registration.
        /// </summary>
        private string deviceModel;

        [DataMember]
        public string AppIdentifier {
            get { return this.appIdentifier; }
            set { this.appIdentifier = value; }
        }
        
        [DataMember]
        public int Challenge {
            get { return this.challenge; }
            set { this.challenge = value; }
        }
        
        [DataMember]
        public string Version {
            get { return this.version; }
            set { this.version = value; }
        }
        
        [DataMember]
        public string HardwareIdentifier {
            get { return this.hardwareIdentifier; }
            set { this.hardwareIdentifier = value; }
        }
        
        [DataMember]
        public string FriendlyName {
            get { return this.friendlyName; }
            set { this.friendlyName = value; }
        }
        
        [DataMember]
        public string PublicKey {
            get { return this.publicKey; }
            set { this.publicKey = value; }
        }
        
        [DataMember]
        public string OsVersion {
            get { return this.osVersion; }
            set { this.osVersion = value; }
        }
        
        [DataMember]
        public string DeviceModel {
            get { return this.deviceModel; }
            set { this.deviceModel = value; }
        }

    }
}
