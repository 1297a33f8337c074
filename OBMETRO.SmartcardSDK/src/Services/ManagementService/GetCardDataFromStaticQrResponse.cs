/*
 * Pairs a smartcard Guid with its CardData as the answer to a static QR lookup. SmartcardId is a
 * value type, so it reads as Guid.Empty rather than null when never set.
 */
using OBMETRO.SmartcardSDK.Public.Models;
using System;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class GetCardDataFromStaticQRResponse
    {
        private Guid smartcardId;
        private CardData data;

        public Guid SmartcardId {
            get { return this.smartcardId; }
            set { this.smartcardId = value; }
        }
        
        public CardData Data {
            get { return this.data; }
            set { this.data = value; }
        }

    }
}
