/*
 * Pairs an applet AID and a data store ID with a status string.
 */
namespace OBMETRO.SmartCard.Communication.API
{
    public class DataStoreStatus
    {
        public byte[] AID;
        public int ID;
        public string DatastoreStatusRX;
    }
}
