/*
 * Connection states, from GOOD through OFFLINE variants to UNKNOWN.
 */
namespace OBMETRO.SmartcardSDK.Public
{
    public enum ConnectionStatus
    {
        GOOD,
        OFFLINE,
        NO_ONLINE_VIRTUAL,
        NO_ONLINE_PHYSICAL,
        UNAVAILABLE,
        UNKNOWN
    }
}
