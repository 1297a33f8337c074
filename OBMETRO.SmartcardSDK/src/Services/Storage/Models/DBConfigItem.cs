
/*
 * Holds one named configuration entry for LiteDB. There are separate slots for a string, a byte
 * array, an int and a tick count, so one document type can hold a setting of any of these kinds.
 */
using LiteDB;

namespace OBMETRO.SmartcardSDK.Services.Storage.Models
{
    class DBConfigItem
    {

        private string _Name = null;
        private string _StringValue = null;
        private byte[] _ByteArrayValue = null;
        private int _IntValue = 0;
        private long _DateTickValue = 0;


        public DBConfigItem()
        {

        }

        /// <summary>
        /// BsonId makes Name the document _id, so each name can appear only once per collection.
        /// </summary>
        [BsonId]
        public string Name { get => _Name; set => _Name = value; }
        public string StringValue { get => _StringValue; set => _StringValue = value; }
        public byte[] ByteArrayValue { get => _ByteArrayValue; set => _ByteArrayValue = value; }
        public int IntValue { get => _IntValue; set => _IntValue = value; }
        public long DateTickValue { get => _DateTickValue; set => _DateTickValue = value; }

    }

}
