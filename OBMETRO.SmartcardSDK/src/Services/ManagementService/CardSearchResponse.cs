/*
 * Holds the CardData list found by a card search; ResultList stays null until assigned, not an
 * empty list.
 */
using OBMETRO.SmartcardSDK.Public.Models;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class CardSearchResponse
    {
        private List<CardData> resultList;

        public List<CardData> ResultList {
            get { return this.resultList; }
            set { this.resultList = value; }
        }

    }
}
