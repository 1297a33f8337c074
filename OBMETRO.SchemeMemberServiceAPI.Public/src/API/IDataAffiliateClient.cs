/*
 * Declares a lookup that returns string data for a card serial number.
 */
using OBMETRO.SchemeMemberServiceAPI.Public.Models;

namespace OBMETRO.SchemeMemberServiceAPI.Public.API
{
    public interface IDataAffiliateClient
    {
        string[] GetCardData(string serialNumber);
    }
}
