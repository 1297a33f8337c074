/*
 * Carries the values used to look up validated card data: an AID string, the CPLC bytes and a list
 * of applet checksums.
 */
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class GetValidatedCardDataRequest
    {
        private string aID;
        private byte[] cPLC;
        /// <summary>
        /// Each checksum is its own byte array, and both the list and the arrays are held by
        /// reference, so later changes by the caller are seen here.
        /// </summary>
        private List<byte[]> appletChecksums;

        public string AID {
            get { return this.aID; }
            set { this.aID = value; }
        }
        
        public byte[] CPLC {
            get { return this.cPLC; }
            set { this.cPLC = value; }
        }
        
        public List<byte[]> AppletChecksums {
            get { return this.appletChecksums; }
            set { this.appletChecksums = value; }
        }

    }
}
