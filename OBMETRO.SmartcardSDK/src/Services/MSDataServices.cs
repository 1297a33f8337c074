/*
 * Wraps the management service's HTTP API for the SDK. Each method builds a URI from _serverURL
 * and a ConfigSettings route, then passes it to the inherited GetAsync, JsonPostAsync or
 * JsonPutAsync helpers, returning the deserialized reply or one field of it. The constructor fixes
 * the server URL, API version and API key, and SetAppId stores an app identifier in state
 * inherited from HTTPService. SyncCard runs a conversation over several rounds: the server sends
 * APDU commands, the card's replies are posted back, and the loop repeats while the server answers
 * 206 Partial Content. FakeSyncCard runs the same loop but answers commands from fixed byte arrays
 * instead of a card.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using OBMETRO.SmartcardSDK.Services.ManagementService;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using OBMETRO.SmartcardSDK.Services.Storage.Models;
using OBMETRO.SmartcardSDK.Models;
using Newtonsoft.Json;
using System.Net;
using Iso7816;
using static OBMETRO.SmartcardSDK.Public.SmartcardClient;
using OBMETRO.SmartcardSDK.NFC;
using OBMETRO.SmartcardSDK.Implementation;
using System.Net.Http.Headers;
using OBMETRO.SmartcardSDK.Extensions;

namespace OBMETRO.SmartcardSDK.Services
{
    /// <summary>
    /// Derives from HTTPService, whose _serverURL, _apiVersion, _apiKey and _appId fields it
    /// assigns; how those values are attached to requests is decided by the base class helpers, not
    /// here.
    /// </summary>
    class MSDataServices : HTTPService
    {
        /// <summary>
        /// apiKey defaults to null, so an instance built without arguments carries no key; the
        /// server URL and API version always come from ConfigSettings, never from the caller.
        /// </summary>
        public MSDataServices(string apiKey = null)
        {
            _serverURL = ConfigSettings.MS_URL;
            _apiVersion = ConfigSettings.MS_API_VERSION;
            _apiKey = apiKey;
        }

        /// <summary>
        /// Only assigns _appId; the constructor does not set it, so until this runs it holds
        /// whatever HTTPService gives it.
        /// </summary>
        public void SetAppId(string appId)
        {
            _appId = appId;
        }

        internal async Task<HelloResponse> Hello()
        {
            // Unlike the registration calls, no typed request object is sent here; only the URL
            // and the flag are passed.
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_HELLO_ROUTE).Uri;

            // The final true is passed alongside the request. RegisterAppInstance passes true in
            // the same position, and UpdateAppInstanceRegistration names the equivalent flag
            // noAuth.
            return await JsonPostAsync<HelloResponse>(url, true);
        }

        /// <summary>
        /// appIdentifier is used twice, once in the path and once in the body, and osVersion and
        /// deviceModel are placed in the request as null when the caller omits them.
        /// </summary>
        internal async Task<RegisterAppInstanceResponse> RegisterAppInstance(int challenge, string hardwareIdentifier, string friendlyName, string publicKey, string appIdentifier, string version, string osVersion = null, string deviceModel = null)
        {
            // The metadata route, appIdentifier and registration route are joined with no
            // separator added, so the configured routes must supply any slashes between the parts.
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_APP_METADATA_ROUTE + appIdentifier + ConfigSettings.MS_APP_REGISTRATION_ROUTE).Uri;

            RegisterAppInstanceRequest request = new RegisterAppInstanceRequest()
            {
                AppIdentifier = appIdentifier,
                Challenge = challenge,
                Version = version,
                HardwareIdentifier = hardwareIdentifier,
                FriendlyName = friendlyName,
                PublicKey = publicKey,
                OsVersion = osVersion,
                DeviceModel = deviceModel
            };

            // Returns the deserialized registration reply directly; nothing here inspects or
            // stores it.
            return await JsonPostAsync<RegisterAppInstanceRequest, RegisterAppInstanceResponse>(url, request, true);
        }

        /// <summary>
        /// Unlike RegisterAppInstance, this sends PUT to a path naming one instance, has no
        /// deviceModel parameter and returns no reply content to the caller.
        /// </summary>
        internal async Task UpdateAppInstanceRegistration(int challenge, string appInstanceIdentifier, string hardwareIdentifier, string friendlyName, string publicKey, string appIdentifier, string version, string osVersion = null)
        {
            // The instance identifier goes into the path through ToUrlSafeBase64, so Base64 characters that
            // have meaning in a URL are replaced before the URI is built.
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_APP_METADATA_ROUTE + appIdentifier + "/" + ToUrlSafeBase64(appInstanceIdentifier)).Uri;

            // The body keeps appInstanceIdentifier in its plain Base64 form; only the copy in the
            // path is made URL-safe.
            UpdateAppRegistrationRequest request = new UpdateAppRegistrationRequest()
            {
                AppInstanceIdentifier = appInstanceIdentifier,
                Challenge = challenge,
                Version = version,
                HardwareIdentifier = hardwareIdentifier,
                FriendlyName = friendlyName,
                PublicKey = publicKey,
                OsVersion = osVersion,
            };
            
            // Awaited only for completion; any content the server returns is not read by this
            // method.
            await JsonPutAsync<UpdateAppRegistrationRequest>(url, request, noAuth: true);
        }

        internal async Task<AppsResponse> GetAppMetadata(string appIdentifier)
        {
            // appIdentifier goes straight after the metadata route, the same prefix
            // RegisterAppInstance and UpdateAppInstanceRegistration build on.
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_APP_METADATA_ROUTE + appIdentifier).Uri;

            return await GetAsync<AppsResponse>(url);
        }

        internal async Task<SchemesResponse> GetSchemes()
        {
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_SCHEMES_ROUTE).Uri;

            return await GetAsync<SchemesResponse>(url);
        }

        /// <summary>
        /// schemeId is inserted as given between slashes; this and the next three calls share the
        /// schemes route and differ only in their final segment.
        /// </summary>
        internal async Task<HardwareTypesResponse> GetSchemeHardwareTypes(string schemeId)
        {
            var url = new UriBuilder($"{_serverURL}{ConfigSettings.MS_SCHEMES_ROUTE}/{schemeId}/hardwaretypes").Uri;

            return await GetAsync<HardwareTypesResponse>(url);
        }

        /// <summary>
        /// The schemeinfoall reply is deserialized straight into DBSchemeInfo, a storage model,
        /// rather than a response wrapper.
        /// </summary>
        internal async Task<DBSchemeInfo> GetSchemeInfoAll(string schemeId)
        {
            var url = new UriBuilder($"{_serverURL}{ConfigSettings.MS_SCHEMES_ROUTE}/{schemeId}/schemeinfoall").Uri;

            return await GetAsync<DBSchemeInfo>(url);
        }

        /// <summary>
        /// Uses the schemes route with a JCOP AID in the position where other calls put a scheme
        /// id, and deserializes the reply as a string.
        /// </summary>
        internal async Task<string> GetJCOPDetails(string jcopAid)
        {
            var url = new UriBuilder($"{_serverURL}{ConfigSettings.MS_SCHEMES_ROUTE}/{jcopAid}/jcopinfo").Uri;

            return await GetAsync<string>(url);
        }

        internal async Task<DBSchemeRenderData> GetSchemeRenderData(string schemeId, string hardwareId = null)
        {
            hardwareId = null;
            string hardwareIdAdd = null == hardwareId ? string.Empty : $"?hardwareId={hardwareId}";
            var url = new UriBuilder($"{_serverURL}{ConfigSettings.MS_SCHEMES_ROUTE}/{schemeId}/renderconfig{hardwareIdAdd}").Uri;

            return await GetAsync<DBSchemeRenderData>(url);
        }

        internal async Task<RenderDataResponse> GetRenderData(string deltaToken, bool getDefaultRenderData = false)
        {
            // A null deltaToken requests the route without a delta-token segment.
            string deltaTokenAdd = deltaToken == null ? string.Empty : $"/{deltaToken}";
            string renderDataUrl = $"{ConfigSettings.MS_RENDER_DATA_ROUTE}{deltaTokenAdd}";
            if (getDefaultRenderData)
            {
                // Appends a timestamp query parameter so every request for default render data has
                // a distinct URL. If deltaToken itself brought a "?" into the route, the parameter
                // is joined with "&" instead.
                renderDataUrl += renderDataUrl.Contains("?") ? "&" : "?";
                // Ticks count 100-nanosecond intervals, so two calls one millisecond apart differ
                // by 10,000 in ts.
                renderDataUrl += $"ts={DateTime.UtcNow.Ticks}";
            }

            // Example: with no deltaToken and getDefaultRenderData true, the path ends in the
            // render data route followed by "?ts=" and the current tick count.
            var url = new UriBuilder(_serverURL + renderDataUrl).Uri;
            return await GetAsync<RenderDataResponse>(url);
        }

        /// <summary>
        /// Runs synchronously, blocking on each HTTP call with .Result. Each round posts the
        /// current SyncPlan together with the previous round's APDU responses; a 204 reply ends the
        /// sync, a 206 reply brings new operations, and any other status throws. Returns the
        /// SyncPlan from the last 206 reply, or the request's initial SyncPlan if the first reply
        /// is 204.
        /// </summary>
        internal Guid? SyncCard(string appInstanceId, string hexAid, SmartcardCommunicator cardComms, TaskEvents taskEvent)
        {
            // The client comes from the base class, so whatever headers it carries apply to every
            // round of the conversation.
            HttpClient httpClient = GetHttpClient();

            var url = new UriBuilder(_serverURL + ConfigSettings.MS_SYNC_CARD_ROUTE).Uri;

            #region Create Request

            // The first request carries only the applet AID, Base64-encoded from hexAid. It has no
            // SyncPlan and no operations, which marks the start of a conversation.
            SmartcardConversationResponse request = new SmartcardConversationResponse()
            {
                AID = Convert.ToBase64String(hexAid.ToBytes())
            };

            #endregion

            // Start build
            taskEvent?.Invoke(new TaskProgress($"Build request"));

            // The timer and both counters feed only the summary message after the loop; they do
            // not affect control flow.
            Stopwatch syncTimer = new Stopwatch();
            syncTimer.Start();
            long reqCounter = 0;
            long contentRead = 0;
            HttpResponseMessage httpResponse;
            do
            {
                // reqCounter adds the character count of each serialized request, so two rounds of
                // 120 and 450 characters give 570, not 2.
                reqCounter += JsonConvert.SerializeObject(request).Length;

                httpResponse = httpClient.PostAsJsonAsync(url, request).Result;

                // ContentLength can be absent, for example with chunked transfer, and then nothing
                // is added for that reply.
                contentRead += httpResponse.Content.Headers.ContentLength ?? 0;
                // 204 No Content ends the conversation before any body is read; the loop condition
                // would also stop, but the break skips parsing an empty body.
                if (httpResponse.StatusCode == HttpStatusCode.NoContent)
                {
                    break;
                }
                // Any status other than 204 and 206 is a failure; the body is read as text for the
                // debug message before the exception is built.
                if (httpResponse.StatusCode != HttpStatusCode.PartialContent)
                {
                    DebugFeedbackMessage(taskEvent);
                    DebugFeedbackMessage(taskEvent, "SERVICE ERROR");
                    string dbgerror = string.Format("Status code {0}, content: {1}",
                        (Int32)httpResponse.StatusCode, httpResponse.Content.ReadAsStringAsync().Result);
                    DebugFeedbackMessage(taskEvent, dbgerror);

                    // Terminate task for service error
                    CardSyncException ex = new CardSyncException("SERVICE ERROR");
                    // Only the listed codes set a reason; any other failing code, such as 400 or
                    // 401, leaves CardSyncErrorCode as CardSyncException's constructor left it.
                    switch ((Int32)httpResponse.StatusCode)
                    {
                        case 501:
                            // Ex: This lib doesn't recognize the JCOPID, returned from the data responses
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.UNKNOWN_CARD_TYPE;
                            break;
                        case 404:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.UNKNOWN_CARD;
                            break;
                        case 406:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.CARD_IN_WRONG_STATE;
                            break;
                        case 502:
                        case 504:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.UPSTREAM_DATA_UNAVAILABLE;
                            break;
                        case 500:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.SERVICE_FAILURE;
                            break;
                        case 410:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.SYNC_TIMED_OUT;
                            break;
                    }
                    // Leaving here skips the timer summary, and no further request is posted for
                    // this conversation.
                    throw ex;
                }
                // The 206 body supplies the next SyncPlan and the operations to run on the card
                // this round.
                SmartcardConversation conversation = httpResponse.Content.ReadAsAsync<SmartcardConversation>().Result;

                // Maintain synplan
                request.SyncPlan = conversation.SyncPlan;

                // Clear previous apdu responses
                request.Operations.Clear();

                // For each requested operation
                foreach (SmartcardOperation operation in conversation.Operations)
                {
                    // The Content-Range header is used only for progress text. crfrom is From + 1
                    // + the operation's index: with From 4 and the third operation (index 2) it is
                    // 7, padded to "07". crlength is the header's total Length padded to two
                    // digits, and either part stays "00" when the header or that part is absent.
                    ContentRangeHeaderValue cr = httpResponse.Content.Headers.ContentRange;
                    var crfrom = "00";
                    var crlength = "00";
                    if (null != cr)
                    {
                        crfrom = (!cr.HasRange) ? "00" : (cr.From + 1 + conversation.Operations.IndexOf(operation)).ToString().PadLeft(2, '0');
                        crlength = (!cr.HasLength) ? "00" : cr.Length.ToString().PadLeft(2, '0');
                    }
                    // Reported as, for example, "99_07_12: chunk info", before the operation name.
                    taskEvent?.Invoke(new TaskProgress($"99_{crfrom}_{crlength}: chunk info"));
                    taskEvent?.Invoke(new TaskProgress(operation.Name));

                    // This switch only adds an extra progress message for the listed names; every
                    // operation, listed or not, is then run the same way.
                    switch (operation.Name)
                    {
                        case "EarlyCardValidate":
                        case "ValidateJcopCPLC":
                        case "ValidateEarlyPerso":
                        case "ValidateKeyPair":
                        case "ValidateJcopApplets":
                        case "VerifyAppletChecksum":
                        case "ValidateAppletChecksums":
                        case "ValidateFundamentalApplet":
                        case "GetFundamentalAppletModelData":
                        case "InitializeFAData":
                        case "ValidateOperatorApplet":
                        case "ValidateOperatorAppletModelData":
                        case "FinalizeOperatorAppletData":
                        case "FinalCardValidate":
                        case "GetCardRenderData":
                        case "LockFinalConfiguration":
                        case "TerminateCardSync":
                            taskEvent?.Invoke(new TaskProgress("After operation, talk cloud:"));
                            break;
                    }

                    // Name and Transaction are copied from the operation, pairing this response
                    // with the operation that produced it.
                    SmartcardOperationResponse response = new SmartcardOperationResponse()
                    {
                        Name = operation.Name,
                        Transaction = operation.Transaction,
                    };
                    // Commands are sent in order, one reply per command, and ApduResponses keeps
                    // the replies in that same order.
                    foreach (byte[] apduCommand in operation.ApduCommands)
                    {
                        // There is no try block, so any exception from SendCommand or
                        // ResponseApdu.Parse propagates out of SyncCard and ends the sync.
                        ResponseApdu retapdu = ResponseApdu.Parse(cardComms.SendCommand(apduCommand));
                        // Add as response in conversation.
                        response.ApduResponses.Add((byte[])retapdu);
                    }
                    DebugFeedbackMessage(taskEvent);

                    // The responses gathered this round are sent with the updated SyncPlan in the
                    // next POST at the top of the loop.
                    request.Operations.Add(response);
                }
            } while (httpResponse.StatusCode == HttpStatusCode.PartialContent);
            syncTimer.Stop();
            DebugFeedbackMessage(taskEvent);
            // Dividing by 1000.0 reports seconds with fractions, so 12345 ms appears as 12.345.
            taskEvent?.Invoke(new TaskProgress($"Sync time: {syncTimer.ElapsedMilliseconds / 1000.0} seconds. Chunks sent: {reqCounter}. Chunks read: {contentRead}"));
            DebugFeedbackMessage(taskEvent);

            // The caller can pass this value to GetSyncCardData, which formats it into the card
            // data route.
            return request.SyncPlan;
        }

        /// <summary>
        /// Repeats SyncCard's loop, status handling and error mapping, but without a card: each
        /// command is logged as hex and answered from fixed byte arrays. A change to the loop or
        /// the status mapping has to be made in both methods to keep them alike.
        /// </summary>
        internal Guid? FakeSyncCard(string appInstanceId, string hexAid, TaskEvents taskEvent)
        {
            // No SmartcardCommunicator is taken, so the only contact with outside systems is the
            // HTTP conversation itself.
            HttpClient httpClient = GetHttpClient();

            var url = new UriBuilder(_serverURL + ConfigSettings.MS_SYNC_CARD_ROUTE).Uri;

            #region Create Request

            SmartcardConversationResponse request = new SmartcardConversationResponse()
            {
                AID = Convert.ToBase64String(hexAid.ToBytes())
            };

            #endregion

            // Start build
            taskEvent?.Invoke(new TaskProgress($"Build request"));

            Stopwatch syncTimer = new Stopwatch();
            syncTimer.Start();
            long reqCounter = 0;
            long contentRead = 0;
            HttpResponseMessage httpResponse;
            do
            {
                reqCounter += JsonConvert.SerializeObject(request).Length;

                // Blocks on the POST exactly as SyncCard does; each round waits for the server
                // before any command is answered.
                httpResponse = httpClient.PostAsJsonAsync(url, request).Result;

                contentRead += httpResponse.Content.Headers.ContentLength ?? 0;
                if (httpResponse.StatusCode == HttpStatusCode.NoContent)
                {
                    break;
                }
                // Failures are reported and mapped as in SyncCard, so a server error ends this
                // method too, even though no card is involved.
                if (httpResponse.StatusCode != HttpStatusCode.PartialContent)
                {
                    DebugFeedbackMessage(taskEvent);
                    DebugFeedbackMessage(taskEvent, "SERVICE ERROR");
                    string dbgerror = string.Format("Status code {0}, content: {1}",
                        (Int32)httpResponse.StatusCode, httpResponse.Content.ReadAsStringAsync().Result);
                    DebugFeedbackMessage(taskEvent, dbgerror);

                    // Terminate task for service error
                    CardSyncException ex = new CardSyncException("SERVICE ERROR");
                    switch ((Int32)httpResponse.StatusCode)
                    {
                        case 501:
                            // Ex: This lib doesn't recognize the JCOPID, returned from the data responses
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.UNKNOWN_CARD_TYPE;
                            break;
                        case 404:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.UNKNOWN_CARD;
                            break;
                        case 406:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.CARD_IN_WRONG_STATE;
                            break;
                        case 502:
                        case 504:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.UPSTREAM_DATA_UNAVAILABLE;
                            break;
                        case 500:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.SERVICE_FAILURE;
                            break;
                        case 410:
                            ex.CardSyncErrorCode = CardSyncException.enumCardSyncErrorReasonCode.SYNC_TIMED_OUT;
                            break;
                    }
                    throw ex;
                }
                // Parsed the same way as in SyncCard; the SyncPlan and operations drive the
                // simulated replies below.
                SmartcardConversation conversation = httpResponse.Content.ReadAsAsync<SmartcardConversation>().Result;

                // Maintain synplan
                request.SyncPlan = conversation.SyncPlan;

                // Clear previous apdu responses
                request.Operations.Clear();

                // For each requested operation
                foreach (SmartcardOperation operation in conversation.Operations)
                {
                    // Same progress numbering as in SyncCard: From 4 with operation index 2
                    // reports "07".
                    ContentRangeHeaderValue cr = httpResponse.Content.Headers.ContentRange;
                    var crfrom = "00";
                    var crlength = "00";
                    if (cr != null)
                    {
                        crfrom = (!cr.HasRange) ? "00" : (cr.From + 1 + conversation.Operations.IndexOf(operation)).ToString().PadLeft(2, '0');
                        crlength = (!cr.HasLength) ? "00" : cr.Length.ToString().PadLeft(2, '0');
                    }
                    taskEvent?.Invoke(new TaskProgress($"99_{crfrom}_{crlength}: chunk info"));
                    taskEvent?.Invoke(new TaskProgress(operation.Name));

                    switch (operation.Name)
                    {
                        case "EarlyCardValidate":
                        case "ValidateJcopCPLC":
                        case "ValidateEarlyPerso":
                        case "ValidateKeyPair":
                        case "ValidateJcopApplets":
                        case "VerifyAppletChecksum":
                        case "ValidateAppletChecksums":
                        case "ValidateFundamentalApplet":
                        case "GetFundamentalAppletModelData":
                        case "InitializeFAData":
                        case "ValidateOperatorApplet":
                        case "ValidateOperatorAppletModelData":
                        case "FinalizeOperatorAppletData":
                        case "FinalCardValidate":
                        case "GetCardRenderData":
                        case "LockFinalConfiguration":
                        case "TerminateCardSync":
                            taskEvent?.Invoke(new TaskProgress("After operation, talk cloud:"));
                            break;
                    }

                    // Name and Transaction are copied just as in SyncCard, so the server receives
                    // responses of the same shape.
                    SmartcardOperationResponse response = new SmartcardOperationResponse()
                    {
                        Name = operation.Name,
                        Transaction = operation.Transaction,
                    };
                    foreach (byte[] apduCommand in operation.ApduCommands)
                    {
                        // Uppercase hex with single spaces, so the comparisons below match only
                        // that exact formatting of the whole command.
                        String apduAsString = apduCommand.ToHex(" ").ToUpper();
                        taskEvent?.Invoke(new TaskProgress($"send: {apduAsString}"));
                        // Every command other than the two matched below receives this same
                        // three-byte reply.
                        ResponseApdu retapdu = ResponseApdu.Parse(new byte[] { 0, 0, 0 }); //Default value used when no reader is attached (for debugging purposes).
                        // Equals compares the entire command text, so a command with any extra
                        // byte does not match and keeps the default reply.
                        if (apduAsString.Equals("00 A4 00 0C"))
                        {
                            //NOTE: allows developer to test without physical smartcard attached.
                            retapdu = ResponseApdu.Parse(new byte[] { 0x6F, 0x10, 0x84, 0x08, 0xA0, 0x00, 0x00, 0x01, 0x51, 0x00, 0x00, 0x00, 0xA5, 0x04, 0x9F, 0x65, 0x01, 0xFF, 0x90, 0x00 }); //select ISD command
                        }
                        else if (apduAsString.Equals("80 CA 00 66 04"))
                        {
                            //NOTE: allows developer to test without physical smartcard attached.
                            retapdu = ResponseApdu.Parse(new byte[] { 0x9F, 0x7F, 0x2A, 0x47, 0x90, 0x6B, 0x64, 0x47, 0x00, 0xE4, 0xD8, 0x03, 0x00, 0x83, 0x51, 0x07, 0x26, 0x88, 0x99, 0x18, 0x24, 0x00, 0x00, 0x00, 0x00, 0x23, 0x91, 0x60, 0xAD, 0x23, 0x91, 0x60, 0xAD, 0x50, 0x20, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x4D, 0x42, 0x30, 0x31, 0x90, 0x00 });
                        }
                        // Add as response in conversation.
                        response.ApduResponses.Add((byte[])retapdu);
                    }
                    // The progress output at this point matches SyncCard's, keeping the two logs
                    // comparable.
                    DebugFeedbackMessage(taskEvent);

                    request.Operations.Add(response);
                }
            } while (httpResponse.StatusCode == HttpStatusCode.PartialContent);
            syncTimer.Stop();
            DebugFeedbackMessage(taskEvent);
            taskEvent?.Invoke(new TaskProgress($"Sync time: {syncTimer.ElapsedMilliseconds / 1000.0} seconds. Chunks sent: {reqCounter}. Chunks read: {contentRead}"));
            DebugFeedbackMessage(taskEvent);

            // As in SyncCard, this is the SyncPlan from the last 206 reply.
            return request.SyncPlan;
        }

        internal async Task<CardData> GetSyncCardData(Guid syncPlan)
        {
            // The SyncPlan Guid is placed into the route's placeholder by String.Format, using the
            // Guid's default string form.
            var url = new UriBuilder(_serverURL + String.Format(ConfigSettings.MS_PICC_DATA_ROUTE, syncPlan)).Uri;

            // Only Data is returned; the rest of the reply is dropped.
            var response = await GetAsync<SmartcardsLastSeenDataResponse>(url);
            return response.Data;
        }

        /// <summary>
        /// Checks a card against the service without running a sync: the AID, CPLC bytes and applet
        /// checksums are sent, and stored card data comes back.
        /// </summary>
        internal async Task<CardData> GetValidatedCardData(string pAID, byte[] cplc, List<byte[]> appletChecksums)
        {
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_PRE_COMPLETION_ROUTE).Uri;

            // The AID goes through the same hex to bytes to Base64 steps as in SyncCard's first
            // request; CPLC and checksums are passed as raw bytes.
            GetValidatedCardDataRequest request = new GetValidatedCardDataRequest()
            {
                AID = Convert.ToBase64String(pAID.ToBytes()),
                CPLC = cplc,
                AppletChecksums = appletChecksums
            };

            var response = await JsonPostAsync<GetValidatedCardDataRequest, GetValidatedCardDataResponse>(url, request);
            // Returns null whenever IsCardSyncRequired is set, and also when it is clear but Data
            // is null; the caller gets null in both cases.
            return response.IsCardSyncRequired ? null : response.Data;
        }

        internal async Task<CardData> GetCardDataFromStaticQRCode(string qrCode)
        {
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_STATIC_QR_ROUTE).Uri;

            var request = new GetCardDataFromStaticQRRequest()
            {
                QRCode = qrCode
            };
            // Posts the QR text in a request object and returns only Data from the reply.
            var response = await JsonPostAsync<GetCardDataFromStaticQRRequest, GetCardDataFromStaticQRResponse>(url, request);
            return response.Data;
        }

        internal async Task<List<CardData>> GetCardSearchData(List<string> cardSchemes, Dictionary<string, string> searchFields)
        {
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_CARD_SEARCH_ROUTE).Uri;

            CardSearchRequest request = new CardSearchRequest()
            {
                CardSchemes = cardSchemes,
                SearchFields = searchFields
            };

            // ResultList is returned as received, so an empty or null list reaches the caller
            // unchanged.
            var cardSearchResponse = await JsonPostAsync<CardSearchRequest, CardSearchResponse>(url, request);
            return cardSearchResponse.ResultList;
        }

        /// <summary>
        /// Searches within one scheme through one integration and returns a single SearchResult
        /// rather than a list.
        /// </summary>
        internal async Task<CardData> GetCardIntegrationSearchData(string cardSchemeId, string integrationId, Dictionary<string, string> searchFields)
        {
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_CARD_INTEGRATION_SEARCH_ROUTE).Uri;

            CardIntegrationSearchRequest request = new CardIntegrationSearchRequest()
            {
                CardSchemeId = cardSchemeId,
                IntegrationId = integrationId,
                SearchFields = searchFields
            };

            var cardSearchResponse = await JsonPostAsync<CardIntegrationSearchRequest, CardIntegrationSearchResponse>(url, request);
            return cardSearchResponse.SearchResult;
        }

        /// <summary>
        /// Lists all integrations; the next three calls address one integration by appending its id
        /// as a path segment.
        /// </summary>
        internal async Task<IntegrationsResponse> GetIntegrations()
        {
            var url = new UriBuilder(_serverURL + ConfigSettings.MS_INTEGRATIONS_ROUTE).Uri;

            return await GetAsync<IntegrationsResponse>(url);
        }

        /// <summary>
        /// This and the two calls after it are public while most methods here are internal;
        /// integrationId is inserted as given.
        /// </summary>
        public async Task<DBIntegrationInfo> GetIntegration(string integrationId)
        {
            var url = new UriBuilder($"{_serverURL}{ConfigSettings.MS_INTEGRATIONS_ROUTE}/{integrationId}").Uri;
            return await GetAsync<DBIntegrationInfo>(url);
        }

        public async Task<HardwareTypesResponse> GetIntegrationHardwareTypes(string integrationId)
        {
            var url = new UriBuilder($"{_serverURL}{ConfigSettings.MS_INTEGRATIONS_ROUTE}/{integrationId}/hardwaretypes").Uri;

            return await GetAsync<HardwareTypesResponse>(url);
        }

        public async Task<JCOPMetadata> GetIntegrationJCOPMetadata(string integrationId)
        {
            var url = new UriBuilder($"{_serverURL}{ConfigSettings.MS_INTEGRATIONS_ROUTE}/{integrationId}/jcopinfo").Uri;

            return await GetAsync<JCOPMetadata>(url);
        }

        // All the 'base64' that the API uses is turned into 'URL safe' base64
        // referance: https://en.wikipedia.org/wiki/Base64#URL_applications
        private string ToUrlSafeBase64(String base64)
        {
            // Example: "ab+/cd==" becomes "ab-_cd". After the padding is removed, the length is no
            // longer a multiple of four.
            return base64.Replace('+', '-').Replace('/', '_').Replace("=",string.Empty);
        }
    }
}
