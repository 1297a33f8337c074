/*
 * Carries what an already registered app instance sends to update its registration, keyed by its
 * app instance identifier and holding version, device and public key details plus an integer
 * challenge. With [DataContract] on the class, only the [DataMember] properties are serialized,
 * not the private fields behind them.
 */
using System;
using System.Runtime.Serialization;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    [DataContract]
	internal class UpdateAppRegistrationRequest
    {
        private string appInstanceIdentifier;
        /// <summary>
        /// Sent as 0 when never set, since an int cannot be null.
        /// </summary>
        private int challenge;
        private string version;
        private string hardwareIdentifier;
        private string friendlyName;
        private string publicKey;
        private string osVersion;

        [DataMember]
        public string AppInstanceIdentifier {
            get { return this.appInstanceIdentifier; }
            set { this.appInstanceIdentifier = value; }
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

    }
}
