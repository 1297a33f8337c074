/*
 * Returns a smartcard Guid, its CardData and a flag telling whether a card sync is needed, as the
 * answer to a validated card data request.
 */
using OBMETRO.SmartcardSDK.Public.Models;
using System;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class GetValidatedCardDataResponse
    {
        private Guid smartcardId;
        private CardData data;
        /// <summary>
        /// A bool defaults to false, so a flag that was never set reads as no sync required.
        /// </summary>
        private bool isCardSyncRequired;

        public Guid SmartcardId {
            get { return this.smartcardId; }
            set { this.smartcardId = value; }
        }
        
        public CardData Data {
            get { return this.data; }
            set { this.data = value; }
        }
        
        public bool IsCardSyncRequired {
            get { return this.isCardSyncRequired; }
            set { this.isCardSyncRequired = value; }
        }

    }
}
