/*
 * Static entry point of the SDK. Init fills shared static state (the local store, the server
 * client, the API key and config settings) and registers or updates this app instance with the
 * server; then it syncs schemes, integrations and render data through UpdateSchemeConfig. The
 * card, QR, render, scheme-list and search methods all check the isInitialised flag that a
 * successful Init sets, and each returns a SmartcardClientResult pairing a result with an error.
 * Card reads go through a SmartcardCommunicator that first finds a registered applet. It then
 * either uploads the card contents for the server to identify, or reads the card directly as JSON.
 * Progress text goes to an optional TaskEvents callback throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NuGet.Versioning;
using PCSC;
using OBMETRO.SmartcardSDK.CardRender;
using OBMETRO.SmartcardSDK.Crypto;
using OBMETRO.SmartcardSDK.Extensions;
using OBMETRO.SmartcardSDK.Implementation;
using OBMETRO.SmartcardSDK.Models;
using OBMETRO.SmartcardSDK.NFC;
using OBMETRO.SmartcardSDK.Public.Models;
using OBMETRO.SmartcardSDK.QR;
using OBMETRO.SmartcardSDK.Services;
using OBMETRO.SmartcardSDK.Services.ManagementService;
using OBMETRO.SmartcardSDK.Services.Storage;
using OBMETRO.SmartcardSDK.Services.Storage.Models;
using OBMETRO.SmartcardSDK.Services.DalradexService;

namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// Methods to interact with Vircadia
    /// </summary>
    public class SmartcardClient
    {
        // delegate to pass progress events back to caller
        public delegate void TaskEvents(TaskProgress progress);

        /// <summary>
        /// Chooses how ReadCard uses the server: whether card contents are uploaded, whether
        /// matched card data is downloaded afterwards, and whether a direct read of the card is
        /// allowed as a fallback.
        /// </summary>
        public enum SyncOptions
        {
            /// <summary>
            /// Upload the card contents, download the matched card data, and read the card directly
            /// if no data came back.
            /// </summary>
            SYNC = 0,
            /// <summary>
            /// Skip the server entirely and go straight to reading the card as JSON.
            /// </summary>
            NO_SYNC = 1,
            /// <summary>
            /// Upload only: no card data is downloaded, no direct read is attempted, and an upload
            /// failure is returned at once.
            /// </summary>
            SYNC_ONLY = 2,
        }

        // services to Vircadia Infrastructure and Management
        private static Context osContext = null;
        /// <summary>
        /// Local database opened by Init and replaced on every Init call. The other methods read
        /// cached config, schemes, integrations and render data from it, so they depend on Init
        /// having created it.
        /// </summary>
        private static LocalStorage storage = null;
        /// <summary>
        /// Read-only access for other classes in the assembly to the same store Init opened.
        /// </summary>
        internal static LocalStorage Storage => storage;
        /// <summary>
        /// Server client built in Init from the API key. Once the app instance id is known it is
        /// given that id through SetAppId, and the later card, scheme and search calls reuse it.
        /// </summary>
        private static MSDataServices dataServices = null;
        /// <summary>
        /// API key kept from the last Init. GetStatus and the QR paths hand it to
        /// DalradexDataServices, so it is null there until Init has run.
        /// </summary>
        private static string apiKey;

        /// <summary>
        /// Initialisation - to be called once, which will handle any configuration and key exchange
        /// </summary>
        /// <param name="context">OS specific context</param>
        /// <param name="initParams">API key and device details</param>
        /// <param name="taskEvents">Events for processing progress</param>
        /// <param name="configOptions">Configuration overrides</param>
        /// <returns>Success or failure</returns>
        public static async Task<SmartcardClientResult<InitResult>> Init(Context context, InitParams initParams, TaskEvents taskEvents = null, Dictionary<string, string> configOptions = null)
        {
            // Set before anything else so that UpdateSchemeConfig, called part way through, passes
            // its initialisation guard. The finally block clears it whichever way Init leaves.
            isInitialising = true;
            try
            {
                FeedbackMessage(taskEvents, "----n---- Enter SmartcardClient::init");
                FeedbackMessage(taskEvents, "Checking parameters");

                // check for missing or badly formed parameters
                string paramErrorMsg = null;
                // Each later check overwrites paramErrorMsg, so only the last failing check is
                // reported: a bad context together with empty initParams is reported as missing
                // initParams data.
                if (context?.FilePath == null) paramErrorMsg = "OS Context paramter missing or bad - must be set to default location for data storage";
                if (string.IsNullOrWhiteSpace(initParams?.ApiKey) || string.IsNullOrWhiteSpace(initParams?.AppFriendlyName) || string.IsNullOrWhiteSpace(initParams?.AppIdentifierName) || string.IsNullOrWhiteSpace(initParams?.AppVersion))
                    paramErrorMsg = "Invalid initParams data - missing data";
                else
                {
                    // AppVersion must parse as a semantic version, for example 1.2.3 or
                    // 1.2.3-beta, because it is compared later with the server's desired and
                    // required versions.
                    SemanticVersion semver = null;
                    if (!SemanticVersion.TryParse(initParams.AppVersion, out semver))
                        paramErrorMsg = "Invalid initParams data - semantic version is invalid";
                }
                if (paramErrorMsg != null)
                    return new SmartcardClientResult<InitResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, paramErrorMsg));
                // From here on the parameters are known to be present, so initParams fields are
                // used without further null checks.
                FeedbackMessage(taskEvents, "Parameters accepted");

                // Stored before storage or the server is touched, so even a failed Init leaves
                // this key in place for GetStatus and the QR calls.
                apiKey = initParams.ApiKey;
                var reinitialiseStorage = false;

                osContext = context;
                // Without options the default environment is selected. With options, env falls
                // back to the same default when absent, and flag values are lower-cased before
                // comparison, so True and TRUE both count.
                if (configOptions != null)
                {
                    ConfigSettings.SetEnvironment(configOptions.ContainsKey("env") ? configOptions["env"] : "vircadia-prd");
                    if (configOptions.ContainsKey("reinitstorage") && configOptions["reinitstorage"].ToLower().Equals("true"))
                        reinitialiseStorage = true;
                    // Once set, debug is not cleared by a later Init in the same process; while it
                    // is true UpdateSchemeConfig skips the integration sync.
                    if (configOptions.ContainsKey("debug") && configOptions["debug"].ToLower().Equals("true"))
                        debug = true;
                    // Proxy settings are taken only when all four keys are present; with a partial
                    // set these lines write nothing to the ConfigSettings proxy fields.
                    if (configOptions.ContainsKey("proxyurl") && configOptions.ContainsKey("proxyport") && configOptions.ContainsKey("proxyuser") && configOptions.ContainsKey("proxypassword"))
                    {
                        ConfigSettings.PROXYURL = configOptions["proxyurl"];
                        ConfigSettings.PROXYPORT = configOptions["proxyport"];
                        ConfigSettings.PROXYUSER = configOptions["proxyuser"];
                        ConfigSettings.PROXYPASSWORD = configOptions["proxypassword"];
                    }
                }
                else
                    ConfigSettings.SetEnvironment("vircadia-prd");

                FeedbackMessage(taskEvents, "Creating or accessing local storage");
                // Only a store left open by an earlier Init in this process is reinitialised. On
                // the first Init storage is still null, so reinitstorage has no effect there.
                if (reinitialiseStorage && storage != null)
                    storage.Reinitialise();
                // The database file is named from the API key with every '=' replaced by '-', so a
                // key ending in ab== gives a file ending ab--.db. Each API key therefore gets its
                // own cache under the context's file path.
                storage = new LocalStorage(osContext.FilePath, initParams.ApiKey.Replace('=', '-') + ".db");
                string appInstanceId = null;
                // A LiteException on the first read is treated as a damaged store: it is
                // reinitialised and read again. A second failure falls through to the outer catch
                // as INTERNAL_ERROR.
                try
                {
                    appInstanceId = storage.GetConfigValueString(LocalStorage.ConfigKey.APPINSTANCEID); // check for local store credentials
                }
                catch (LiteDB.LiteException)
                {
                    storage.Reinitialise();
                    appInstanceId = storage.GetConfigValueString(LocalStorage.ConfigKey.APPINSTANCEID);
                }
                FeedbackMessage(taskEvents, "Local storage setup");

                FeedbackMessage(taskEvents, "Checking internet connection");
                // A fresh client replaces any from an earlier Init; its app id is set further
                // down, once the instance id is known.
                dataServices = new MSDataServices(initParams.ApiKey);
                var isInternetAvailable = false;
                HelloResponse helloResponse = null;
                SmartcardClientError.SmartcardClientErrorType? errorType = null;
                // A successful Hello marks the server reachable and records its time, which the
                // TOTP generation below needs. A failure does not stop Init, which goes on in
                // offline mode unless the failure is proxy authentication.
                try
                {
                    helloResponse = await dataServices.Hello();
                    isInternetAvailable = true;
                    storage.SetConfigValue(LocalStorage.ConfigKey.LAST_SERVER_HELLO_TIME, helloResponse.ServerTime);
                }
                catch (Exception ex)
                {
                    DebugFeedbackMessage(taskEvents, "No internet?  Exception thrown: " + ex.Message);

                    DebugFeedbackMessage(taskEvents, "Exception type info: " + ex.StackTrace);
                    // The failure is classified two ways: an HTTPErrorException through
                    // GetClientErrorType, and an HttpRequestException whose inner WebException
                    // carries a 407 response. The second way can only ever set
                    // PROXY_AUTH_REQUIRED.
                    if (ex is HTTPErrorException httpEx)
                        errorType = GetClientErrorType(httpEx);

                    if (ex is System.Net.Http.HttpRequestException)
                    {
                        var webEx = ex.InnerException as WebException;
                        if (webEx?.Response is HttpWebResponse response)
                        {
                            if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                                errorType = SmartcardClientError.SmartcardClientErrorType.PROXY_AUTH_REQUIRED;
                        }
                    }
                    // Proxy authentication is the only Hello failure that ends Init here. The
                    // server URL being contacted is added to the exception data so the caller can
                    // see which request was refused.
                    if (errorType.HasValue && errorType == SmartcardClientError.SmartcardClientErrorType.PROXY_AUTH_REQUIRED)
                    {
                        var error = InitError("Proxy authentication failed", 
                            SmartcardClientError.SmartcardClientErrorType.PROXY_AUTH_REQUIRED, ex);
                        error.Error.Exception.Data.Add("Proxy Failure on URL", ConfigSettings.MS_URL);
                        return error;
                    }
                }

                FeedbackMessage(taskEvents, "Checking to see if local cache has cryptographic assets for communication with the server");
                // Holds the public key generated locally and cached at registration; it is sent
                // again when an existing registration is updated.
                var serverPublicRSAKeyBase64 = storage.GetConfigValueString(LocalStorage.ConfigKey.RSAPUBLICKEY); // cached public RSA key
                // Built from the machine and user domain names and compared with the cached
                // DEVICEID, so moving the store to another machine or account triggers a
                // registration update.
                var hardwareId = MachineId();
                // If either the instance id or the cached public key is missing, registration
                // starts from scratch, and that needs the server.
                if (appInstanceId == null || serverPublicRSAKeyBase64 == null)
                {
                    FeedbackMessage(taskEvents, "Local cache does not have cryptographic assets - registering new app instance");
                    // Without the server a first registration cannot happen. The error type is the
                    // one worked out from the Hello failure, or OFFLINE when none was found.
                    if (!isInternetAvailable)
                        return InitError("No internet connection and app instance is not previously registered",
                            errorType == null ? SmartcardClientError.SmartcardClientErrorType.OFFLINE : (SmartcardClientError.SmartcardClientErrorType)errorType, null);

                    DebugFeedbackMessage(taskEvents, "Generating RSA key pair");
                    string rsaPublicKeyBase64 = null;
                    string rsaPrivateKeyBase64 = null;
                    // The private key is cached before the server call, while the instance id and
                    // the rest are stored only after it succeeds. A failed registration therefore
                    // leaves no APPINSTANCEID, and the next Init registers again with a new key
                    // pair.
                    CryptoHelper.GenerateRSAKeyPair(2048, out rsaPublicKeyBase64, out rsaPrivateKeyBase64);
                    storage.SetConfigValue(LocalStorage.ConfigKey.RSAKEY, rsaPrivateKeyBase64); // cache private key
                    // The API key must be Base64; if it is not, FromBase64String throws
                    // FormatException and Init ends in the outer catch as INTERNAL_ERROR. The TOTP
                    // is built from the key bytes, the server time from Hello and the app
                    // identifier name.
                    var apiKeyBase64Data = Convert.FromBase64String(initParams.ApiKey);
                    var otpGenerator = new TOTP(6, 5);
                    var hash1 = otpGenerator.Generate(apiKeyBase64Data, helloResponse.ServerTime, initParams.AppIdentifierName);
                    FeedbackMessage(taskEvents, "Registering new app instance with server");
                    var regAppResp = await dataServices.RegisterAppInstance(hash1, hardwareId, initParams.AppFriendlyName, rsaPublicKeyBase64, 
                        initParams.AppIdentifierName, initParams.AppVersion, initParams.OsVersion, initParams.DeviceModel); // register the new instance 
                    // The new instance id is given to the data services before any further
                    // request. It is cached so that later Inits take the else branch below.
                    appInstanceId = regAppResp.AppInstanceIdentifier;
                    dataServices.SetAppId(appInstanceId);
                    storage.SetConfigValue(LocalStorage.ConfigKey.APPINSTANCEID, appInstanceId); // cache appinstance ID
                    storage.SetConfigValue(LocalStorage.ConfigKey.APPVERSION, initParams.AppVersion); // cache setup params to implement key refresh work
                    storage.SetConfigValue(LocalStorage.ConfigKey.APPIDENTIFIERNAME, initParams.AppIdentifierName);
                    storage.SetConfigValue(LocalStorage.ConfigKey.FRIENDLYNAME, initParams.AppFriendlyName);
                    storage.SetConfigValue(LocalStorage.ConfigKey.RSAPUBLICKEY, rsaPublicKeyBase64); // cache public key
                    storage.SetConfigValue(LocalStorage.ConfigKey.DEVICEID, hardwareId);
                    FeedbackMessage(taskEvents, "New app instance created");
                    // Drops the local reference to the public key once it has been cached.
                    rsaPublicKeyBase64 = null;
                }
                else
                {
                    // An existing registration is reused, and its id is set on the client for
                    // every later request.
                    dataServices.SetAppId(appInstanceId);

                    if (isInternetAvailable) // if the server is not available, can't sync new details.  For all reality, do not envisage this occuring
                    {
                        var lastStoredDeviceId = storage.GetConfigValueString(LocalStorage.ConfigKey.DEVICEID);
                        var lastStoredaiName = storage.GetConfigValueString(LocalStorage.ConfigKey.APPIDENTIFIERNAME);
                        var lastStoredaiVersion = storage.GetConfigValueString(LocalStorage.ConfigKey.APPVERSION);
                        var lastStoredFriendlyName = storage.GetConfigValueString(LocalStorage.ConfigKey.FRIENDLYNAME);

                        // Only these four values are compared. A change in any of them, for
                        // example AppVersion going from 1.0.0 to 1.1.0, sends a registration
                        // update. OsVersion and DeviceModel are not compared, so a change in those
                        // alone sends nothing.
                        if (!(initParams.AppIdentifierName.Equals(lastStoredaiName) && initParams.AppVersion.Equals(lastStoredaiVersion)
                            && initParams.AppFriendlyName.Equals(lastStoredFriendlyName) && lastStoredDeviceId.Equals(hardwareId)))
                        {
                            // A fresh TOTP is generated the same way as at registration, from the
                            // API key bytes, the server time and the app identifier name.
                            var apiKeyBase64Data = Convert.FromBase64String(initParams.ApiKey);
                            var otpGenerator = new TOTP(6, 5);
                            var hash1 = otpGenerator.Generate(apiKeyBase64Data, helloResponse.ServerTime, initParams.AppIdentifierName);
                            FeedbackMessage(taskEvents, "Updating app details on server");
                            try
                            {
                                // The cached values are overwritten only after the update
                                // succeeds, so a failed update is sent again on the next Init.
                                await dataServices.UpdateAppInstanceRegistration(hash1, appInstanceId, hardwareId, initParams.AppFriendlyName, serverPublicRSAKeyBase64, 
                                    initParams.AppIdentifierName, initParams.AppVersion, initParams.OsVersion); // update the existing instance 
                                storage.SetConfigValue(LocalStorage.ConfigKey.DEVICEID, hardwareId); // cache device ID
                                storage.SetConfigValue(LocalStorage.ConfigKey.APPVERSION, initParams.AppVersion); // cache setup params to implement key refresh work
                                storage.SetConfigValue(LocalStorage.ConfigKey.APPIDENTIFIERNAME, initParams.AppIdentifierName);
                                storage.SetConfigValue(LocalStorage.ConfigKey.FRIENDLYNAME, initParams.AppFriendlyName);
                            }
                            catch (HTTPErrorException ex)
                            {
                                // A 401 or 403 ends Init, since the API key does not match this
                                // instance. Any other HTTP error is swallowed: Init goes on with
                                // the old registration and still reports the details as updated.
                                if (ex.HTTPStatus.ToString().Equals("Unauthorized") || ex.HTTPStatus.ToString().Equals("Forbidden"))
                                {
                                    return InitError(string.Format("Unauthorized error attempting to update registration. Have you used an API key that does not match the App Instance ID: {0}", ex.HTTPStatus), SmartcardClientError.SmartcardClientErrorType.UNAUTHORISED, null);
                                }
                            }
                            FeedbackMessage(taskEvents, "App details updated");
                        }
                    }
                    else
                    {
                        // Offline with a prior registration, Init succeeds with a null InitResult
                        // as long as at least one scheme is cached. It skips the app metadata
                        // check, the scheme sync and the QR config load.
                        FeedbackMessage(taskEvents, "Cannot contact server - returning app instance to previously created state");

                        if (storage.GetSchemeInfoCount() > 0) // regardless of what has changed, check that schemes are present so that the system can be used offline
                        {
                            isInitialised = true;
                            return new SmartcardClientResult<InitResult>(null, null);
                        }
                        return InitError("No internet connection and app instance is not previously registered", SmartcardClientError.SmartcardClientErrorType.OFFLINE, null);
                    }
                }

                // Stays OK unless the version checks below downgrade it.
                var aiVersionStatus = VersionStatus.OK;
                AppsResponse aiResponse = null;
                FeedbackMessage(taskEvents, "Checking for app requests from server");
                try
                {
                    // The server's desired and required versions decide the upgrade status. For
                    // example, with desired 1.4.0 and required 1.3.0: app 1.2.0 gives
                    // MUST_UPGRADE, app 1.3.5 gives SHOULD_UPGRADE, and app 1.5.0 is below neither
                    // and stays OK.
                    aiResponse = await dataServices.GetAppMetadata(initParams.AppIdentifierName);

                    var appVersion = SemanticVersion.Parse(initParams.AppVersion);
                    var desiredAppVersion = SemanticVersion.Parse(aiResponse.DesiredVersion);
                    var minimumAppVersion = SemanticVersion.Parse(aiResponse.RequiredVersion);
                    if (appVersion != desiredAppVersion)
                    {
                        if (appVersion < minimumAppVersion)
                        {
                            // MUST_UPGRADE returns before isInitialised is set, so the gated
                            // methods answer SDK_NOT_INITIALISED until an Init with an accepted
                            // version succeeds. This result carries both an InitResult and an
                            // error.
                            return new SmartcardClientResult<InitResult>(
                                new InitResult(VersionStatus.MUST_UPGRADE, null, aiResponse),
                                new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.INIT_APP_VERSION_IS_OUT_OF_DATE, (SmartcardClientException)null));
                        }
                        else if (appVersion < desiredAppVersion)
                            aiVersionStatus = VersionStatus.SHOULD_UPGRADE;
                    }

                }
                catch (HTTPErrorException ex)
                {
                    // A 401 or 403 from the metadata call ends Init. Other HTTP errors leave
                    // aiResponse null and the status OK, and Init goes on; non-HTTP exceptions
                    // reach the outer catch.
                    if (ex.HTTPStatus.ToString().Equals("Unauthorized") || ex.HTTPStatus.ToString().Equals("Forbidden"))
                    {
                        return new SmartcardClientResult<InitResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.UNAUTHORISED, (SmartcardClientException)null));
                    }
                }
                FeedbackMessage(taskEvents, "Appp requests loaded");

                FeedbackMessage(taskEvents, "Checking for config updates on latest schemes");
                // firstInit must be read before UpdateSchemeConfig runs, because that call writes
                // SCHEMES_DATELASTUPDATED. UpdateSchemeConfig also resets and counts
                // schemeSyncErrorCount, which is read straight after it returns: on a first run
                // any scheme failure ends Init, and on any run an empty scheme cache does.
                var lastSchemeUpdateDate = storage.GetConfigValueDateTime(LocalStorage.ConfigKey.SCHEMES_DATELASTUPDATED); // if no scheme date (possible due to error and misconfigured retry (always reinvokes webservice), retry)
                var firstInit = !lastSchemeUpdateDate.HasValue;
                await UpdateSchemeConfig(taskEvents);

                // if this is the first time the app has been run the scheme data must be successfully populated otherwise it's in a tricky position that can't be recovered
                if (firstInit && schemeSyncErrorCount > 0)
                    return InitError("No schemes found - Vircadia must be initialised while online for the first time", 
                        SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR, null);

                // similarly, if there are no schemes configured this is a fatal boot error that requires a client support call
                if (storage.GetSchemeInfoCount() == 0)
                    return InitError("No schemes found", 
                        SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR, null);
                FeedbackMessage(taskEvents, "Scheme configuration checked");

                // The QR reader configuration is optional: any failure is only reported through
                // taskEvents, and Init still succeeds with a null QR config in its result.
                FeedbackMessage(taskEvents, "Loading QR reader configuration");
                GetQRReaderConfigResponse qrReaderConfigResponse = null;
                try
                {
                    // DalradexDataServices is created with the API key and OS context each time it
                    // is needed; no instance is kept in a field.
                    var dalradexService = new DalradexDataServices(apiKey, context);
                    qrReaderConfigResponse = await dalradexService.GetQRReaderConfigAsync();
                    FeedbackMessage(taskEvents, "Loaded sucessfully");
                }
                catch (Exception ex)
                {
                    FeedbackMessage(taskEvents, "An error has occured getting the QR reader config. " + ex.Message);
                }

                // Only this full online path and the offline cached-scheme path above set
                // isInitialised. Every error return leaves it as it was before this call.
                isInitialised = true;
                FeedbackMessage(taskEvents, "Init completed");
                return new SmartcardClientResult<InitResult>(new InitResult(aiVersionStatus, qrReaderConfigResponse, aiResponse), null);
            }
            catch (Exception ex)
            {
                // Any exception not handled above ends Init as INTERNAL_ERROR with the exception
                // attached.
                FeedbackMessage(taskEvents, "** UNHANDLED EXCEPTION ** " + ex.Message);
                return InitError("Something unknown happened", 
                    SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR, ex);
            }
            finally
            {
                isInitialising = false;
            }
        }

        /// <summary>
        /// True only while Init runs; it lets UpdateSchemeConfig run from inside Init before
        /// isInitialised is set.
        /// </summary>
        private static bool isInitialising = false;
        /// <summary>
        /// Gate for the public card, QR, render, scheme and search methods. It is set by a
        /// successful Init and never cleared in this class.
        /// </summary>
        private static bool isInitialised = false;
        /// <summary>
        /// Number of failures in the last UpdateSchemeConfig run, reset at its start. Init treats
        /// any failure on a first run as fatal.
        /// </summary>
        private static int schemeSyncErrorCount = 0;
        /// <summary>
        /// Set from the debug config option; while it is true the integration sync is skipped.
        /// </summary>
        private static bool debug = false;
        /// <summary>
        /// One stopwatch shared by the validation, read and search methods; each call restarts it
        /// before timing its own steps.
        /// </summary>
        private static Stopwatch timer = new Stopwatch();

        /// <summary>
        /// Standard error returned by the gated public methods when Init has not succeeded.
        /// </summary>
        private static SmartcardClientError NotInitialisedError()
        {
            return new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.SDK_NOT_INITIALISED };
        }

        /// <summary>
        /// Get the status of the client
        /// </summary>
        /// <returns>Status</returns>
        public static async Task<SmartcardClientResult<GetStatusResult>> GetStatus(TaskEvents taskEvents)
        {
            // Does not check isInitialised: it probes both services directly, reports
            // isInitialised as it stands, and returns a result with no error.
            FeedbackMessage(taskEvents, "Checking status");
            // The SDK version reported is this assembly's version.
            var sdkVersion = Assembly.GetAssembly(typeof(SmartcardClient)).GetName().Version;

            ConnectionStatus status = ConnectionStatus.UNKNOWN;
            var msServerReachable = false;
            var dalradexServerReachable = false;
            try
            {
                try
                {
                    FeedbackMessage(taskEvents, "Checking connection to Verifier Service");
                    // A client with no API key is enough for Hello. Only HTTPErrorException is
                    // caught here; any other exception skips the second probe and reaches the
                    // outer catch.
                    await (new MSDataServices(null)).Hello();
                    msServerReachable = true;
                    FeedbackMessage(taskEvents, "Checked successfully");
                }
                catch (HTTPErrorException ex)
                {
                    FeedbackMessage(taskEvents, "Could not contact Verifier service - " + ex.Message);
                }
                try
                {
                    FeedbackMessage(taskEvents, "Checking connection to Vircada Service");
                    // The second probe uses the stored API key, which is still null if Init has
                    // not run.
                    await (new DalradexDataServices(apiKey, null)).Ping();
                    dalradexServerReachable = true;
                    FeedbackMessage(taskEvents, "Checked successfully");
                }
                catch (HTTPErrorException ex)
                {
                    FeedbackMessage(taskEvents, "Could not contact Vircada service - " + ex.Message);
                }

                // The two flags map to a status: both reachable gives GOOD, neither gives
                // UNAVAILABLE, only the second service reachable gives NO_ONLINE_PHYSICAL, and
                // only the verifier service reachable gives NO_ONLINE_VIRTUAL.
                if (msServerReachable && dalradexServerReachable)
                    status = ConnectionStatus.GOOD;
                else if (!msServerReachable && !dalradexServerReachable)
                    status = ConnectionStatus.UNAVAILABLE;
                else if (!msServerReachable)
                    status = ConnectionStatus.NO_ONLINE_PHYSICAL;
                else
                    status = ConnectionStatus.NO_ONLINE_VIRTUAL;

            }
            catch (Exception ex)
            {
                // Exceptions whose type lies in System.Net.Http, such as HttpRequestException,
                // mark the connection OFFLINE; any other exception leaves the status UNKNOWN.
                if (ex.GetType().ToString().StartsWith("System.Net.Http"))
                    status = ConnectionStatus.OFFLINE;

                FeedbackMessage(taskEvents, "Some exception type " + ex.Message);
            }

            // The version is formatted with Version.ToString, giving four parts such as 1.4.0.0.
            return new SmartcardClientResult<GetStatusResult>(new GetStatusResult() { ConnectionStatus = status, Initialised = isInitialised, SDKVersion = sdkVersion.ToString() }, null);
        }

        /// <summary>
        /// Method to initiate the interrogation of a card
        /// </summary>
        /// <param name="reader">Reader handle</param>
        /// <returns>Scheme ID (if found)</returns>
        public static async Task<SmartcardClientResult<ValidateCardResult>> ValidateCard(SCardReader reader, TaskEvents taskEvents = null)
        {
            // Identifies the card without downloading its data. It finds a supported applet and
            // computes checksums, and GetValidatedCardData then sends these to the server. On card
            // errors vcResult comes back with IsValid false.
            SmartcardClientError internalError = null;
            var vcResult = new ValidateCardResult();
            vcResult.IsValid = false;

            try
            {
                timer.Restart();

                if (!isInitialised)
                    return new SmartcardClientResult<ValidateCardResult>(null, NotInitialisedError());

                if (reader == null)
                    return new SmartcardClientResult<ValidateCardResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, "Reader cannot be null"));

                // The communicator wraps the PC/SC reader and is used for both applet detection
                // and checksum reading.
                var cardComms = new SmartcardCommunicator(reader, taskEvents); // create a comms handler to the card

                // first see which card it might be from the ID applet
                FeedbackMessage(taskEvents, "Detecting JCOP card providers");
                bool supportedConnectivity = false;
                // A null AID with supportedConnectivity true is reported as READ_CARD_ERROR; null
                // with false means no registered applet was found. The registry is filled by
                // UpdateSchemeConfig, so detection depends on a prior scheme sync.
                var appletDetails = cardComms.findSupportedApplet(out supportedConnectivity);

                JCOPMetadata metadata = null;
                if (appletDetails != null)
                {
                    // The metadata registered for this AID supplies the NV byte layout used when
                    // reading the card.
                    metadata = JCOPSchemeLookups.getAppletMetadata(appletDetails);
                    FeedbackMessage(taskEvents, "Supplier found : AID=" + appletDetails);
                }
                else if (supportedConnectivity)
                    return new SmartcardClientResult<ValidateCardResult>(null,
                        new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, "Error while detecting a card"));
                else
                    return new SmartcardClientResult<ValidateCardResult>(null,
                        new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_CARD, "No known card supplier found"));

                // Get the raw card data
                FeedbackMessage(taskEvents, "Validating card");
                // Stays null if the card read fails; the internalError check below returns before
                // it is indexed.
                List<byte[]> checkSumList = null;
                // Blocking card I/O runs on a thread-pool task. Only a SmartcardClientException
                // becomes READ_CARD_ERROR inside it; any other exception passes through the await
                // to the outer catch as INTERNAL_ERROR.
                await Task.Run(() =>
                {
                    try
                    {
                        // calculate the card checksums and send that to server to compare with expectations
                        // it's possible that there are some cards (Dec 2025 UAT cards) that don't have full privileges but are valid - fallback on default function that will # get those details and return them anyway (so this will attempt twice, but at least end up with the data regardless)
                        checkSumList = cardComms.calculateJCOPCheckSums(metadata.NVBytesStandard, true); 
                    }
                    catch (SmartcardClientException ex)
                    {
                        // return error immediately, if NFC errors, no point in continuing
                        internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, Exception = ex };
                    }
                });

                // check error before continuing and return early if exception situation thrown
                if (internalError != null)
                {
                    FeedbackMessage(taskEvents, string.Format("Card could not be validated - {0}", internalError.ErrorType));
                    return new SmartcardClientResult<ValidateCardResult>(vcResult, internalError);
                }

                // The checksum list has the CPLC first and the applet checksums after it. For a
                // list of four arrays, CPLC is element 0 and AppletCheckSums holds the other
                // three.
                vcResult.IsValid = true;
                vcResult.AID = appletDetails;
                vcResult.CPLC = checkSumList[0];
                vcResult.AppletCheckSums = checkSumList.Skip(1).ToList();

                timer.Stop();
                FeedbackMessage(taskEvents, String.Format("Validation completed in {0}ms", timer.ElapsedMilliseconds));
            }
            catch (Exception ex)
            {
                // Other exception types are wrapped in SmartcardClientException, so the error's
                // Exception property always has that type.
                internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR, Exception = ex as SmartcardClientException == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex };
                return new SmartcardClientResult<ValidateCardResult>(vcResult, internalError);
            }
            return new SmartcardClientResult<ValidateCardResult>(vcResult, internalError);
        }

        /// <summary>
        /// Method to download card metadata based on a previously validated card
        /// </summary>
        /// <param name="validatedCard">Previously validated card data</param>
        /// <param name="taskEvents"></param>
        /// <returns>JSON card data</returns>
        public static async Task<SmartcardClientResult<ReadCardResult>> GetValidatedCardData(ValidateCardResult validatedCard, TaskEvents taskEvents = null)
        {
            // Second half of the ValidateCard flow: it sends the AID, CPLC and checksums to the
            // server, which identifies the card and returns its data.
            SmartcardClientError internalError = null;
            var rcResult = new ReadCardResult();
            rcResult.CardSynced = false;

            timer.Restart();

            try
            {
                if (!isInitialised)
                    return new SmartcardClientResult<ReadCardResult>(null, NotInitialisedError());

                FeedbackMessage(taskEvents, "Downloading card data");

                // now the card is returning data that's possibly valid, send that raw data (chipset-ID, CPLC, checksums) to the smartcard server to identify which card scheme it matches
                rcResult.CardData = await dataServices.GetValidatedCardData(validatedCard.AID, validatedCard.CPLC, validatedCard.AppletCheckSums);
                // CardSynced reflects only whether the server returned data.
                rcResult.CardSynced = rcResult.CardData != null;

                // Data for a scheme missing from the local cache is refused, because rendering and
                // lookups rely on cached scheme config; the result is null in that case.
                if (rcResult.CardData != null && storage.SchemeExists(rcResult.CardData.Scheme.Identifier) == false) // there's a chance it's a card that doesn't use a configured scheme but returns data anyway
                {
                    FeedbackMessage(taskEvents, "Card scheme ID not known - card cannot be processed further");
                    return new SmartcardClientResult<ReadCardResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_SCHEME, "Card scheme ID not known - card cannot be processed further"));
                }
                
                timer.Stop();
                FeedbackMessage(taskEvents, String.Format("Read card completed in {0}ms", timer.ElapsedMilliseconds));
            }
            catch (Exception ex)
            {
                internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR, Exception = ex as SmartcardClientException == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex };
                return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
            }
            return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
        }

        /// <summary>
        /// Scheme config updater
        /// </summary>
        /// <returns>Previously known date and time of last resolver update</returns>
        public static async Task<SmartcardClientResult<UpdateSchemeConfigResult>> UpdateSchemeConfig(TaskEvents taskEvents)
        {
            // Allowed while Init is still running as well as after it. Init calls it, and the app
            // can call it again later to refresh configuration.
            if (isInitialising == false && isInitialised == false)
                return new SmartcardClientResult<UpdateSchemeConfigResult>(null, NotInitialisedError());

            FeedbackMessage(taskEvents, "Checking for scheme updates");
            // firstInit is passed to the render data request at the end of this method.
            var lastSchemeUpdateDate = storage.GetConfigValueDateTime(LocalStorage.ConfigKey.SCHEMES_DATELASTUPDATED);
            var firstInit = !lastSchemeUpdateDate.HasValue;
            // Reset for each run; both the per-scheme catch and the whole-request catch add to it.
            schemeSyncErrorCount = 0;
            
            try
            {
                // If the scheme list request fails, the delete, the per-scheme loop and the date
                // update are all skipped and only LASTSYNC_ERRORCODE is recorded. The applet
                // registry below is still rebuilt from what is cached.
                var schemesResponse = await dataServices.GetSchemes();
                // Written only after the list request succeeds, so a failed request does not
                // update LASTSYNC_ATTEMPTTIME.
                storage.SetConfigValue(LocalStorage.ConfigKey.LASTSYNC_ATTEMPTTIME, DateTime.UtcNow); // record last attempt

                var schemeIdsToCache = schemesResponse.Schemes.Select(x => x.Identifier).ToList<string>();
                // Cached schemes the server no longer lists are removed before the loop, so a
                // scheme withdrawn on the server drops out of the cache.
                storage.DeleteOtherSchemes(schemeIdsToCache);

                foreach (var scheme in schemesResponse.Schemes)
                {
                    FeedbackMessage(taskEvents, "Checking config of scheme ID " + scheme.Identifier);
                    try
                    {
                        // A scheme is downloaded again if it is not cached, if no sync has
                        // completed before, if the server date is newer than the last completed
                        // sync, or if its last download failed.
                        if (!storage.SchemeExists(scheme.Identifier) || !lastSchemeUpdateDate.HasValue || scheme.DateLastUpdated > lastSchemeUpdateDate || storage.GetConfigValueString(scheme.Identifier + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE.ToString()) != null) // always update if this is a first run for this file and or if there's a newer date on the server (must have pushed out an update after syncing)
                        {
                            FeedbackMessage(taskEvents, "New config (or first time) - downloading updated details from server");
                            // The full scheme is stored before its render data is fetched. A
                            // render failure therefore leaves the scheme cached but sets its error
                            // keys, and the next run fetches it again.
                            var fullScheme = await dataServices.GetSchemeInfoAll(scheme.Identifier);

                            // Metadata objects are turned into JSON text before storing; the
                            // applet registry below reads MetadataJSON back.
                            foreach (var metadataType in fullScheme.HardwareTypes)
                                if (metadataType.Metadata != null)
                                    metadataType.MetadataJSON = metadataType.Metadata.ToString();
                            storage.SetSchemeInfo(fullScheme);
                            FeedbackMessage(taskEvents, "Scheme ID " + scheme.Identifier + " configuration updated ok");

                            // Render data is stored only when it has entries, so an empty response
                            // writes nothing for that scheme.
                            var schemeRenderData = await dataServices.GetSchemeRenderData(scheme.Identifier, null);
                            if (schemeRenderData.Data.Any())
                                storage.SetSchemeRenderData(scheme.Identifier, schemeRenderData);

                            // Clearing the per-scheme error keys marks the scheme as synced, so
                            // the next run skips it unless the server date moves on.
                            storage.DeleteConfigValue(scheme.Identifier + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE.ToString());
                            storage.DeleteConfigValue(scheme.Identifier + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORMSG.ToString());
                            FeedbackMessage(taskEvents, "Sync of scheme config completed sucessfully");
                        }
                        else
                            FeedbackMessage(taskEvents, "Scheme config already cached");
                    }
                    catch (Exception e)
                    {
                        FeedbackMessage(taskEvents, "Error while updating scheme config - " + e.Message);

                        // The failure is stored under the scheme identifier plus the key suffix,
                        // which GetSchemeList and GetScheme parse back. The code is stored as the
                        // enum name so ParseSyncErrorCode can read it.
                        var syncErrorType = SyncErrorCode.INTERNAL_ERROR;
                        var syncErrorMessage = e.Message;
                        if (e is HTTPErrorException ex)
                            syncErrorType = GetSyncErrorCode(ex);

                        storage.SetConfigValue(scheme.Identifier + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE.ToString(), syncErrorType.ToString());
                        storage.SetConfigValue(scheme.Identifier + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORMSG.ToString(), syncErrorMessage);
                        schemeSyncErrorCount++;
                        // carry on regardless - if an issue has happened with this scheme, others still sync
                    }
                } // foreach scheme

                // The sync date moves forward even if some schemes failed; those are still fetched
                // next time because their sync error is kept.
                storage.SetConfigValue(LocalStorage.ConfigKey.SCHEMES_DATELASTUPDATED, schemesResponse.DateLastUpdated);
                storage.DeleteConfigValue(LocalStorage.ConfigKey.LASTSYNC_ERRORCODE); // completed loop without error so no error exists

                schemesResponse = null;
            }
            catch (Exception e)
            {
                var syncErrorType = SyncErrorCode.INTERNAL_ERROR;
                if (e is HTTPErrorException ex)
                    syncErrorType = GetSyncErrorCode(ex);

                // A failure of the list request itself is stored under LASTSYNC_ERRORCODE;
                // per-scheme entries are left as they were.
                storage.SetConfigValue(LocalStorage.ConfigKey.LASTSYNC_ERRORCODE, syncErrorType.ToString());
                schemeSyncErrorCount++;
                // Request for full scheme and render data not OK.
            }
            FeedbackMessage(taskEvents, "Update of schemes completed");

            FeedbackMessage(taskEvents, "Registering JCOP applets in registry");
            // The registry is rebuilt from every cached scheme, not only those updated in this
            // run, so it is filled even when the server could not be reached.
            JCOPSchemeLookups.clearCache();
            foreach (var schemeInfo in storage.GetSchemeList())
            {
                // A scheme's resolver is registered only when it has one.
                if (schemeInfo.Resolver != null)
                    JCOPSchemeLookups.addSchemeResolver(schemeInfo.Identifier, schemeInfo.Resolver);

                foreach (var metadataType in schemeInfo.HardwareTypes)
                {
                    // Only hardware types with the JCOP identifier add applets. Each AID is stored
                    // as Base64 and turned into a hex string with no separator before it is
                    // registered.
                    if (metadataType.Identifier.Equals("JCOP"))
                    {
                        JCOPMetadata appletMetadata = JsonConvert.DeserializeObject<JCOPMetadata>(metadataType.MetadataJSON);
                        foreach (var applet in appletMetadata.Applications) // log applets that are used
                        {
                            var testAid = Convert.FromBase64String(applet).ToHex("");
                            // When two schemes list the same AID, the first scheme enumerated
                            // keeps it.
                            if (!JCOPSchemeLookups.isSupportedApplet(testAid))
                                JCOPSchemeLookups.addApplet(testAid, appletMetadata);
                        }
                    }
                }
            }
            FeedbackMessage(taskEvents, "JCOP applets registered");
            
            FeedbackMessage(taskEvents, "Checking for integration updates");
            // Integrations are synced only when debug is off. A failure of the list request is
            // only reported, while per-integration failures are stored under the integration id as
            // scheme failures are.
            if (!debug)
            {
                try
                {
                    var integrationsResponse = await dataServices.GetIntegrations();
                    
                    var integrationIdsToCache = integrationsResponse.Integrations.Select(x => x.Identifier).ToList<string>();
                    // Cached integrations that the server no longer lists are removed before the
                    // loop.
                    storage.DeleteOtherIntegrations(integrationIdsToCache);

                    foreach (var integration in integrationsResponse.Integrations)
                    {
                        FeedbackMessage(taskEvents, "Checking config of integration ID " + integration.Identifier);
                        try
                        {
                            var storedIntegration = storage.GetIntegration(integration.Identifier);
                            // An integration is downloaded when it is not cached or the server
                            // copy is newer. Unlike schemes, a stored sync error does not force a
                            // fresh download.
                            if (storedIntegration == null || integration.DateLastUpdated > storedIntegration.DateLastUpdated)
                            {
                                FeedbackMessage(taskEvents, "New config (or first time) - downloading updated details from server");
                                var fullIntegration = await dataServices.GetIntegration(integration.Identifier);

                                // check if MD supported
                                var integrationHWTypes = await dataServices.GetIntegrationHardwareTypes(integration.Identifier);
                                // JCOP metadata is fetched only for integrations whose hardware
                                // types include JCOP; otherwise this code sets no JCOPMetadata on
                                // the stored integration.
                                if (integrationHWTypes.HardwareTypes.Find(x => x.Identifier.Equals("JCOP")) != null)
                                {
                                    // Download and store JCOPMetadata if available
                                    var fullJcopMetadata = await dataServices.GetIntegrationJCOPMetadata(integration.Identifier);
                                    fullIntegration.JCOPMetadata = fullJcopMetadata;
                                }

                                storage.SetIntegration(fullIntegration);

                                storage.DeleteConfigValue(integration.Identifier + LocalStorage.ConfigKey._INTEGRATION_SYNC_ERRORCODE.ToString());
                                storage.DeleteConfigValue(integration.Identifier + LocalStorage.ConfigKey._INTEGRATION_SYNC_ERRORMSG.ToString());
                                FeedbackMessage(taskEvents, "Sync of integration complete for " + integration.Identifier);
                            }
                        }
                        catch (Exception e)
                        {
                            FeedbackMessage(taskEvents, "Error while updating integration config for " + integration.Identifier);

                            var syncErrorType = SyncErrorCode.INTERNAL_ERROR;
                            var syncErrorMessage = e.Message;
                            if (e is HTTPErrorException ex)
                                syncErrorType = GetSyncErrorCode(ex);

                            storage.SetConfigValue(integration.Identifier + LocalStorage.ConfigKey._INTEGRATION_SYNC_ERRORCODE.ToString(), syncErrorType.ToString());
                            storage.SetConfigValue(integration.Identifier + LocalStorage.ConfigKey._INTEGRATION_SYNC_ERRORMSG.ToString(), syncErrorMessage);
                            // carry on regardless - if an issue has happened with this integration, others still sync
                        }
                    }
                    integrationsResponse = null;
                }
                catch (Exception e)
                {
                    FeedbackMessage(taskEvents, "Error while updating integrations - " + e.Message);
                }
            }
            FeedbackMessage(taskEvents, "Update of integrations completed");

            try
            {
                // Render resources are fetched as a delta: the stored token is sent and the
                // returned token is saved for next time. On the first run no token has been stored
                // yet and firstInit is true.
                var renderDeltaToken = storage.GetConfigValueString(LocalStorage.ConfigKey.RENDER_DELTATOKEN);
                var renderDataResponse = await dataServices.GetRenderData(renderDeltaToken, firstInit);
                storage.SetConfigValue(LocalStorage.ConfigKey.RENDER_DELTATOKEN, renderDataResponse.DeltaToken);
                // Each returned resource is stored individually through SetRenderResource.
                foreach (var r in renderDataResponse.Data)
                    storage.SetRenderResource(r);

                // An empty RENDER_LASTUPDATEERROR records success; on failure the exception
                // message is stored there instead.
                storage.SetConfigValue(LocalStorage.ConfigKey.RENDER_LASTUPDATEERROR, string.Empty);
                FeedbackMessage(taskEvents, string.Format("Updated card renders : {0}", renderDataResponse.Data.Count));
            }
            catch (Exception ex)
            {
                FeedbackMessage(taskEvents, "The operation to get the card render data failed. Is the existing cache empty? : " + ex.Message);
                storage.SetConfigValue(LocalStorage.ConfigKey.RENDER_LASTUPDATEERROR, ex.Message);
            }
            // Returns a result with no error whatever happened above; failures show only in the
            // stored error keys and in schemeSyncErrorCount.
            return new SmartcardClientResult<UpdateSchemeConfigResult>(null, null);
        }

        /// <summary>
        /// Method to initiate the overall interrogation of a card, syncing it with the server
        /// </summary>
        /// <param name="reader">Reader handle</param>
        /// <returns>Card metadata payload</returns>
        public static async Task<SmartcardClientResult<ReadCardResult>> ReadCard(SCardReader reader, TaskEvents taskEvents = null)
        {
            // The overload without options uses SYNC: upload, download, then a direct card read if
            // no data came back.
            return await ReadCard(reader, SyncOptions.SYNC, taskEvents);
        }

        /// <summary>
        /// Method to simulate a card read by syncing fake card data with the server
        /// </summary>
        /// <param name="atr">Card ATR</param>
        /// <returns>Card metadata payload</returns>
        public static async Task<SmartcardClientResult<ReadCardResult>> FakeReadCard(string atr, TaskEvents taskEvents = null)
        {
            // Simulates a read from an ATR string without a reader. The sync option is fixed to
            // SYNC, so the fake upload is followed by a card data download whenever the server
            // returns an id.
            SmartcardClientError internalError = null;
            SmartcardClientException cardSyncException = null;
            var rcResult = new ReadCardResult();
            rcResult.CardSynced = false;

            try
            {
                if (!isInitialised)
                    return new SmartcardClientResult<ReadCardResult>(null, NotInitialisedError());

                var syncOptions = SyncOptions.SYNC;
                if (syncOptions == SyncOptions.SYNC || syncOptions == SyncOptions.SYNC_ONLY)
                {
                    try
                    {
                        FeedbackMessage(taskEvents, "Downloading card data");
                        var appInstanceId = storage.GetConfigValueString(LocalStorage.ConfigKey.APPINSTANCEID);

                        // FakeSyncCard is called without await and its nullable id is used
                        // directly; CardSynced is set as soon as it returns.
                        var syncCardId = dataServices.FakeSyncCard(appInstanceId, atr, taskEvents);
                        rcResult.CardSynced = true;
                        FeedbackMessage(taskEvents, "Fake card synced");

                        if (syncOptions == SyncOptions.SYNC && syncCardId != null)
                        {
                            FeedbackMessage(taskEvents, "Downloading card data");

                            rcResult.CardData = await dataServices.GetSyncCardData(syncCardId.Value);

                            // As in ReadCard, data for a scheme not cached locally is refused with
                            // READ_CARD_UNKNOWN_SCHEME.
                            if (rcResult.CardData != null && storage.SchemeExists(rcResult.CardData.Scheme.Identifier) == false)
                            {
                                FeedbackMessage(taskEvents, "Card scheme ID not known - card cannot be processed further");
                                return new SmartcardClientResult<ReadCardResult>(null,
                                new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_SCHEME, "Card scheme ID not known - card cannot be processed further"));
                            }

                            FeedbackMessage(taskEvents, "Fake card data downloaded");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The sync failure is kept and returned at the end as READ_CARD_ERROR,
                        // alongside whatever rcResult holds.
                        FeedbackMessage(taskEvents, "Exited card sync with error - " + ex.Message);
                        cardSyncException = (ex as SmartcardClientException) == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex;

                        if (syncOptions == SyncOptions.SYNC_ONLY)
                        {
                            internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, Exception = cardSyncException };
                            rcResult.CardSyncException = cardSyncException;
                            return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // With no sync failure the result carries no error, even when CardData is null.
            if (cardSyncException != null)
                internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, Exception = cardSyncException };
            return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
        }

        /// <summary>
        /// Method to initiate the overall interrogation of a card
        /// </summary>
        /// <param name="reader">Reader handle</param>
        /// <param name="syncOptions">See <see cref="SyncOptions"/></param>
        /// <returns>Card metadata payload</returns>
        public static async Task<SmartcardClientResult<ReadCardResult>> ReadCard(SCardReader reader, SyncOptions syncOptions, TaskEvents taskEvents = null)
        {
            // Full card read; the SyncOptions value decides which steps run. cardSyncException
            // carries an upload or download failure forward, so it can still be reported when a
            // later direct read succeeds.
            SmartcardClientError internalError = null;
            SmartcardClientException cardSyncException = null;
            var rcResult = new ReadCardResult();
            rcResult.CardSynced = false;

            try
            {
                if (!isInitialised)
                    return new SmartcardClientResult<ReadCardResult>(null, NotInitialisedError());

                if (reader == null)
                    return new SmartcardClientResult<ReadCardResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, "Reader cannot be null"));

                var cardComms = new SmartcardCommunicator(reader, taskEvents); // create a comms handler to the card

                // first see which card it might be from the ID applet
                bool supportedConnectivity = false;
                // Applet detection runs for every sync option, since both the upload and the
                // direct read need the AID and its metadata.
                var appletDetails = cardComms.findSupportedApplet(out supportedConnectivity);
                MemoryStream cardJsonStream = null;
                JCOPMetadata metadata = null;
                if (appletDetails != null)
                {
                    metadata = JCOPSchemeLookups.getAppletMetadata(appletDetails);
                    FeedbackMessage(taskEvents, "Supplier found : AID=" + appletDetails);
                }
                else if (supportedConnectivity)
                    return new SmartcardClientResult<ReadCardResult>(null,
                        new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, "Error while detecting a card"));
                else
                    return new SmartcardClientResult<ReadCardResult>(null,
                        new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_CARD, "No known card supplier found"));

                if (syncOptions == SyncOptions.SYNC || syncOptions == SyncOptions.SYNC_ONLY)
                {
                    try
                    {
                        timer.Restart();

                        FeedbackMessage(taskEvents, "Downloading card data");
                        // The cached instance id identifies this app to the server alongside the
                        // uploaded card contents.
                        var appInstanceId = storage.GetConfigValueString(LocalStorage.ConfigKey.APPINSTANCEID);

                        // Get the raw card data
                        var syncCardId = dataServices.SyncCard(appInstanceId, appletDetails, cardComms, taskEvents); // exceptions on exit for this method
                        rcResult.CardSynced = true; // this is here to catch a sync that succeeds, followed by a result retrieval failure later
                        FeedbackMessage(taskEvents, string.Format("Upload time in {0}ms", timer.ElapsedMilliseconds));

                        // With SYNC_ONLY, or when the server returns no id, nothing is downloaded
                        // and CardData stays null.
                        if (syncOptions == SyncOptions.SYNC && syncCardId != null)
                        {
                            timer.Restart();

                            FeedbackMessage(taskEvents, "Downloading card data");

                            // now the card is returning data that's possibly valid, send that raw data (chipset-ID, CPLC, checksums) to the smartcard server to identify which card scheme it matches
                            rcResult.CardData = await dataServices.GetSyncCardData(syncCardId.Value);

                            if (rcResult.CardData != null && storage.SchemeExists(rcResult.CardData.Scheme.Identifier) == false) // there's a chance it's a card that doesn't use a configured scheme but returns data anyway
                            {
                                FeedbackMessage(taskEvents, "Card scheme ID not known - card cannot be processed further");
                                return new SmartcardClientResult<ReadCardResult>(null,
                                new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_SCHEME, "Card scheme ID not known - card cannot be processed further"));
                            }

                            timer.Stop();
                            FeedbackMessage(taskEvents, String.Format("Get card data in {0}ms", timer.ElapsedMilliseconds));
                        }
                    }
                    catch (Exception ex)
                    {
                        FeedbackMessage(taskEvents, "Exited card sync with error - " + ex.Message);
                        // Under SYNC the failure is only remembered: flow goes on to the direct
                        // read, and the error is attached at the end. For example, if the upload
                        // fails and the direct read succeeds, the caller gets both the card data
                        // and a READ_CARD_ERROR.
                        cardSyncException = (ex as SmartcardClientException) == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex;

                        // Under SYNC_ONLY there is no fallback, so the failure is returned at
                        // once, with the exception also set on the result.
                        if (syncOptions == SyncOptions.SYNC_ONLY)
                        {
                            internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, Exception = cardSyncException };
                            rcResult.CardSyncException = cardSyncException;
                            return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
                        } // smartcardclient sync only
                    }
                }

                // Runs every time for NO_SYNC, and for SYNC when the server failed or returned no
                // data.
                if (rcResult.CardData == null && syncOptions != SyncOptions.SYNC_ONLY)
                {
                    timer.Restart();

                    // if the code gets to here, there's nothing left to try so go for raw card content
                    FeedbackMessage(taskEvents, "Reading raw data from card");

                    // start an asynchronous task to read the data to avoid blocking the caller
                    await Task.Run(() =>
                    {
                        // Only a SmartcardClientException is handled inside the task; any other
                        // exception passes through the await to the outer catch as INTERNAL_ERROR.
                        try
                        {
                            // Get the raw card data
                            cardJsonStream = cardComms.readJCOPCardAsJson(metadata.NVBytesStandard);
                            // The communicator returns JSON bytes, which are decoded as UTF-8 and
                            // deserialised into CardData, the same property the server download
                            // fills.
                            rcResult.CardData = JsonConvert.DeserializeObject<CardData>(System.Text.Encoding.UTF8.GetString(cardJsonStream.ToArray()));
                        }
                        catch (SmartcardClientException ex)
                        {
                            // return error immediately, if NFC errors, no point in continuing
                            internalError = new SmartcardClientError() {  ErrorType = SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, Exception = ex };
                            return;
                        }
                    });

                    // check error before continuing and return early if exception situation thrown
                    if (internalError != null)
                    {
                        // When both the upload and the direct read failed, the upload exception
                        // replaces the read exception, and the error type stays READ_CARD_ERROR.
                        if (cardSyncException != null)
                            internalError.Exception = cardSyncException;
                        FeedbackMessage(taskEvents, string.Format("Card could not be read - {0}", internalError.ErrorType));
                        return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
                    }

                    timer.Stop();
                    FeedbackMessage(taskEvents, String.Format("Read card completed in {0}ms", timer.ElapsedMilliseconds));
                }
            }
            catch (Exception ex)
            {
                internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR, Exception = ex as SmartcardClientException == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex };
                return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
            }

            if (cardSyncException != null)
                internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, Exception = cardSyncException }; // show as exception given no raw data retrieved
            return new SmartcardClientResult<ReadCardResult>(rcResult, internalError);
        }

        /// <summary>
        /// Method to decipher a scanned QR code
        /// </summary>
        /// <param name="readParams">Same as <see cref="SmartcardClient.ReadCard"/></param>
        /// <param name="taskEvents">See <see cref="SmartcardClient.ReadCard"/></param>
        /// <returns>Card metadata payload</returns>
        public static async Task<SmartcardClientResult<ReadCardByQRCodeResult>> ReadCardByQRCode(ReadCardByQRCodeParams readParams, TaskEvents taskEvents = null)
        {
            // Routes a QR string to one of three decoders: a static scheme whose pattern matches,
            // DALRADEX_V1 for any text not starting with '{', or DALRADEX_V2 for a JSON object
            // naming a scheme and an encrypted payload.
            ReadCardByQRCodeResult rcResult = null;
            SmartcardClientError internalError = null;
            
            if (!isInitialised)
                return new SmartcardClientResult<ReadCardByQRCodeResult>(null, NotInitialisedError());

            // Both the QR text and CardReadInfo are required, since every route passes readParams
            // on to the processor.
            if (readParams?.QRCodeString == null || readParams.CardReadInfo == null)
                return new SmartcardClientResult<ReadCardByQRCodeResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, "QR code string or default read card info wasn't set on parameters"));

            try
            {
                FeedbackMessage(taskEvents, "Checking QR code against static QR schemes");
                var isStaticQR = false;
                // Static schemes are tried in list order and the first match wins. Regex.Match
                // searches anywhere in the text unless the pattern anchors itself, so a pattern
                // ABC matches XABCY.
                foreach (var staticScheme in storage.GetStaticQRSchemeList())
                {
                    try
                    {
                        isStaticQR = new Regex(staticScheme.StaticQRRegex).Match(readParams.QRCodeString).Success;
                        if (isStaticQR)
                        {
                            FeedbackMessage(taskEvents, "QR code matches static QR scheme ID " + staticScheme.Identifier);
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        // a scheme with an unusable pattern is skipped
                    }
                }

                // The static check comes first, so a static pattern that also matches JSON-looking
                // text takes that text away from the V2 route.
                if (isStaticQR)
                {
                    rcResult = await QRProcessor.ProcessStaticQRCode(dataServices, storage, readParams, readParams.QRCodeString, osContext, taskEvents);
                }
                else if (!readParams.QRCodeString.Trim().StartsWith("{"))
                {
                    FeedbackMessage(taskEvents, "QR code looks to have come from Dalradex");
                    // V1 codes are passed as the raw string with a null scheme.
                    rcResult = await QRProcessor.ProcessDalradexQRCode(apiKey, QRProcessor.QRType.DALRADEX_V1, storage, null, readParams, readParams.QRCodeString, osContext, taskEvents);
                }
                else
                {
                    FeedbackMessage(taskEvents, "Has format {schemeid:cipherbase64}");

                    // if malformed V2 QR (not just the V1 format passed through) then this will fail
                    dynamic qrJson = Newtonsoft.Json.JsonConvert.DeserializeObject(readParams.QRCodeString);
                    // Property e holds the Base64 encrypted payload and c the scheme identifier;
                    // for {"c":"S1","e":"..."} the scheme S1 must be cached. Text that is not
                    // valid JSON throws when parsed and ends as INTERNAL_ERROR.
                    var encBase64Payload = (string)qrJson.e;
                    var schemeIdentifier = (string)qrJson.c;
                    var scheme = storage.GetSchemeInfo(schemeIdentifier);

                    // A missing or empty payload gives QRCODE_UNKNOWN and an uncached scheme gives
                    // QRCODE_UNKNOWN_SCHEME, both with a null result.
                    if (String.IsNullOrEmpty(encBase64Payload))
                    {
                        internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.QRCODE_UNKNOWN };
                    }
                    else if (scheme == null)
                    {
                        internalError = new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.QRCODE_UNKNOWN_SCHEME };
                    }
                    else
                    {
                        rcResult = await QRProcessor.ProcessDalradexQRCode(apiKey, QRProcessor.QRType.DALRADEX_V2, storage, scheme, readParams, encBase64Payload, osContext, taskEvents);
                        FeedbackMessage(taskEvents, "Dalradex QR Code recognised with decrypted payload contents");
                    }
                }
            }
            catch (QRSchemeException ex)
            {
                // QRSchemeException is reported as QRCODE_UNKNOWN_SCHEME, with the exception
                // wrapped.
                FeedbackMessage(taskEvents, "Known scheme that failed verification");

                internalError = new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.QRCODE_UNKNOWN_SCHEME, "QR code scheme failed verification");
                internalError.Exception = new SmartcardClientException(ex);
            }
            catch (QRFormatException ex)
            {
                // For QRFormatException only the message is kept in the wrapped exception.
                FeedbackMessage(taskEvents, "Unknown structural QR format : " + ex.Message);

                internalError = new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.QRCODE_UNKNOWN, "Unknown QR code format");
                internalError.Exception = new SmartcardClientException(ex.Message);
            }
            catch (Exception ex)
            {
                FeedbackMessage(taskEvents, "Unknown structural QR format : " + ex.Message);

                internalError = new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR, "Error while reading QR code");
                // Any other failure, including a JSON parse error, ends as INTERNAL_ERROR with the
                // exception wrapped unless it already has the SDK type.
                internalError.Exception = ex as SmartcardClientException == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex;
            }

            return new SmartcardClientResult<ReadCardByQRCodeResult>(rcResult, internalError);
        }

        /// <summary>
        /// Render a card as defined by the supplied parameters
        /// </summary>
        /// <param name="renderParams">See <see cref="RenderCardParams"/></param>
        /// <returns>The component parts of a card as images to be drawn as a card</returns>
        public static SmartcardClientResult<RenderCardResult> RenderCard(RenderCardParams renderParams, TaskEvents taskEvents)
        {
            // Synchronous; the scheme's render data comes from the local cache that
            // UpdateSchemeConfig fills.
            if (!isInitialised)
                return new SmartcardClientResult<RenderCardResult>(null, NotInitialisedError());

            string errorMessage = null;
            // Both checks run and the SchemeId message overwrites the map message, so a null
            // renderParams is reported as a missing SchemeId.
            if (renderParams?.RenderCardDataMap == null || renderParams.RenderCardDataMap.Count == 0)
                errorMessage = "The RenderCardData parameter cannot be null or empty";

            if (string.IsNullOrEmpty(renderParams?.SchemeId))
                errorMessage = "SchemeId parameter cannot be null or empty";

            if (errorMessage != null)
                return new SmartcardClientResult<RenderCardResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, errorMessage));

            FeedbackMessage(taskEvents, $"Render card instruction from client");
            var schemeRenderData = storage.GetSchemeRenderData(renderParams.SchemeId);

            // A scheme with no cached render data returns an empty RenderCardResult with
            // SCHEME_CONFIG_ERROR rather than a null result.
            if (schemeRenderData == null)
                return new SmartcardClientResult<RenderCardResult>(new RenderCardResult(), new SmartcardClientError { ErrorType = SmartcardClientError.SmartcardClientErrorType.SCHEME_CONFIG_ERROR });

            FeedbackMessage(taskEvents, $"Card rendering params contains schemeId {renderParams.SchemeId} and there are {schemeRenderData.Data.Count} elements in the scheme copy of the instruction");

            RenderCardResult renderResult = null;
            try
            {
                FeedbackMessage(taskEvents, $"Creating CardRenderProcessor");
                // The processor gets the scheme's render elements together with storage and the
                // data services. Any exception it throws becomes INTERNAL_ERROR with an empty
                // result.
                renderResult = (new CardRenderProcessor(storage,dataServices)).RenderCard(renderParams, schemeRenderData.Data, taskEvents);
                FeedbackMessage(taskEvents, $"Rendering completed");
            }
            catch (Exception e)
            {
                FeedbackMessage(taskEvents, $"Rendering failed after exception raised from the CardRenderProcessor: {e.Message}");
                var error = new SmartcardClientError()
                {
                    ErrorType = SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR,
                    Exception = e is SmartcardClientException ? (SmartcardClientException)e : new SmartcardClientException(e)
                };
                return new SmartcardClientResult<RenderCardResult>(new RenderCardResult(), error);
            }

            return new SmartcardClientResult<RenderCardResult>(renderResult, null);
        }

        /// <summary>
        /// Download a list of all card schemes configured
        /// </summary>
        /// <returns>List of card schemes</returns>
        public static SmartcardClientResult<GetSchemeListResult> GetSchemeList()
        {
            // The list is built from the local cache; this method makes no server call.
            if (!isInitialised)
                return new SmartcardClientResult<GetSchemeListResult>(null, NotInitialisedError());

            // Sync error codes come back null when no error is stored for an item. Values are
            // parsed with Enum.Parse, so they must be SyncErrorCode names.
            var result = new GetSchemeListResult()
            {
                ImageLibraryCount = storage.GetRenderResourceCount(),
                SchemeInfoList = new List<SchemeInfo>(),
                IntegrationInfoList = new List<IntegrationInfo>(),
                LastSyncAttemptDateLocal = storage.GetConfigValueDateTime(LocalStorage.ConfigKey.LASTSYNC_ATTEMPTTIME),
                LastSyncErrorCode = ParseSyncErrorCode(storage.GetConfigValueString(LocalStorage.ConfigKey.LASTSYNC_ERRORCODE)),
            };

            foreach (var scheme in storage.GetSchemeList())
            {
                // Hidden schemes are left out of this list, but GetScheme still returns one when
                // asked by id.
                if (!scheme.IsHidden)
                {
                    // Schemes with no cached render data report a RenderItemCount of 0 through
                    // GetValueOrDefault.
                    var itemCount = storage.GetSchemeRenderData(scheme.Identifier)?.Data?.Count;

                    var schemeInfo = new SchemeInfo()
                    {
                        SchemeId = scheme.Identifier,
                        SchemeName = scheme.Name,
                        Description = scheme.Description,
                        Logo = scheme.Logo,
                        SupportNumber = scheme.SupportTelephoneNumber,
                        RenderItemCount = itemCount.GetValueOrDefault(),
                        LogoThumbnail = scheme.LogoThumbnail,
                        LastServerUpdatedDateUTC = scheme.DateLastUpdated,
                        LastSyncErrorCode = ParseSyncErrorCode(storage.GetConfigValueString(scheme.Identifier + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE.ToString())),
                        IsSearchable = scheme.IsSearchable,
                    };
                    result.SchemeInfoList.Add(schemeInfo);
                }
            }

            // Every cached integration is listed; no hidden flag is checked for integrations.
            foreach (var integration in storage.GetIntegrationList())
            {
                var integrationInfo = new IntegrationInfo()
                {
                    IntegrationId = integration.Identifier,
                    IntegrationName = integration.Name,
                    Description = integration.Description,
                    Logo = integration.Logo,
                    LogoThumbnail = integration.LogoThumbnail,
                    SupportNumber = integration.SupportTelephoneNumber,
                    LastServerUpdatedDateUTC = integration.DateLastUpdated,
                    LastSyncErrorCode = ParseSyncErrorCode(storage.GetConfigValueString(integration.Identifier + LocalStorage.ConfigKey._INTEGRATION_SYNC_ERRORCODE.ToString())),
                };
                result.IntegrationInfoList.Add(integrationInfo);
            }

            return new SmartcardClientResult<GetSchemeListResult>(result, null);
        }

        /// <summary>
        /// Download info on a single card scheme configured
        /// </summary>
        /// <returns>Scheme card data</returns>
        public static SmartcardClientResult<GetSchemeResult> GetScheme(string schemeId)
        {
            // Unlike GetSchemeList, hidden schemes are not filtered out here, and ShortName and
            // MemberDownloadEndpoint are filled as well.
            if (!isInitialised)
                return new SmartcardClientResult<GetSchemeResult>(null, NotInitialisedError());

            var schemeInfo = storage.GetSchemeInfo(schemeId);
            // An id that is not in the cache gives READ_CARD_UNKNOWN_SCHEME.
            if (schemeInfo == null)
                return new SmartcardClientResult<GetSchemeResult>(null, new SmartcardClientError() { ErrorType = SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_SCHEME });
            
            var renderCount = storage.GetSchemeRenderData(schemeInfo.Identifier)?.Data?.Count;
            var result = new GetSchemeResult()
            {
                SchemeInfo = new SchemeInfo()
                {
                    SchemeId = schemeInfo.Identifier,
                    SchemeName = schemeInfo.Name,
                    Description = schemeInfo.Description,
                    Logo = schemeInfo.Logo,
                    SupportNumber = schemeInfo.SupportTelephoneNumber,
                    RenderItemCount = renderCount.GetValueOrDefault(),
                    LogoThumbnail = schemeInfo.LogoThumbnail,
                    LastServerUpdatedDateUTC = schemeInfo.DateLastUpdated,
                    LastSyncErrorCode = ParseSyncErrorCode(storage.GetConfigValueString(schemeInfo.Identifier + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE.ToString())),
                    ShortName = schemeInfo.ShortName,
                    MemberDownloadEndpoint = schemeInfo.MemberDownloadEndpoint,
                    IsSearchable = schemeInfo.IsSearchable
                },
                LastSyncAttemptDateLocal = storage.GetConfigValueDateTime(LocalStorage.ConfigKey.LASTSYNC_ATTEMPTTIME),
                LastSyncErrorCode = ParseSyncErrorCode(storage.GetConfigValueString(LocalStorage.ConfigKey.LASTSYNC_ERRORCODE)),
            };

            return new SmartcardClientResult<GetSchemeResult>(result, null);
        }

        /// <summary>
        /// Carry out a card search
        /// </summary>
        /// <param name="searchParams">Search terms</param>
        /// <returns>Search results</returns>
        public static async Task<SmartcardClientResult<CardSearchResult>> CardSearch(CardSearchParams searchParams, TaskEvents taskEvents = null)
        {
            // The search runs on the server through the data services; nothing in the local cache
            // is searched.
            if (!isInitialised)
                return new SmartcardClientResult<CardSearchResult>(null, NotInitialisedError());

            // Rejects a null searchParams, or a SearchFields or CardSchemes list that is present
            // but empty.
            if (searchParams == null || searchParams.SearchFields?.Count == 0 || searchParams.CardSchemes?.Count == 0)
                return new SmartcardClientResult<CardSearchResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, "Must include search terms and card scheme list"));

            CardSearchResult searchResult = null;
            SmartcardClientError internalError = null;
            timer.Restart();

            try
            {
                FeedbackMessage(taskEvents, "Attempting to perform card search");
                var searchResults = await dataServices.GetCardSearchData(searchParams.CardSchemes, searchParams.SearchFields);

                timer.Stop();
                FeedbackMessage(taskEvents, string.Format("Got {0} results in {1}ms", searchResults.Count, timer.ElapsedMilliseconds));
                searchResult = new CardSearchResult() { SearchResults = searchResults };
            }
            catch (Exception ex)
            {
                FeedbackMessage(taskEvents, "Exited card search with error - " + ex.Message);

                // HTTP failures are mapped by GetClientErrorType, so a 401 becomes UNAUTHORISED
                // and a 503 SERVER_ERROR; anything else stays INTERNAL_ERROR.
                var errorType = SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR;
                if (ex is HTTPErrorException httpEx)
                    errorType = GetClientErrorType(httpEx);
                
                internalError = new SmartcardClientError() { ErrorType = errorType, Exception = ex as SmartcardClientException == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex };
            }
            return new SmartcardClientResult<CardSearchResult>(searchResult, internalError);
        }

        /// <summary>
        /// Carry out a card integration search
        /// </summary>
        /// <param name="searchParams">Search terms</param>
        /// <returns>Search results</returns>
        public static async Task<SmartcardClientResult<CardIntegrationSearchResult>> CardIntegrationSearch(CardIntegrationSearchParams searchParams, TaskEvents taskEvents = null)
        {
            if (!isInitialised)
                return new SmartcardClientResult<CardIntegrationSearchResult>(null, NotInitialisedError());

            // Needs search fields, a scheme id and an integration id: an empty SearchFields list
            // is rejected, and so are null or empty ids.
            if (searchParams == null || searchParams.SearchFields?.Count == 0 || string.IsNullOrEmpty(searchParams.CardSchemeId) || string.IsNullOrEmpty(searchParams.IntegrationId))
                return new SmartcardClientResult<CardIntegrationSearchResult>(null, new SmartcardClientError(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, "Must include search terms and card integration"));

            CardIntegrationSearchResult searchResult = null;
            SmartcardClientError internalError = null;
            timer.Restart();

            try
            {
                FeedbackMessage(taskEvents, "Attempting to perform card integration search");
                // The server returns a single CardData whose Integrations list holds the matches;
                // the progress message reports its count.
                CardData integrationData = await dataServices.GetCardIntegrationSearchData(searchParams.CardSchemeId, searchParams.IntegrationId, searchParams.SearchFields);

                timer.Stop();
                FeedbackMessage(taskEvents, string.Format("Got {0} results in {1}ms", integrationData.Integrations.Count, timer.ElapsedMilliseconds));
                searchResult = new CardIntegrationSearchResult() { SearchResult = integrationData };
            }
            catch (Exception ex)
            {
                FeedbackMessage(taskEvents, "Exited card integration search with error - " + ex.Message);

                var errorType = SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR;
                var httpEx = ex as HTTPErrorException;
                if (httpEx != null)
                    errorType = GetClientErrorType(httpEx);

                internalError = new SmartcardClientError() { ErrorType = errorType, Exception = ex as SmartcardClientException == null ? new SmartcardClientException(ex) : (SmartcardClientException)ex };
            }
            return new SmartcardClientResult<CardIntegrationSearchResult>(searchResult, internalError);
        }

        /// <summary>
        /// Turns a stored enum name back into SyncErrorCode and returns null when nothing is
        /// stored. Enum.Parse throws for a name that is not a member, so only SyncErrorCode names
        /// written with ToString belong under these keys.
        /// </summary>
        private static SyncErrorCode? ParseSyncErrorCode(string syncErrorCode)
        {
            if (syncErrorCode == null)
                return null;
            return (SyncErrorCode)Enum.Parse(typeof(SyncErrorCode), syncErrorCode);
        }

        /// <summary>
        /// Classifies by the status name from ToString rather than by its number. Unauthorized or
        /// Forbidden give UNAUTHORISED, names starting ClientError or ServerError give CLIENT_ERROR
        /// or SERVER_ERROR, and any other name gives INTERNAL_ERROR.
        /// </summary>
        private static SyncErrorCode GetSyncErrorCode(HTTPErrorException ex)
        {
            string httpStatus = ex.HTTPStatus.ToString();
            if (httpStatus.Equals("Unauthorized") || httpStatus.Equals("Forbidden"))
                return SyncErrorCode.UNAUTHORISED;
            if (httpStatus.StartsWith("ClientError"))
                return SyncErrorCode.CLIENT_ERROR;
            if (httpStatus.StartsWith("ServerError"))
                return SyncErrorCode.SERVER_ERROR;

            return SyncErrorCode.INTERNAL_ERROR;
        }

        /// <summary>
        /// Classifies by numeric status: 401 or 403 give UNAUTHORISED, 407 PROXY_AUTH_REQUIRED, 422
        /// SERVER_REJECTED, and 500 to 599 SERVER_ERROR. A null status or any other code, such as
        /// 404, gives INTERNAL_ERROR.
        /// </summary>
        private static SmartcardClientError.SmartcardClientErrorType GetClientErrorType(HTTPErrorException ex)
        {
            if (ex.HTTPStatus != null)
            {
                int statusCode = (int)ex.HTTPStatus;
                if (statusCode == 401 || statusCode == 403)
                    return SmartcardClientError.SmartcardClientErrorType.UNAUTHORISED;
                if (statusCode == 407)
                    return SmartcardClientError.SmartcardClientErrorType.PROXY_AUTH_REQUIRED;
                if (statusCode == 422)
                    return SmartcardClientError.SmartcardClientErrorType.SERVER_REJECTED;
                if (statusCode >= 500 && statusCode <= 599)
                    return SmartcardClientError.SmartcardClientErrorType.SERVER_ERROR;
            }
            return SmartcardClientError.SmartcardClientErrorType.INTERNAL_ERROR;
        }

        /// <summary>
        /// Builds a failed InitResult. An exception that is not already a SmartcardClientException,
        /// including a null one, is passed to a new SmartcardClientException.
        /// </summary>
        private static SmartcardClientResult<InitResult> InitError(string message, SmartcardClientError.SmartcardClientErrorType errorType, Exception exception)
        {
            var error = new SmartcardClientError() { ErrorType = errorType, Exception = exception is SmartcardClientException ? (SmartcardClientException)exception : new SmartcardClientException(exception) };
            return new SmartcardClientResult<InitResult>(null, error);
        }

        /// <summary>
        /// Machine name and user domain joined by a hyphen, so machine POS1 in domain SHOP gives
        /// POS1-SHOP. A change in either one makes Init send a registration update.
        /// </summary>
        private static string MachineId()
        {
            return System.Environment.MachineName + "-" + System.Environment.UserDomainName;
        }

        /// <summary>
        /// Null or empty messages are dropped, and nothing happens without a callback. The callback
        /// runs synchronously on whichever thread calls this method.
        /// </summary>
        internal static void FeedbackMessage(TaskEvents taskEvents, String message)
        {
            if (string.IsNullOrEmpty(message)) return;

            if (taskEvents != null)
                taskEvents(new TaskProgress(message));
        }

        /// <summary>
        /// Forwards every message exactly as FeedbackMessage does; it does not look at the debug
        /// field.
        /// </summary>
        internal static void DebugFeedbackMessage(TaskEvents taskEvents, String message = null)
        {
            FeedbackMessage(taskEvents, message);
        }
    }
}
