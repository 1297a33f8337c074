/*
 * Pairs an index with the raw bytes of one applet data store.
 */
namespace OBMETRO.SchemeMemberServiceAPI.Public.Models
{
    public class MemberCardDataAppletDataStore
    {
        public int index { get; set; }

        public byte[] dataStore { get; set; }

        public MemberCardDataAppletDataStore() { }
    }
}
