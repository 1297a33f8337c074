// Stand-in for the crash-report service client (not to be had here): an SDK error is written to
// the program's log instead of being sent.
using OBMETRO.SmartcardSDK.Public;
using CalleTec.Services.Utils;

/// <summary>
/// Reports an SDK error. The crash-report service is not part of this build, so the report goes to
/// the program's log.
/// </summary>
public static class RayGunLogger
{
    public static void Send(SmartcardClientError error)
    {
        if (error == null)
        {
            return;
        }

        Logger.WriteLog("SDK error: " + error.ErrorType, error.Exception);
    }
}
