/*
 * Pairs a smartcard Guid with the CardData read through a static QR code; SmartcardId reads as
 * Guid.Empty when never set.
 */
using OBMETRO.SmartcardSDK.Public.Models;
using System;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class SmartcardsReadByStaticQRResponse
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
