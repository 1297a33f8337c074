/*
 * Describes one applet: its name, its AID, two TDES key byte arrays, and its lists of photo and
 * XML data stores.
 */
using System.Collections.Generic;

namespace OBMETRO.SmartCard.Communication.API
{
    public class AppletMetadata
    {
        public string Name;
        public byte[] AID;
        public byte[] SessionTDESKey;
        public byte[] MACTDesKey;
        
        public List<DataStoreMetadata> PhotoDataStores;
        public List<DataStoreMetadata> XMLDataStores;
    }
}
