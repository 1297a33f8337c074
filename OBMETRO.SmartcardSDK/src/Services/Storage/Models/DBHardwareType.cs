/*
 * Describes one hardware type stored with LiteDB. Metadata and Atrs are object-typed and marked
 * BsonIgnore, so LiteDB persists only MetadataJSON, Name, Identifier and IsDefault. After a
 * document is read back, Metadata and Atrs are null until code sets them again.
 */
using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class DBHardwareType
    {
        private object _Metadata = null;
        private string _MetadataJSON = null;
        private string _Name = null;
        private string _Identifier = null;
        private object _Atrs = null;
        private bool _IsDefault = false;


        public DBHardwareType()
        {

        }

        /// <summary>
        /// Not written to the database, so it comes back null on load and MetadataJSON is the
        /// stored form.
        /// </summary>
        [BsonIgnore]
        public object Metadata { get => _Metadata; set => _Metadata = value; }
        public string MetadataJSON { get => _MetadataJSON; set => _MetadataJSON = value; }
        public string Name { get => _Name; set => _Name = value; }
        public string Identifier { get => _Identifier; set => _Identifier = value; }
        /// <summary>
        /// Marks the scheme's default hardware type, whose metadata holds the QR keys; persisted.
        /// </summary>
        public bool IsDefault { get => _IsDefault; set => _IsDefault = value; }
        /// <summary>
        /// Also skipped by LiteDB, so any Atr list attached here exists only in memory.
        /// </summary>
        [BsonIgnore]
        public object Atrs { get => _Atrs; set => _Atrs = value; }
    }

}
