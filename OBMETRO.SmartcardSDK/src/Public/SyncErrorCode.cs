/*
 * Error categories: server, client, availability, internal and authorisation failures.
 */
namespace OBMETRO.SmartcardSDK.Public
{
    public enum SyncErrorCode
    {
        SERVER_ERROR,
        CLIENT_ERROR,
        SERVER_UNAVAILABLE,
        INTERNAL_ERROR,
        UNAUTHORISED
    }
}
