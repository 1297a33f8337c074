/*
 * Pairs a smartcard Guid with its last seen CardData; SmartcardId reads as Guid.Empty when never
 * set, and Data stays null.
 */
using OBMETRO.SmartcardSDK.Public.Models;
using System;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class SmartcardsLastSeenDataResponse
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
