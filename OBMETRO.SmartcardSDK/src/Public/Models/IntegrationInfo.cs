using System;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// Contains information about a scheme integration.
    /// </summary>
    public class IntegrationInfo
    {
        /// <summary>
        /// Image and text fields are plain strings with no format checks; they default to null.
        /// </summary>
        private string integrationId;

        private string integrationName;

        private string description;

        private string logoThumbnail;

        private string logo;

        private string supportNumber;

        /// <summary>
        /// Nullable, so null can stand for "no error recorded", which is distinct from any enum
        /// value.
        /// </summary>
        private SyncErrorCode? lastSyncErrorCode;

        /// <summary>
        /// A non-nullable DateTime; if unset it holds DateTime.MinValue rather than null. Its Kind
        /// is not enforced, despite the UTC name.
        /// </summary>
        private DateTime lastServerUpdatedDateUTC;

        /// <summary>
        /// Constructor.
        /// </summary>
        public IntegrationInfo()
        {

        }

        /// <summary>
        /// Integration identifier.
        /// </summary>
        public string IntegrationId
        {
            get => integrationId;
            set => integrationId = value;
        }

        /// <summary>
        /// Integration display name.
        /// </summary>
        public string IntegrationName
        {
            get => integrationName;
            set => integrationName = value;
        }

        /// <summary>
        /// Integration description.
        /// </summary>
        public string Description
        {
            get => description;
            set => description = value;
        }

        /// <summary>
        /// Integration logo thumbnail.
        /// </summary>
        public string LogoThumbnail
        {
            get => logoThumbnail;
            set => logoThumbnail = value;
        }

        /// <summary>
        /// Integration logo.
        /// </summary>
        public string Logo
        {
            get => logo;
            set => logo = value;
        }

        /// <summary>
        /// Scheme support phone number.
        /// </summary>
        public string SupportNumber
        {
            get => supportNumber;
            set => supportNumber = value;
        }

        /// <summary>
        /// Gets the last sync error code.
        /// </summary>
        public SyncErrorCode? LastSyncErrorCode
        {
            // The setter is public even though the doc comment says "Gets".
            get => lastSyncErrorCode;
            set => lastSyncErrorCode = value;
        }

        /// <summary>
        /// Gets the date this scheme was last updated and synced on the server.
        /// </summary>
        public DateTime LastServerUpdatedDateUTC
        {
            // Compare this value to UTC times only. Kind is not checked here.
            get => lastServerUpdatedDateUTC;
            set => lastServerUpdatedDateUTC = value;
        }
    }
}
