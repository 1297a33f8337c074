using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Threading.Tasks;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartCard.Communication.Interfaces;
using CalleTec.Model;
using CalleTec.Services.Utils;

/// <summary>
/// Starts (or restarts) the smartcard SDK with the program's settings from app.config, and
/// restarts the card reader communicator on request.
/// </summary>
public static class ReaderInitializer
{
    /// <summary>
    /// The program's card reader communicator, restarted by InitializeAsync(true, ...).
    /// </summary>
    public static ISmartCardCommunicator Communicator { get; set; }

    /// <summary>
    /// Runs the SDK's Init in the environment named by SmartCardSDKEnvironment and copies the time
    /// drift it measured against the card service into ConfigSettings. restartReaders also restarts
    /// the communicator, which lists the readers again (a reader plugged in after the start is only
    /// watched after a restart). A null taskEvents, context or initParams takes the program's own
    /// (progress to the log, the application data folder, the app.config settings).
    /// </summary>
    public static async Task<SmartcardClientResult<InitResult>> InitializeAsync(bool restartReaders, SmartcardClient.TaskEvents taskEvents, Context context, InitParams initParams)
    {
        var configOptions = new Dictionary<string, string>()
        {
            { "env", ConfigSettings.SmartCardSDKEnvironment }
        };

        var result = await SmartcardClient.Init(
            context ?? new Context(ConfigSettings.AppDataPath),
            initParams ?? CreateInitParams(),
            taskEvents ?? (progress => Logger.WriteLog(progress.Status)),
            configOptions);

        // An offline start with cached schemes succeeds without an InitResult, and the drift of
        // the last online start stays.
        if (result.Success && result.Result != null)
        {
            ConfigSettings.DalradexTimeDriftMS = result.Result.TimeDriftMS;
            ConfigSettings.DalradexTimeDriftThresholdSeconds = result.Result.TimeDriftThresholdSeconds;
        }

        if (restartReaders && Communicator != null)
        {
            if (Communicator.IsMonitoring)
            {
                Communicator.StopMonitoring();
            }
            Communicator.Start();
        }

        return result;
    }

    private static InitParams CreateInitParams()
    {
        return new InitParams()
        {
            ApiKey = ConfigurationManager.AppSettings["SmartCardSDKAPIKey"],
            AppIdentifierName = ConfigurationManager.AppSettings["SmartCardSDKAppIdentifier"],
            AppVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(3),
            AppFriendlyName = ConfigSettings.ReaderName,
            OsVersion = Environment.OSVersion.VersionString,
            DeviceModel = Environment.MachineName
        };
    }
}
