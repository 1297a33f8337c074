using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalleTec.Model;
using CalleTec.Services;
using GalaSoft.MvvmLight;
using OBMETRO.SmartcardSDK.Public.Models;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// ManualCheckPageViewModel class: search a card by name and scheme and add it to the scan list
    /// </summary>
    public class ManualCheckPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The tabs of the card details. The page's DataTriggers compare ActiveTab by these names.
        /// </summary>
        public enum CardDetailsTab
        {
            GENERAL,
            QUALIFICATIONS,
            COURSESIGNT,
            CITB
        }

        private readonly ICardScanService cardScanService;

        /// <summary>
        /// ManualCheckPageViewModel
        /// </summary>
        /// <param name="cardScanService">Store of the card scans</param>
        public ManualCheckPageViewModel(ICardScanService cardScanService)
        {
            this.cardScanService = cardScanService;
        }

        private CardDetailsTab activeTab;

        /// <summary>
        /// Gets or [sets] the card details tab shown
        /// </summary>
        public CardDetailsTab ActiveTab
        {
            get => activeTab;

            set
            {
                activeTab = value;
                RaisePropertyChanged();
            }
        }

        private List<SchemeInfo> schemeInfoList;

        /// <summary>
        /// Gets or [sets] the schemes offered for the search
        /// </summary>
        public List<SchemeInfo> SchemeInfoList
        {
            get => schemeInfoList;

            set
            {
                schemeInfoList = value;
                RaisePropertyChanged();
            }
        }

        private SchemeInfo selectedScheme;

        /// <summary>
        /// Gets or [sets] the scheme searched in
        /// </summary>
        public SchemeInfo SelectedScheme
        {
            get => selectedScheme;

            set
            {
                selectedScheme = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<BRARIVELAppletData> searchResultsCollection;

        /// <summary>
        /// Gets or [sets] the cards found by the last search
        /// </summary>
        public ObservableCollection<BRARIVELAppletData> SearchResultsCollection
        {
            get => searchResultsCollection;

            set
            {
                searchResultsCollection = value;
                RaisePropertyChanged();
            }
        }

        private BRARIVELAppletData selectedCard;

        /// <summary>
        /// Gets or [sets] the card whose details are shown
        /// </summary>
        public BRARIVELAppletData SelectedCard
        {
            get => selectedCard;

            set
            {
                selectedCard = value;
                RaisePropertyChanged();
            }
        }

        private DateTime cardViewTime;

        /// <summary>
        /// Gets or [sets] the local time the card details were opened
        /// </summary>
        public DateTime CardViewTime
        {
            get => cardViewTime;

            set
            {
                cardViewTime = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Stores the manually checked card as a card scan, so it joins the list of scanned cards
        /// </summary>
        /// <param name="card">The card checked by the user</param>
        public void AddCardToList(BRARIVELAppletData card)
        {
            cardScanService.Create(card);
        }
    }
}
