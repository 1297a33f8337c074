/*
 * Reads member card data from scanned QR codes. Static codes are sent as text to a data service
 * when a network is available. V1 and V2 codes are decrypted with key material that getKeySet
 * loads from a scheme's default hardware-type metadata into static fields. The decrypted text is
 * parsed as JSON, its token signature and age are checked, and the token is then exchanged online
 * for an encrypted, signed card-data payload that ConvertFromResponse decrypts, verifies and
 * transforms. getKeySet must run before any getter is read, because each later step uses whatever
 * key material the most recent getKeySet call stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OBMETRO.SmartcardSDK.Crypto;
using OBMETRO.SmartcardSDK.Implementation;
using OBMETRO.SmartcardSDK.Models;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using OBMETRO.SmartcardSDK.QR.Models;
using OBMETRO.SmartcardSDK.Services;
using OBMETRO.SmartcardSDK.Services.Storage;
using OBMETRO.SmartcardSDK.Services.Storage.Models;
using OBMETRO.SmartcardSDK.Services.DalradexService;
using EnumRequest = OBMETRO.SmartcardSDK.Services.DalradexService.GetCardDataFromReadTokenRequest.enumCardReadSwipeMethod;
using Newtonsoft.Json.Linq;

namespace OBMETRO.SmartcardSDK.QR
{
    /// <summary>
    /// All members are static. Outcomes come back in ReadCardByQRCodeResult, while an encrypted
    /// code that is malformed or fails verification is thrown as QRFormatException, and an
    /// unresolved scheme is thrown as QRSchemeException.
    /// </summary>
    class QRProcessor
    {
        /// <summary>
        /// Key material written only by getKeySet and read through the getters below: the content
        /// key and its IV, the payload key, and the exponent and modulus used for signature checks.
        /// Until getKeySet succeeds these stay null.
        /// </summary>
        private static byte[] key = null;
        private static byte[] payload = null;
        private static byte[] keyIV = null;
        private static byte[] exp = null;
        private static byte[] mod = null;



        public enum QRType
        {
            STATIC = 0,
            DALRADEX_V1 = 1,
            DALRADEX_V2 = 2
        }

        /// <summary>
        /// Maps the scheme name carried in a V1 payload's cs field to a stored scheme id. Keys are
        /// upper case because the lookup upper-cases cs first, so "bsg" and "BSG" both resolve to
        /// the same id.
        /// </summary>
        static readonly Dictionary<string, string> SchemeIdsByQRScheme = new Dictionary<string, string>
        {
            { "MASCARDA", "MASCARDA" },
            { "IRMGMILTARIFF", "MASCARDA" },
            { "SURF", "SURF" },
            { "BSG", "BATH" },
            { "BATH", "BATH" }
        };

        /// <summary>
        /// Maps a secondary applet name to an integration id. Unlike the scheme map, this lookup is
        /// case-sensitive, because the applet name is not upper-cased before matching.
        /// </summary>
        static readonly Dictionary<string, string> IntegrationIdsByAppletName = new Dictionary<string, string>
        {
            { "BSLNGMEMBERS", "BSL" }
        };



        static byte[] getKey()
        {
            return key;
        }

        static void setKey(byte[] data)
        {
            key = data;
        }

        static byte[] getPayload()
        {
            return payload;
        }

        static void setPayload(byte[] data)
        {
            payload = data;
        }

        static byte[] getKeyIV()
        {
            return keyIV;
        }

        static void setKeyIV(byte[] data)
        {
            keyIV = data;
        }

        static byte[] getExp()
        {
            return exp;
        }

        static void setExp(byte[] data)
        {
            exp = data;
        }

        static byte[] getMod()
        {
            return mod;
        }

        static void setMod(byte[] data)
        {
            mod = data;
        }



        /// <summary>
        /// Builds an error carrying only the QRCODE_UNKNOWN type, with no other fields set.
        /// </summary>
        static SmartcardClientError createQRCodeUnknownError()
        {
            return new SmartcardClientError()
            {
                ErrorType = SmartcardClientError.SmartcardClientErrorType.QRCODE_UNKNOWN
            };
        }

        /// <summary>
        /// Loads all key material for one scheme into the static fields. The exponent and modulus
        /// are stored as decoded Base64. The content key and the payload key are RSA-decrypted with
        /// the private key held in local config. Each First call throws if the default hardware
        /// type or a required key type is missing.
        /// </summary>
        static void getKeySet(LocalStorage storage, DBSchemeInfo scheme)
        {
            DBHardwareType hardwareType = scheme.HardwareTypes.First(h => h.IsDefault);

            // Metadata is required. Without it the scheme has no keys, so the method throws
            // instead of leaving the old key material in place.
            if (hardwareType.MetadataJSON != null)
            {
                VirtualMetadata metadata = JsonConvert.DeserializeObject<VirtualMetadata>(hardwareType.MetadataJSON);

                KeyData ksExpMod = metadata.Keys.First(x => x.KeyType == "ExponentModulus").Data;

                setExp(Convert.FromBase64String(ksExpMod.Exponent));
                setMod(Convert.FromBase64String(ksExpMod.Modulus));

                KeyData ksAESKey = metadata.Keys.First(x => x.KeyType == "AESKeyEncrypted").Data;

                string privateKey = storage.GetConfigValueString(LocalStorage.ConfigKey.RSAKEY);

                setKeyIV(Convert.FromBase64String(ksAESKey.IV));
                setKey(CryptoHelper.RSADecryptData(Convert.FromBase64String(ksAESKey.Key), privateKey));
                setPayload(CryptoHelper.RSADecryptData(Convert.FromBase64String(metadata.Keys.First(x => x.KeyType == "AESKeyPayload").Data.Key), privateKey));
            }
            else
            {
                throw new InternalException("Metadata not sent with schemeInfo");
            }

        }

        /// <summary>
        /// Read a Static (offline only) QR Code
        /// </summary>
        public static async Task<ReadCardByQRCodeResult> ProcessStaticQRCode(MSDataServices dataServices, LocalStorage storage, ReadCardByQRCodeParams qrCodeParams, string qrCodeString, Public.Context ctx, SmartcardClient.TaskEvents debugFeedbackDelegate)
        {
            ReadCardByQRCodeResult result = new ReadCardByQRCodeResult
            {
                QRCodeString = qrCodeString
            };
            // The server lookup is attempted only when offline mode is not forced and the OS
            // reports a network. Otherwise the result is OFFLINE and has no card data.
            if (!qrCodeParams.ForceOfflineMode && NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    result.CardData = await dataServices.GetCardDataFromStaticQRCode(qrCodeString);
                    result.ResultCode = enumQRCodeResult.SUCCESS;
                }
                catch (Exception e)
                {
                    // A single HTTP status, the one equal to the STRINGS constant, counts as a
                    // server rejection. Every other failure, including non-HTTP exceptions,
                    // becomes RETRY_LATER with the exception message appended.
                    if (e is HTTPErrorException httpError && httpError.HTTPStatus.ToString().Equals(STRINGS.STR_a25f54e9ea69ab0aa53db2f33c68e218))
                    {
                        result.RejectedMessage = STRINGS.STR_73fee310b896d1d96128ffd7fe831bbd + httpError.Message;
                        result.ResultCode = enumQRCodeResult.SERVER_REJECTED;
                    }
                    else
                    {
                        result.RejectedMessage = STRINGS.STR_04bf15761a35fe353e91e3672a5b6be8 + e.Message;
                        result.ResultCode = enumQRCodeResult.RETRY_LATER;
                    }
                }
            }
            else
            {
                result.RejectedMessage = STRINGS.STR_360ff231978f71e6af796d0c0926f6ca;
                result.ResultCode = enumQRCodeResult.OFFLINE;
            }
            SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_4b29f29d55832e6bd0a0b894f56b4311);
            return result;
        }



        /// <summary>
        /// Returns the decrypted QR text, or an empty string when nothing was decrypted. An empty
        /// string happens for STATIC codes, for V2 without a scheme, and for V1 when every scheme
        /// attempt throws. The caller turns an empty or unparsable result into QRFormatException.
        /// </summary>
        static string DecodeQRCode(QRType qrType, String encodedQRContent, LocalStorage storage, SmartcardClient.TaskEvents debugFeedbackDelegate, DBSchemeInfo scheme)
        {
            SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_82e5043b104d6f08ce72e0fe5adb8df1);
            string decodedQR = string.Empty;

            // A V1 code does not say which scheme encrypted it, so each stored scheme's keys are
            // tried in turn. Failures are ignored. The loop stops at the first text with the
            // expected prefix. If no scheme matches, the last successful decryption is returned as
            // it is, and the static keys are left as the last scheme set them.
            if (qrType == QRType.DALRADEX_V1)
            {
                // Try all schemes until one decodes to text with the expected prefix
                foreach (string schemeId in storage.GetSchemeIdList())
                {
                    try
                    {
                        DBSchemeInfo schemeInfo = storage.GetSchemeInfo(schemeId);
                        getKeySet(storage, schemeInfo);

                        decodedQR = CryptoHelper.DecodeAndDecrypt(getKey(), getKeyIV(), encodedQRContent);

                        if (decodedQR.StartsWith(STRINGS.STR_0a8920bbb083a06e7d9ee6b448436bec))
                            break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (qrType == QRType.DALRADEX_V2 && scheme != null)
            {
                // V2 callers supply the scheme, so only that scheme's keys are loaded and a single
                // decryption is made.
                debugFeedbackDelegate?.Invoke(new TaskProgress(STRINGS.STR_733ba0a51130444fcc9bd514b8a53e37 + scheme.Identifier));
                getKeySet(storage, scheme);
                decodedQR = CryptoHelper.DecodeAndDecrypt(getKey(), getKeyIV(), encodedQRContent);
            }

            return decodedQR;
        }

        /// <summary>
        /// Read a Dalradex QR Code
        /// </summary>
        public static async Task<ReadCardByQRCodeResult> ProcessDalradexQRCode(String apiKey, QRType qrType, LocalStorage storage, DBSchemeInfo scheme, ReadCardByQRCodeParams qrCodeParams, String qrCodeString, Public.Context ctx, SmartcardClient.TaskEvents debugFeedbackDelegate)
        {
            // Decodes and verifies the code, checks its age, then requests card data online.
            // Structural failures inside the first try block are rethrown as QRFormatException.
            // Every later outcome, including service errors, is reported through ResultCode and
            // RejectedMessage.
            GetCardDataFromReadTokenRequest request = null;

            QRCodeJSONValues jsonValues;
            long timestamp;
            Guid cardDataReadToken;
            Guid qrCodePayloadID;
            bool verified = false;

            try
            {
                SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_063601ad3a18f917550ce04b52cdc5c9);
                String decodedQR = DecodeQRCode(qrType, qrCodeString, storage, debugFeedbackDelegate, scheme);

                SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_14b2b42bf1403388e950ebd09142322e);
                // With Newtonsoft, an empty string deserializes to null. That is why the null
                // check is needed to reject a code that no key could decrypt.
                jsonValues = JsonConvert.DeserializeObject<QRCodeJSONValues>(decodedQR);
                if (jsonValues == null)
                    throw new QRFormatException();

                // Sanity
                timestamp = long.Parse(jsonValues.ts);

                // Load schemeinfo
                if (qrType == QRType.DALRADEX_V1)
                {
                    // V1 codes carry the scheme only inside the payload, so scheme is resolved from
                    // cs. Names missing from SchemeIdsByQRScheme are looked up as they stand.
                    string qrScheme = jsonValues.cs.ToUpper();
                    // A null cs throws here. An unknown name may give a null scheme, which is
                    // reported after the try block as QRSchemeException. The modulus and exponent
                    // used below are still the ones loaded during decoding, not ones from this
                    // lookup.
                    scheme = storage.GetSchemeInfo(SchemeIdsByQRScheme.ContainsKey(qrScheme) ? SchemeIdsByQRScheme[qrScheme] : qrScheme);
                }

                // Extract and verify signature
                SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_4bbba013847e9f32f08f259f3173766a);
                // st is a 36-character GUID in hyphenated form followed directly by a Base64
                // signature. For example, "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx" followed by a
                // Base64 string gives the token from the first 36 characters and the signature
                // from the rest. The signature is checked over the UTF-8 bytes of the token text.
                String tokenString = jsonValues.st.Substring(0, 36);
                cardDataReadToken = Guid.Parse(tokenString);
                byte[] tokenStringBytes = Encoding.UTF8.GetBytes(tokenString);
                byte[] tokenSignature = Convert.FromBase64String(jsonValues.st.Substring(36));
                qrCodePayloadID = Guid.Parse(jsonValues.id);
                verified = CryptoHelper.VerifySignature(tokenStringBytes, tokenSignature, getMod(), getExp());
            }
            catch (Exception e)
            {
                throw new QRFormatException(e);
            }

            // The scheme is checked before the signature result, so a code with both problems is
            // reported as a scheme error.
            if (scheme == null)
                throw new QRSchemeException();

            if (!verified)
                throw new QRFormatException();

            ReadCardByQRCodeResult result = new ReadCardByQRCodeResult
            {
                QRCodeString = qrCodeString
            };

            // Member details come straight from the decrypted payload. They are set before the
            // expiry and network checks, so expired and offline results still carry them.
            result.QRCodeMemberInfo = new QRCodeMemberInfo
            {
                SchemeNumber = jsonValues.cn,
                FullName = jsonValues.us,
                Scheme = jsonValues.cs
            };

            // Check expiry
            if (qrCodeParams.CardReadInfo.SwipeDateTime != null)
            {
                SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_9cd4e4b7a9bb608b06f606ab195e4eb0);
                // Test that the qr code is not too old
                if (Math.Abs(Utils.TimeMillis((DateTime)qrCodeParams.CardReadInfo.SwipeDateTime) - timestamp) > ConfigSettings.QR_EXPIRY_SECS * 1000)
                {
                    result.RejectedMessage = STRINGS.STR_20dfbe1031565dfcd80b951e4f43b14c;
                    result.ResultCode = enumQRCodeResult.QRCODE_EXPIRED;
                    return result;
                }
            }

            // The network check comes after full local validation, so an OFFLINE result still
            // means the code decrypted and its signature verified.
            if (qrCodeParams.ForceOfflineMode || !NetworkInterface.GetIsNetworkAvailable())
            {
                result.RejectedMessage = STRINGS.STR_360ff231978f71e6af796d0c0926f6ca;
                result.ResultCode = enumQRCodeResult.OFFLINE;
                SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_4b29f29d55832e6bd0a0b894f56b4311);
                return result;
            }

            // Set up payload request
            SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_b6f49e9c9aeb42d3d93df0028c3ebb88);
            DalradexDataServices dalradexService = new DalradexDataServices(apiKey, ctx);

            request = new GetCardDataFromReadTokenRequest
            {
                LocationName = qrCodeParams.CardReadInfo.LocationName,
                PayloadUniqueID = qrCodePayloadID,
                ReaderName = qrCodeParams.CardReadInfo.ReaderName,
                Latitude = qrCodeParams.CardReadInfo.Latitude,
                Longitude = qrCodeParams.CardReadInfo.Longitude,
                CardReadSwipeType = enumSwipeType.READ,
                CardReadSwipeMethod = EnumRequest.QRCODE,
                CardReadToken = cardDataReadToken,
                NoCardData = false,
                DataTag = qrCodeParams.CardReadInfo.DataTag,
                IVKey = CryptoHelper.GetRandomString(16)
            };
            if (qrCodeParams.CardReadInfo.SwipeDateTime != null) request.CardReadDateTime = (DateTime)qrCodeParams.CardReadInfo.SwipeDateTime;
            try
            {
                // Request the payload
                GetCardDataFromReadTokenResponse response = await dalradexService.GetCardDataFromReadToken(request);
                SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_d363586a114002add0c5c87ce86cd28c);

                string errorMsg = STRINGS.STR_b9ee66f9b07983b69d690f5c6777dd09;

                if (response == null)
                {
                    result.RejectedMessage = errorMsg;
                    result.ResultCode = enumQRCodeResult.SERVICE_ERROR;
                }
                else
                {
                    switch (response.Result)
                    {
                        case enumGetCardDataResponse.SUCCESS:
                            // A null return means decryption, signature verification or parsing
                            // failed inside ConvertFromResponse.
                            CardData cardData = QRProcessor.ConvertFromResponse(scheme, response, request.IVKey, storage, debugFeedbackDelegate);
                            if (cardData == null)
                            {
                                result.RejectedMessage = errorMsg;
                                result.ResultCode = enumQRCodeResult.SERVICE_ERROR;
                            }
                            else
                            {
                                result.ResultCode = enumQRCodeResult.SUCCESS;
                                result.CardData = cardData;
                            }
                            break;
                        case enumGetCardDataResponse.REJECTED:
                            result.RejectedMessage = STRINGS.STR_8c44e211830ae191334089dedeca5388;
                            result.ResultCode = enumQRCodeResult.SERVER_REJECTED;
                            break;
                        case enumGetCardDataResponse.RETRY_LATER:
                            result.RejectedMessage = STRINGS.STR_5a36cda08fd0528b4cbaf8debd8114db;
                            result.ResultCode = enumQRCodeResult.RETRY_LATER;
                            break;
                        default:
                            result.RejectedMessage = STRINGS.resorStr_b8c46711dba60d0c30f9cb5a8680d01b_4(response.Result.ToString(), STRINGS.STR_d8c86ab54206bed90de2c636a307d3b3);
                            result.ResultCode = enumQRCodeResult.SERVICE_ERROR;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the static path, a failed request here is reported as SERVICE_ERROR
                // rather than RETRY_LATER.
                result.RejectedMessage = STRINGS.STR_1ee0d5d9fc7911448d94a73d7794bbf2 + e.Message;
                result.ResultCode = enumQRCodeResult.SERVICE_ERROR;
            }
            request = null;

            SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_4b29f29d55832e6bd0a0b894f56b4311);
            return result;
        }

        /// <summary>
        /// Decrypts the card data with the payload key and the request's IV, verifies its signature
        /// against the scheme's modulus and exponent, and then parses it. It builds the primary
        /// data list and the per-integration data, and hands them to DataTransform. Any failure
        /// outside the per-applet loop is reported through debug feedback and returns null.
        /// </summary>
        private static CardData ConvertFromResponse(DBSchemeInfo scheme, GetCardDataFromReadTokenResponse cardDataResponse, string dataSetIVKey, LocalStorage storage, Public.SmartcardClient.TaskEvents debugFeedbackDelegate)
        {
            try
            {
                byte[] aesIV = Encoding.UTF8.GetBytes(dataSetIVKey);
                string sCardData = CryptoHelper.DecodeAndDecrypt(getPayload(), aesIV, cardDataResponse.CardData);

                byte[] cardDataBytes = Encoding.UTF8.GetBytes(sCardData);
                byte[] cardDataSignature = Convert.FromBase64String(cardDataResponse.CardDataSignature);
                bool cardDataSignatureSuccess = CryptoHelper.VerifySignature(cardDataBytes, cardDataSignature, getMod(), getExp());

                // Parsing happens only after the decrypted text's signature has verified.
                if (!cardDataSignatureSuccess)
                {
                    throw new InternalException(STRINGS.STR_76ee32e7885b79f630cef5ff75c30542);
                }

                CardDataResponse parsedResponse = JsonConvert.DeserializeObject<CardDataResponse>(sCardData);

                // The primary list always has exactly two entries, the first XML data store and
                // then the first image data store. A missing store is stored as an empty array, so
                // the positions stay fixed for DataTransform. Further stores of either kind are
                // ignored.
                List<byte[]> primaryAppData = new List<byte[]>();
                List<CardDataDataStore> xmlDataStores = parsedResponse.primaryApplet.xmlDataStores;
                if (xmlDataStores != null && xmlDataStores.Count > 0)
                {
                    primaryAppData.Add(Convert.FromBase64String(xmlDataStores[0].dataStore));
                }
                else
                {
                    primaryAppData.Add(new byte[] { });
                }

                List<CardDataDataStore> imageDataStores = parsedResponse.primaryApplet.imageDataStores;
                if (imageDataStores != null && imageDataStores.Count > 0)
                {
                    primaryAppData.Add(Convert.FromBase64String(imageDataStores[0].dataStore));
                }
                else
                {
                    primaryAppData.Add(new byte[] { });
                }

                Dictionary<DBIntegrationInfo, List<byte[]>> dataStoreDict = new Dictionary<DBIntegrationInfo, List<byte[]>>();

                // Each secondary applet is handled on its own. A failure, such as a missing XML
                // store, invalid Base64 or a duplicate integration key, is reported and skips only
                // that applet.
                if ((parsedResponse.secondaryApplets?.Count ?? 0) > 0)
                {
                    foreach (CardDataApplet applet in parsedResponse.secondaryApplets)
                    {
                        try
                        {
                            string appletName = applet.appletName ?? applet.appletLoadName;
                            if (appletName == null) continue;
                            // Applet names are mapped through IntegrationIdsByAppletName before matching against
                            // the scheme's integrations. Unmapped names are used unchanged.
                            string mappedApplet = IntegrationIdsByAppletName.ContainsKey(appletName) ? IntegrationIdsByAppletName[appletName] : appletName;

                            // An applet is used only if its mapped id is among the scheme's
                            // integrations and local storage returns that integration. Only its
                            // first XML data store is used.
                            if (scheme.Integrations.Contains(mappedApplet))
                            {
                                DBIntegrationInfo integration = storage.GetIntegration(mappedApplet);
                                List<byte[]> integrationData = new List<byte[]>();
                                if (integration != null)
                                {
                                    integrationData.Add(Convert.FromBase64String(applet.xmlDataStores[0].dataStore));
                                    dataStoreDict.Add(integration, integrationData);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_d760f33a0ad343df4c1a3b28f3b532e4 + (applet.appletName ?? applet.appletLoadName));
                        }
                    }
                }


                // No secondary data is passed when no applet qualifies; the dictionary is simply
                // empty.
                return DataTransform.TransformCardData(scheme, primaryAppData, dataStoreDict, null);
            }
            catch (Exception e)
            {
                SmartcardClient.DebugFeedbackMessage(debugFeedbackDelegate, STRINGS.STR_a4e2d67ffb98d8f7e5c63fd90558d7bd + e.Message);
                return null;
            }
        }

    }
}
