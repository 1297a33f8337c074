/*
 * Describes a data store by its integer ID and its length.
 */
namespace OBMETRO.SmartCard.Communication.API
{
    public class DataStoreMetadata
    {
        public int ID;
        public int Length;
    }
}
