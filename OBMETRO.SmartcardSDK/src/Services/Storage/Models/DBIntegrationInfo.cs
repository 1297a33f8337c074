/*
 * Holds a stored record of an integration for LiteDB, keyed by Identifier. It keeps display text,
 * logos, a support number, a last-updated time, a nested data schema and JCOP metadata. It has no
 * behaviour; LiteDB's default mapping stores DataSchema and JCOPMetadata as embedded documents
 * inside the record.
 */
using System;

using OBMETRO.SmartcardSDK.Models;

using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class DBIntegrationInfo
    {

        private string _Identifier = null;
        private string _Name = null;
        private string _Description = null;
        private string _Logo = null;
        private string _LogoThumbnail = null;
        private string _SupportTelephoneNumber = null;
        /// <summary>
        /// Stays DateTime.MinValue until it is set, so an unset record compares as older than any
        /// real update time.
        /// </summary>
        private DateTime _DateLastUpdated = DateTime.MinValue;
        /// <summary>
        /// Null until it is assigned; when set, it is stored inside this record and not in its own
        /// collection.
        /// </summary>
        private DBDataSchema _DataSchema = null;
        private JCOPMetadata _JCOPMetadata = null;


        public DBIntegrationInfo()
        {

        }

        /// <summary>
        /// Identifier becomes the LiteDB _id, so saving a second integration with the same
        /// identifier refers to the same document.
        /// </summary>
        [BsonId]
        public string Identifier
        {
            get => _Identifier;
            set => _Identifier = value;
        }

        public string Name
        {
            get => _Name;
            set => _Name = value;
        }

        public string Description
        {
            get => _Description;
            set => _Description = value;
        }

        public string Logo
        {
            get => _Logo;
            set => _Logo = value;
        }

        public string LogoThumbnail
        {
            get => _LogoThumbnail;
            set => _LogoThumbnail = value;
        }

        public string SupportTelephoneNumber
        {
            get => _SupportTelephoneNumber;
            set => _SupportTelephoneNumber = value;
        }

        public DateTime DateLastUpdated
        {
            get => _DateLastUpdated;
            set => _DateLastUpdated = value;
        }

        public DBDataSchema DataSchema
        {
            get => _DataSchema;
            set => _DataSchema = value;
        }

        public JCOPMetadata JCOPMetadata
        {
            get => _JCOPMetadata;
            set => _JCOPMetadata = value;
        }
    }

}
