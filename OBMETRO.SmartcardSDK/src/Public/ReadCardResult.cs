using OBMETRO.SmartcardSDK.Public.Models;

namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// Contains information about a loyalty card. Include details about the scheme and any scheme integrations that are 
    /// detected.
    /// </summary>
    public class ReadCardResult
    {
        /// <summary>
        /// The sync fields are only meaningful for cards that need over-the-air provisioning.
        /// </summary>
        private CardData cardData;

        /// <summary>
        /// Defaults to false, so a card that needed no sync also reads false. Check
        /// CardSyncException as well before concluding that a sync failed.
        /// </summary>
        private bool cardSynced;

        /// <summary>
        /// Holds the exception object rather than throwing it; null when no error was stored.
        /// </summary>
        private SmartcardClientException cardSyncException;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReadCardResult()
        {
        }

        /// <summary>
        /// Container for smartcard read data.
        /// </summary>
        public CardData CardData
        {
            get => cardData;
            set => cardData = value;
        }

        /// <summary>
        /// If the card requires syncing to the server and the scheme has been configured for over the air
        /// provisioning, this property indicates if the card was successfully synced and no additional sync is required.
        /// </summary>
        public bool CardSynced
        {
            get => cardSynced;
            set => cardSynced = value;
        }

        /// <summary>
        /// If the card requires syncing to the server and the scheme has been configured for over the air
        /// provisioning, this property represents any errors that were encountered. Consuming apps can provide more specific error
        /// feedback for users based on the <see cref="SmartcardClientException.ErrorCode"/> value. See <see cref="ErrorCode"/> for
        /// more information.
        /// </summary>
        public SmartcardClientException CardSyncException
        {
            get => cardSyncException;
            set => cardSyncException = value;
        }
    }
}
