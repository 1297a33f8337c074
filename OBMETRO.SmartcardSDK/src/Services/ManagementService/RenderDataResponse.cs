/*
 * Carries a batch of DBRenderResource items together with a delta token string.
 */
using OBMETRO.SmartcardSDK.Services.Storage;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class RenderDataResponse
    {
        private List<DBRenderResource> data;
        /// <summary>
        /// The token is opaque here; this class neither parses nor checks it.
        /// </summary>
        private string deltaToken;

        public List<DBRenderResource> Data {
            get { return this.data; }
            set { this.data = value; }
        }
        
        public string DeltaToken {
            get { return this.deltaToken; }
            set { this.deltaToken = value; }
        }

    }
}
