/*
 * Holds a stored record of a scheme for LiteDB, keyed by Identifier. Beside the display fields, it
 * keeps two regex patterns as strings, a resolver string, an endpoint string, a list of hardware
 * types, a data schema, a list of integration strings, two visibility flags, a last-updated time
 * and a metadata string. Hardware types and the data schema are stored inside the scheme document.
 * Integrations are only a list of strings, and they are not linked to DBIntegrationInfo records
 * here.
 */
using System;
using System.Collections.Generic;

using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class DBSchemeInfo
    {

        private string _Identifier = null;
        private string _Name = null;
        private string _Description = null;
        private string _Logo = null;
        private string _LogoThumbnail = null;
        /// <summary>
        /// Held only as pattern text; nothing here compiles or checks it, so a bad pattern fails
        /// only when some code uses it.
        /// </summary>
        private string _MemberIdentifierRegex = null;
        private string _SupportTelephoneNumber = null;
        private string _Resolver = null;
        /// <summary>
        /// Each entry carries its own IsDefault flag, and nothing here stops two entries, or none,
        /// from being marked as default.
        /// </summary>
        private List<DBHardwareType> _HardwareTypes = null;
        private DBDataSchema _DataSchema = null;
        /// <summary>
        /// Plain strings, not embedded integration records; the list is null, not empty, until it
        /// is assigned.
        /// </summary>
        private List<string> _Integrations = null;
        /// <summary>
        /// IsHidden and IsSearchable are independent and both start false.
        /// </summary>
        private bool _IsHidden = false;
        private bool _IsSearchable = false;
        /// <summary>
        /// Stays DateTime.MinValue until it is set, so it orders before any real update time.
        /// </summary>
        private DateTime _DateLastUpdated = DateTime.MinValue;
        private string _MemberDownloadEndpoint = null;
        private string _ShortName = null;
        /// <summary>
        /// Another pattern kept as text and not checked here.
        /// </summary>
        private string _StaticQRRegex = null;
        /// <summary>
        /// A string here, and so it is persisted, unlike the object-typed Metadata on
        /// DBHardwareType, which LiteDB skips.
        /// </summary>
        private string _Metadata = null;
        

        public DBSchemeInfo()
        {

        }

        /// <summary>
        /// Identifier is the LiteDB _id, so each scheme is one document.
        /// </summary>
        [BsonId]
        public string Identifier { get => _Identifier; set => _Identifier = value; }
        public string Name { get => _Name; set => _Name = value; }
        public string Description { get => _Description; set => _Description = value; }
        public string Logo { get => _Logo; set => _Logo = value; }
        public string LogoThumbnail { get => _LogoThumbnail; set => _LogoThumbnail = value; }
        public string MemberIdentifierRegex { get => _MemberIdentifierRegex; set => _MemberIdentifierRegex = value; }
        public string SupportTelephoneNumber { get => _SupportTelephoneNumber; set => _SupportTelephoneNumber = value; }
        public string Resolver { get => _Resolver; set => _Resolver = value; }
        public List<DBHardwareType> HardwareTypes { get => _HardwareTypes; set => _HardwareTypes = value; }

        public DBDataSchema DataSchema { get => _DataSchema; set => _DataSchema = value; }
        public List<string> Integrations { get => _Integrations; set => _Integrations = value; }
        public bool IsHidden { get => _IsHidden; set => _IsHidden = value; }
        public bool IsSearchable { get => _IsSearchable; set => _IsSearchable = value; }
        public DateTime DateLastUpdated { get => _DateLastUpdated; set => _DateLastUpdated = value; }
        public string MemberDownloadEndpoint { get => _MemberDownloadEndpoint; set => _MemberDownloadEndpoint = value; }
        public string ShortName { get => _ShortName; set => _ShortName = value; }
        public string StaticQRRegex { get => _StaticQRRegex; set => _StaticQRRegex = value; }
        public string Metadata { get => _Metadata; set => _Metadata = value; }
        
    }

}
