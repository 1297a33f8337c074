using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    /// <summary>
    /// A hardware type stored with a scheme. Only the name, identifier and JSON metadata are
    /// persisted.
    /// </summary>
    class DBHardwareType
    {
        private object _Metadata = null;
        private object _MetadataJSON = null;
        private string _Name = null;
        private string _Identifier = null;
        private object _Atrs = null;


        public DBHardwareType()
        {

        }

        /// <summary>
        /// Ignored by the store, so this in-memory metadata is lost on save and reload.
        /// MetadataJSON is the form that persists.
        /// </summary>
        [BsonIgnore]
        public object Metadata { get => _Metadata; set => _Metadata = value; }
        public object MetadataJSON { get => _MetadataJSON; set => _MetadataJSON = value; }
        public string Name { get => _Name; set => _Name = value; }
        public string Identifier { get => _Identifier; set => _Identifier = value; }
        /// <summary>
        /// Also ignored by the store, so the ATR list is null after a scheme is loaded back from
        /// the store.
        /// </summary>
        [BsonIgnore]
        public object Atrs { get => _Atrs; set => _Atrs = value; }
    }

}
