using System;

namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// Contains information about a loyalty scheme.
    /// </summary>
    public class SchemeInfo
    {
        /// <summary>
        /// Shares its layout with IntegrationInfo; apply any field change to both types.
        /// </summary>
        private string schemeId;

        private string schemeName;

        private string description;

        private string logoThumbnail;

        private string logo;

        private string supportNumber;

        /// <summary>
        /// Defaults to 0, which cannot be told apart from a render that has no valid assets.
        /// </summary>
        private int renderItemCount;

        /// <summary>
        /// A null value means no sync error code was recorded.
        /// </summary>
        private SyncErrorCode? lastSyncErrorCode;

        /// <summary>
        /// Defaults to DateTime.MinValue when never set. Kind is not enforced.
        /// </summary>
        private DateTime lastServerUpdatedDateUTC;

        private string shortName;

        private string memberDownloadEndpoint;

        /// <summary>
        /// Defaults to false, so a scheme whose flag was never set reads as not searchable.
        /// </summary>
        private bool isSearchable;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SchemeInfo()
        {
        }

        /// <summary>
        /// Internal unique identifier for the scheme.
        /// </summary>
        public string SchemeId
        {
            get => schemeId;
            set => schemeId = value;
        }

        /// <summary>
        /// Scheme display name.
        /// </summary>
        public string SchemeName
        {
            get => schemeName;
            set => schemeName = value;
        }

        /// <summary>
        /// Scheme description.
        /// </summary>
        public string Description
        {
            get => description;
            set => description = value;
        }

        /// <summary>
        /// Scheme logo thumbnail.
        /// </summary>
        public string LogoThumbnail
        {
            get => logoThumbnail;
            set => logoThumbnail = value;
        }

        /// <summary>
        /// Scheme logo.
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
        /// Gets the number of valid assets in the current scheme render.
        /// </summary>
        public int RenderItemCount
        {
            // Nothing here bounds this value; a negative count would be stored as given.
            get => renderItemCount;
            set => renderItemCount = value;
        }

        /// <summary>
        /// Gets the last sync error code.
        /// </summary>
        public SyncErrorCode? LastSyncErrorCode
        {
            get => lastSyncErrorCode;
            set => lastSyncErrorCode = value;
        }

        /// <summary>
        /// Gets the date this scheme was last updated and synced on the server.
        /// </summary>
        public DateTime LastServerUpdatedDateUTC
        {
            get => lastServerUpdatedDateUTC;
            set => lastServerUpdatedDateUTC = value;
        }

        /// <summary>
        /// Gets the scheme short name.
        /// </summary>
        public string ShortName
        {
            get => shortName;
            set => shortName = value;
        }

        /// <summary>
        /// Gets or sets the member download endpoint for the scheme.
        /// </summary>
        public string MemberDownloadEndpoint
        {
            // Stored as a raw string; it is not parsed or validated as a URI.
            get => memberDownloadEndpoint;
            set => memberDownloadEndpoint = value;
        }

        /// <summary>
        /// Gets or sets whether the scheme is searchable.
        /// </summary>
        public bool IsSearchable
        {
            get => isSearchable;
            set => isSearchable = value;
        }
    }
}
