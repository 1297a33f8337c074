/*
 * Holds the results of scheme queries. GetSchemeListResult carries lists of schemes and
 * integrations plus an image library count, while GetSchemeResult carries a single scheme. Both
 * record when a sync was last attempted and its error code. Every member starts empty: references
 * and nullables are null and the count is 0.
 */
using OBMETRO.SmartcardSDK.Public.Models;
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Public
{
    public class GetSchemeListResult
    {
        /// <summary>
        /// A public field rather than a property, unlike every other member of the class.
        /// </summary>
        public DateTime? LastSyncAttemptDateLocal;
        private SyncErrorCode? _LastSyncErrorCode;
        private int _ImageLibraryCount;
        private List<SchemeInfo> _SchemeInfoList;
        private List<IntegrationInfo> _IntegrationInfoList;

        public GetSchemeListResult()
        {
        }

        public SyncErrorCode? LastSyncErrorCode
        {
            get
            {
                return _LastSyncErrorCode;
            }
            set
            {
                _LastSyncErrorCode = value;
            }
        }

        public int ImageLibraryCount
        {
            get
            {
                return _ImageLibraryCount;
            }
            set
            {
                _ImageLibraryCount = value;
            }
        }

        /// <summary>
        /// The list is kept by reference; setting it does not copy it.
        /// </summary>
        public List<SchemeInfo> SchemeInfoList
        {
            get
            {
                return _SchemeInfoList;
            }
            set
            {
                _SchemeInfoList = value;
            }
        }

        public List<IntegrationInfo> IntegrationInfoList
        {
            get
            {
                return _IntegrationInfoList;
            }
            set
            {
                _IntegrationInfoList = value;
            }
        }
    }

    /// <summary>
    /// Single-scheme counterpart of GetSchemeListResult, with the same two sync members.
    /// </summary>
    public class GetSchemeResult
    {
        public DateTime? LastSyncAttemptDateLocal;
        private SyncErrorCode? _LastSyncErrorCode;
        private SchemeInfo _SchemeInfo;

        public GetSchemeResult()
        {
        }

        public SyncErrorCode? LastSyncErrorCode
        {
            get
            {
                return _LastSyncErrorCode;
            }
            set
            {
                _LastSyncErrorCode = value;
            }
        }

        public SchemeInfo SchemeInfo
        {
            get
            {
                return _SchemeInfo;
            }
            set
            {
                _SchemeInfo = value;
            }
        }
    }

}
