/*
 * Talks to a smartcard through a PC/SC reader and runs configured JCOP scripts against it.
 * SendCommand is the single exchange point: every method sends through it, and it follows up one
 * 61 or 6C status. ExecuteJCOPScript walks a script's operations in order and shares three things
 * between them: the host challenge, the INITIALIZE UPDATE reply and the SCP02 secure channel. So
 * Authenticate must come before DeriveKey, and DeriveKey before any operation that secures
 * commands. ReadCard runs the applet's read script and matches the yielded data groups against
 * scheme resolver strings to pick a scheme; it then runs each integration's script and hands
 * everything to DataTransform. The checksum and JSON helpers reuse the same SELECT and GET DATA
 * exchanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PCSC;
using OBMETRO.SmartcardSDK.Extensions;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Models;
using OBMETRO.SmartcardSDK.Services.Storage.Models;
using OBMETRO.SmartcardSDK.Implementation;
using OBMETRO.SmartcardSDK.Services.Storage;
using OBMETRO.SmartcardSDK.Public.Models;
using OBMETRO.SmartcardSDK.Crypto;
using System.Text.RegularExpressions;

using Iso7816;

using GlobalPlatform.NET;
using GlobalPlatform.NET.SCP02;
using GlobalPlatform.NET.SCP02.Interfaces;

using GlobalPlatform.NET.Crypto;
using GlobalPlatform.NET.SCP02.Reference;

using GPCommands = GlobalPlatform.NET.Commands;
using GPSCP02 = GlobalPlatform.NET.SCP02;

namespace OBMETRO.SmartcardSDK.NFC
{
    /// <summary>
    /// used to send commands to the smartcard and test
    /// validation before reading the card
    /// </summary>
    class SmartcardCommunicator
    {

        /// <summary>
        /// Card connection used by every exchange; this class never connects or disconnects it.
        /// </summary>
        private readonly PCSC.SCardReader _reader;
        /// <summary>
        /// Progress callback used only by readJCOPCardAsJson; the other public methods take their
        /// own callback argument.
        /// </summary>
        private readonly OBMETRO.SmartcardSDK.Public.SmartcardClient.TaskEvents _tasks;

        public SmartcardCommunicator(PCSC.SCardReader reader, OBMETRO.SmartcardSDK.Public.SmartcardClient.TaskEvents tasks)
        {
            _reader = reader;
            _tasks = tasks;
        }


        /// <summary>
        /// sends command via readernto the smartcard, handles GET RESPONSE and resending with explicit LE
        /// </summary>
        /// <param name="sendBuffer"></param>
        /// <returns></returns>
        public byte[] SendCommand(byte[] sendBuffer)
        {
            // Only one follow-up is sent, and its reply is returned as is, even if it is 61 or 6C
            // again; any other status word returns the first reply at once.
            var response = Iso7816.ResponseApdu.Parse(SendBufferCommand(sendBuffer));
            switch (response.SW1)
            {
                // 61 xx means xx bytes are waiting, so GET RESPONSE asks for them: a reply of 61
                // 20 leads to 00 C0 00 00 20.
                case 0x61:
                    var fetchResponseCommand = CommandApdu.Case2S(0x00, 0xC0, 0x00, 0x00, response.SW2);
                    response = Iso7816.ResponseApdu.Parse(SendBufferCommand(fetchResponseCommand));
                    break;
                case 0x6C:
                    // 6C xx means the Le was wrong; the original buffer is re-parsed so that only
                    // Le changes to xx before the resend.
                    var command = CommandApdu.Parse(sendBuffer);
                    command.Le = new byte[] { response.SW2 };
                    response = Iso7816.ResponseApdu.Parse(SendBufferCommand(command));
                    break;
            }
            return response;
        }

        private byte[] SendBufferCommand(byte[] sendBuffer)
        {
            // 258 bytes hold the largest short-APDU reply: 256 data bytes plus SW1 and SW2.
            var receiveBuffer = new byte[258];
            _reader.Transmit(sendBuffer, ref receiveBuffer);
            WriteAPDUPair(sendBuffer, receiveBuffer);
            return receiveBuffer;
        }



        /// <summary>
        /// tests the smartcard to ensure that it is a valid payment card
        /// before reading any data off the card
        /// </summary>
        /// <param name="localStorage"></param>
        /// <param name="JCOPInstructions"></param>
        /// <param name="error"></param>
        /// <param name="tasks"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<byte[]> ValidateCard(LocalStorage localStorage, JCOPMetadata JCOPInstructions, out SmartcardClientError error, SmartcardClient.TaskEvents tasks)
        {
            // The metadata must contain a script with exactly this name, or ExecuteJCOPScript
            // returns null without an error.
            string scriptName = "ValidateCard";
            error = null;
            if (tasks != null)
            {
                tasks(new TaskProgress("Beginning Validation script: " + scriptName));
            }
            List<byte[]> datagroups = new List<byte[]>(); ;

            // With no instructions, null is returned and error stays null.
            if (JCOPInstructions != null)
            {

                datagroups = ExecuteJCOPScript(scriptName, JCOPInstructions, localStorage, out error, tasks);


                // Success needs no error and at least one yielded entry; the first entry is what
                // the progress message shows as the dg1 hash.
                if (error == null && datagroups?.Count > 0)
                {

                    if (tasks != null)
                    {
                        tasks(new TaskProgress("Card validated, dg1 hash: " + datagroups[0].ToHex()));
                    }
                    return datagroups;
                }
                else if (error == null)
                {
                    // A run that yields nothing and reports no error becomes READ_CARD_ERROR; an
                    // error from the script is passed on unchanged.
                    error = createError("Error reading card", SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, null);
                }
            }

            return null;
        }

        /// <summary>
        /// reads information from the smartcard using the configuration information for each scheme
        /// </summary>
        /// <param name="localStorage"></param>
        /// <param name="appletID"></param>
        /// <param name="error"></param>
        /// <param name="tasks"></param>
        /// <returns></returns>
        public CardData ReadCard(LocalStorage localStorage, string appletID, out SmartcardClientError error, SmartcardClient.TaskEvents tasks)
        {
            string scriptName = "ReadCard";
            string schemeID = string.Empty;

            error = null;

            if (tasks != null)
            {
                tasks(new TaskProgress("Beginning Read script: " + scriptName));
            }

            // Read the DataGroups
            var datagroups = new List<byte[]>();
            // Unknown applet IDs give null metadata; then no script runs, datagroups stays empty
            // and no resolver below can match.
            var JCOPCommands = JCOPSchemeLookups.getAppletMetadata(appletID);
            if (JCOPCommands != null)
            {
                datagroups = ExecuteJCOPScript(scriptName, JCOPCommands, localStorage, out error, tasks);

                // Null here comes either from a failed required operation (error set) or from a
                // missing ReadCard script (error null).
                if (datagroups == null)
                {
                    return null;
                }
            }

            // Activate schemeID lookup
            var schemeResolvers = JCOPSchemeLookups.getSchemeResolvers();
            // Caches each data group's ASCII text by index, so several resolvers naming the same
            // group decode it only once.
            var decodedDataGroups = new Dictionary<int, string>();
            bool schemeDetected = false;



            // Iterate through all possible scheme matches
            foreach (var resolver in schemeResolvers)
            {
                // Resolver strings that fail to parse, or that name a data group past those read,
                // are skipped and the next resolver is tried.
                var parsed = ParseResolverString(resolver, out var dataGroupIndex, out var dataGroupToken, out var regexPattern, tasks);
                if (parsed && dataGroupIndex < datagroups.Count)
                {
                    string dataGroup = string.Empty;
                    if (decodedDataGroups.ContainsKey(dataGroupIndex))
                    {
                        dataGroup = decodedDataGroups[dataGroupIndex];
                    }
                    else
                    {
                        // ASCII decoding turns bytes above 0x7F into '?', so only the ASCII parts
                        // of a group can match a token.
                        dataGroup = Encoding.ASCII.GetString(datagroups[dataGroupIndex]);
                        decodedDataGroups.Add(dataGroupIndex, dataGroup);
                    }
                    // Returns empty when the token is absent and null when the terminator is
                    // missing; a null value matches no resolver.
                    var tokenSchemeID = extractTokenValue(dataGroup, dataGroupToken);

                    // Test the data retrieved
                    if (tokenSchemeID != null && new Regex(regexPattern).Match(tokenSchemeID).Success)
                    {
                        // The first matching resolver wins, so the order from getSchemeResolvers
                        // settles cases where two schemes would match. For example, a pattern ^12
                        // matches the token value 1234.
                        schemeID = JCOPSchemeLookups.getSchemeID(resolver);
                        schemeDetected = true;
                        break;
                    }
                }
            }
            if (!schemeDetected)
            {
                if (tasks != null)
                {
                    tasks(new TaskProgress("No matching scheme detected SwipePLUS"));
                }
                error = createError("No matching scheme detected SwipePLUS", SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_SCHEME, null);
                return null;
            }

            // lookup the card and integration configuration information
            DBSchemeInfo scheme = localStorage.GetSchemeInfo(schemeID);

            if (tasks != null)
            {
                tasks(new TaskProgress("Starting Read of card: " + scheme.Identifier));
            }

            // subError is overwritten by each integration run and never reaches the caller's
            // error. A failing integration therefore only loses its wallet entry.
            SmartcardClientError subError = null;
            // Keyed by the integration object; integrations with no metadata, or with no ReadCard
            // script, get no entry.
            Dictionary<DBIntegrationInfo, List<byte[]>> walletData = new Dictionary<DBIntegrationInfo, List<byte[]>>();
            if (scheme.Integrations != null)
            {
                foreach (var integrationId in scheme.Integrations)
                {
                    var integration = localStorage.GetIntegration(integrationId);
                    if (integration?.JCOPMetadata != null)
                    {
                        if (tasks != null)
                        {
                            tasks(new TaskProgress("Reading integration: " + integrationId));
                        }
                        // Uses the same script name as the scheme read, but takes the script from
                        // the integration's own metadata.
                        var wallet = ExecuteJCOPScript(scriptName, integration.JCOPMetadata, localStorage, out subError, tasks);
                        if (wallet != null)
                        {
                            walletData[integration] = wallet;
                            SmartcardClient.DebugFeedbackMessage(tasks, string.Format("Wallet has {0} datagroups", wallet.Count));
                        }
                        else if (subError != null)
                        {
                            SmartcardClient.DebugFeedbackMessage(tasks, "Error reading integration: " + integrationId + " Error: " + subError.ErrorType);
                        }
                        else if (tasks != null)
                        {
                            tasks(new TaskProgress("No error found reading integration: " + integrationId));
                        }
                    }
                }
            }

            // The scheme, its data groups, the per-integration wallets and the resolved scheme ID
            // together produce the returned CardData.
            return DataTransform.TransformCardData(scheme, datagroups, walletData, schemeID);
        }

        /// <summary>
        /// executes the JCOP script commands to interact with the smartcard.  The command responses
        /// are returned based on the result of the configuration. 
        /// </summary>
        /// <param name="scriptname"></param>
        /// <param name="JCOPInstructions"></param>
        /// <param name="localStorage"></param>        
        /// <param name="error"></param>
        /// <param name="tasks"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<byte[]> ExecuteJCOPScript(string scriptname, JCOPMetadata JCOPInstructions, LocalStorage localStorage, out SmartcardClientError error, SmartcardClient.TaskEvents tasks)
        {
            // No script of this name gives null with no error, so an integration without it is
            // skipped.
            var script = JCOPInstructions.Scripts.FirstOrDefault(s => s.Name == scriptname);

            if (script != null)
            {
                return ExecuteJCOPScript(script, JCOPInstructions, localStorage, out error, tasks);
            }
            else
            {
                error = null;
            }
            return null;
        }

        /// <summary>
        /// executes the JCOP script commands to interact with the smartcard.  The command responses
        /// are returned based on the result of the configuration. 
        /// </summary>
        /// <param name="script"></param>
        /// <param name="JCOPInstructions"></param>
        /// <param name="localStorage"></param>
        /// <param name="error"></param>
        /// <param name="tasks"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<byte[]> ExecuteJCOPScript(Script script, JCOPMetadata JCOPInstructions, LocalStorage localStorage, out SmartcardClientError error, SmartcardClient.TaskEvents tasks)
        {

            // Gets one entry per data-yielding operation, or one per command for
            // GetCertificateStore, in script order. Callers index into this list, as ReadCard's
            // resolvers do with dataGroupIndex.
            var dgResults = new System.Collections.Generic.List<byte[]>();

            if (JCOPInstructions == null)
            {
                error = createError("Failed to load JCOP instructions for applet", SmartcardClientError.SmartcardClientErrorType.READ_CARD_NOT_SUPPORTED);
                return null;
            }
            if (script == null)
            {
                error = createError("Failed to find script in JCOP instructions ", SmartcardClientError.SmartcardClientErrorType.READ_CARD_NOT_SUPPORTED);
                return null;
            }
            // Only the first key entry is checked, and DeriveKey later uses only that entry.
            if (JCOPInstructions == null || JCOPInstructions.Keys[0]?.Data?.KeyData == null)
            {
                error = createError("Failed to load configuration or configuration missing keys", SmartcardClientError.SmartcardClientErrorType.READ_CARD_SCHEME_CONFIGURATION_ERROR);
                return null;
            }

            if (tasks != null)
            {
                tasks(new TaskProgress("Starting operations"));
            }

            // create the security channel based on the instructions before reading
            // the data blocks
            IScp02SecureChannelSession secureChannel = null;
            // authData and challenge carry the INITIALIZE UPDATE exchange from Authenticate to
            // DeriveKey, so a script must run Authenticate first.
            Byte[] authData = new byte[0];
            byte[] challenge = new byte[8];
            // Operations run in list order. A failed optional operation is skipped with continue;
            // a failed required one ends the script with null and drops everything gathered so
            // far.
            foreach (Operation op in script.Data.Operations)
            {
                CommandApdu cmd = null;
                ResponseApdu result = null;

                if (tasks != null)
                {
                    tasks(new TaskProgress("Executing operation: " + op.Name + "..."));
                }

                switch (op.Name)
                {
                    case "SelectApplet":
                        cmd = GPCommands.Abstractions.CommandBase<GPCommands.SelectCommand, GPCommands.ISelectCommandScopePicker>.Build.SelectFirstOrOnlyOccurrence().Of(op.Metadata.AID.ToBytes()).AsApdu();

                        var cmdResult = SendCommand(cmd);
                        result = UnwrapResponse(cmdResult);

                        if (result.Status != Iso7816.Reference.ResponseApduStatus.Success)
                        {
                            if (op.Optional == true)
                            {
                                error = null;
                                continue;
                            }
                            else
                            {
                                error = createError("Error processing script " + op.Name + " response " + result.Status, SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR);
                                return null;
                            }
                        }
                        else
                        {
                            if (op.Yields_data == true)
                            {
                                // The yielded entry is the raw reply with its status bytes;
                                // GetKeyInformationTemplate yields data only.
                                dgResults.Add(cmdResult);
                            }
                        }
                        break;
                    case "Authenticate":
                        // Sends INITIALIZE UPDATE for the configured key set version. The library
                        // writes the host challenge into challenge for the channel setup, and
                        // Convert.ToByte throws for versions outside 0 to 255.
                        cmd = GPCommands.Abstractions.CommandBase<GPSCP02.Commands.InitializeUpdateCommand, GPSCP02.Commands.IInitializeUpdateKeyVersionPicker>.Build.WithKeyVersion(System.Convert.ToByte(op.Metadata.KeySetVersion)).WithHostChallenge(out challenge).AsApdu();
                        // The full reply, status bytes included, is kept in authData for
                        // DeriveKey.
                        authData = SendCommand(cmd);
                        result = UnwrapResponse(authData);

                        if (result.Status != Iso7816.Reference.ResponseApduStatus.Success)
                        {
                            if (op.Optional == true)
                            {
                                error = null;
                                continue;
                            }
                            else
                            {
                                error = createError("Error processing script " + op.Name + " response " + result.Status, SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR);
                                return null;
                            }
                        }
                        break;
                    case "DeriveKey":
                        // The first key entry is Base64 text. Decoding it and RSA-decrypting it
                        // with the locally stored private key gives the key block sliced below.
                        var keyData = System.Convert.FromBase64String(JCOPInstructions.Keys[0].Data.KeyData);
                        var rsaPrivateKey = localStorage.GetConfigValueString(LocalStorage.ConfigKey.RSAKEY);

                        var rsaDecryptedKeys = CryptoHelper.RSADecryptData(keyData, rsaPrivateKey);

                        // Three 16-byte keys sit in the block: MAC from bytes 3 to 18, encryption
                        // from 22 to 37, data encryption from 41 to 56. A block shorter than 57
                        // bytes gives shorter keys, because Take stops at the end.
                        var macKey = rsaDecryptedKeys.Skip(3).Take(16).ToArray();
                        var encKey = rsaDecryptedKeys.Skip(22).Take(16).ToArray();
                        var dataKey = rsaDecryptedKeys.Skip(41).Take(16).ToArray();

                        var rng = System.Security.Cryptography.RandomNumberGenerator.Create();
                        if (op.Metadata.DataKeyDefinition == "random")
                        {
                            // generate a random data key since we cannot usen one here or all the users will be able
                            // to read all of the hashed data
                            rng.GetBytes(dataKey);
                        }

                        // The configured level is narrowed to a byte and used for both the channel
                        // and EXTERNAL AUTHENTICATE.
                        var securityLevel = (SecurityLevel)(byte)op.Metadata.SecurityLevel;

                        // The channel is set up from the three keys, the host challenge and the
                        // INITIALIZE UPDATE reply; it provides the host cryptogram used next.
                        secureChannel = SecureChannel.Setup.Scp02().Option15().ChangeSecurityLevelTo(securityLevel).UsingEncryptionKey(encKey)
                            .AndMacKey(macKey).AndDataEncryptionKey(dataKey).WithHostChallenge(challenge).AndInitializeUpdateResponse(authData).Establish();

                        cmd = GPCommands.Abstractions.CommandBase<GPSCP02.Commands.ExternalAuthenticateCommand, GPSCP02.Commands.ISecurityLevelPicker>.Build
                           .WithSecurityLevel(securityLevel).UsingHostCryptogram(secureChannel.HostCryptogram).AsApdu();
                        // EXTERNAL AUTHENTICATE goes through the channel's SecureApdu before
                        // sending, the same as every later secured command.
                        secureChannel.SecureApdu(cmd);

                        cmdResult = SendCommand(cmd);

                        result = UnwrapResponse(cmdResult);

                        if (result.Status != Iso7816.Reference.ResponseApduStatus.Success)
                        {
                            if (op.Optional == true)
                            {
                                error = null;
                                continue;
                            }
                            else
                            {
                                error = createError("Error processing script " + op.Name + " response " + result.Status, SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR);
                                return null;
                            }
                        }
                        break;
                    case "ReadDataBlock":
                        SmartcardClient.DebugFeedbackMessage(tasks, "Reading DG: " + op.Data_block_index);
                        var dgData = new byte[0];
                        // A block may span several commands; the first reply that is empty, EOF or
                        // bytes-remaining ends the loop, and of those only the EOF reply's data is
                        // appended.
                        foreach (CommandApdu dgcmd in op.Metadata.APDUCommands)
                        {
                            // Each stored command is re-parsed from its buffer, so SecureApdu and
                            // SendCommand work on a new CommandApdu rather than the one held in
                            // the metadata.
                            CommandApdu dgcmdBuilt = CommandApdu.Parse(dgcmd.Buffer);

                            // secureChannel stays null unless DeriveKey ran earlier, and this call
                            // throws without it.
                            secureChannel.SecureApdu(dgcmdBuilt);

                            var cmdDGResult = SendCommand(dgcmdBuilt);
                            result = UnwrapResponse(cmdDGResult);

                            if (!result.ResponseData.Any())
                            {
                                break;
                            }

                            if (result.Status.Equals(Iso7816.Reference.ResponseApduStatus.WarningBytesRemaining))
                            {
                                break;
                            }

                            if (op.Yields_data == true)
                            {
                                // AppendDataGroups leaves out the reply's two status bytes, so
                                // dgData holds only the joined data.
                                dgData = AppendDataGroups(dgData, cmdDGResult);
                            }
                            if (result.Status.Equals(Iso7816.Reference.ResponseApduStatus.WarningEofReached))
                            {
                                break;
                            }

                        }
                        // The entry is added even when empty, so later entries keep their
                        // positions.
                        if (op.Yields_data == true)
                        {
                            dgResults.Add(dgData);
                        }

                        break;

                    case "SelectIssuerSecurityDomain":
                        cmd = GPCommands.Abstractions.CommandBase<GPCommands.SelectCommand, GPCommands.ISelectCommandScopePicker>.Build.SelectIssuerSecurityDomain().AsApdu();
                        // The reply is not checked here; a failed select shows up only in later
                        // operations.
                        SendCommand(cmd);
                        break;
                    case "GetKeyInformationTemplate":
                        // These are the same GET DATA bytes that readCPLC sends; the data part of
                        // the reply is yielded whatever the status.
                        var cmdKBytes = new Byte[] { 0x80, 0xCA, 0x9F, 0x7F, 0x00 };
                        cmd = CommandApdu.Parse(cmdKBytes);
                        var keyResult = SendCommand(cmd);
                        result = UnwrapResponse(keyResult);
                        if (op.Yields_data == true)
                        {
                            dgResults.Add(result.ResponseData.ToArray());
                        }

                        break;
                    case "GetCertificateStore":
                        // Each command is secured (DeriveKey must have run) and sent. Every raw
                        // reply becomes its own entry with no status check, so one operation can
                        // add several entries.
                        foreach (CommandApdu dgcmd in op.Metadata.APDUCommands)
                        {
                            CommandApdu dgcmdBuilt = CommandApdu.Parse(dgcmd.Buffer);
                            secureChannel.SecureApdu(dgcmdBuilt);
                            var certResult = SendCommand(dgcmdBuilt);
                            if (op.Yields_data == true)
                            {
                                dgResults.Add(certResult);
                            }
                        }
                        break;
                    default:
                        // Unknown operation names are ignored.
                        break;
                }
            }

            if (tasks != null)
            {
                tasks(new TaskProgress("Operations complete"));
            }

            error = null;
            return dgResults;
        }

        /// <summary>
        /// Expects the form index/token|, then one skipped character, then the regex. The text
        /// before '/' is the data-group index, the text between '/' and '|' is the token, and the
        /// regex starts two characters after '|'. For example, "2/ABC|=^4" gives 2, "ABC" and "^4".
        /// </summary>
        private bool ParseResolverString(string resolver, out int dataGroupIndex, out string token, out string tokenRegex, SmartcardClient.TaskEvents tasks)
        {
            try
            {
                if (!string.IsNullOrEmpty(resolver))
                {
                    int slash = resolver.IndexOf('/');
                    int pipe = resolver.IndexOf('|');
                    // A '|' before the '/', a non-numeric index or nothing after the '|' makes
                    // Substring or int.Parse throw. The catch logs it and the method returns
                    // false; a missing '/' also gives false, without throwing.
                    if (slash >= 0 && pipe > 0)
                    {
                        dataGroupIndex = int.Parse(resolver.Substring(0, slash));
                        token = resolver.Substring(slash + 1, pipe - slash - 1);
                        tokenRegex = resolver.Substring(pipe + 2);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                SmartcardClient.DebugFeedbackMessage(tasks, "Error parsing scheme resolver parameters " + e.Message);
            }

            // Every failure path gives -1 and empty strings.
            dataGroupIndex = -1;
            token = string.Empty;
            tokenRegex = string.Empty;
            return false;
        }

        private static string extractTokenValue(string dataGroup, string token)
        {
            try
            {
                // For token T, the value is the text between "&loc=T&loc_val" and the next
                // "&f_schemes". For example, "&loc=T&loc_val42&f_schemes" gives "42".
                string loc = "&loc=" + token + "&loc_val";
                string terminator = "&f_schemes";
                if (dataGroup.IndexOf(loc) == -1)
                {
                    return string.Empty;
                }
                // The terminator is searched for only after the marker, so an earlier "&f_schemes"
                // is ignored.
                return dataGroup.Substring(dataGroup.IndexOf(loc) + loc.Length, dataGroup.IndexOf(terminator, dataGroup.IndexOf(loc) + loc.Length) - (dataGroup.IndexOf(loc) + loc.Length));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private SmartcardClientError createError(string error, SmartcardClientError.SmartcardClientErrorType errorType, SmartcardClientException exception = null)
        {
            return new SmartcardClientError() { ErrorType = errorType, Exception = exception };
        }

        /// <summary>
        /// Treats the last two bytes as SW1 and SW2 and the rest as data: 01 02 90 00 gives data 01
        /// 02 with status 90 00. A reply shorter than two bytes throws.
        /// </summary>
        private static Iso7816.ResponseApdu UnwrapResponse(byte[] response)
        {
            var data = response.Take(response.Length - 2); ;
            var sw1 = response[response.Length - 2];
            var sw2 = response[response.Length - 1];

            return Iso7816.ResponseApdu.Build(data, sw1, sw2);
        }

        private byte[] AppendDataGroups(byte[] baseGroup, byte[] appendGroup)
        {
            // The appended reply loses its last two status bytes, while baseGroup is kept whole. A
            // 10-byte base and a 34-byte reply give 42 bytes.
            var combinedGroup = new byte[baseGroup.Length + appendGroup.Length - 2];
            Buffer.BlockCopy(baseGroup, 0, combinedGroup, 0, baseGroup.Length);
            Buffer.BlockCopy(appendGroup, 0, combinedGroup, baseGroup.Length, appendGroup.Length - 2);

            return combinedGroup;
        }
        private void WriteAPDUPair(byte[] APDUcommand, byte[] APDUResponse)
        {
        }

        /// <summary>
        /// Reads the CPLC from the issuer security domain (GET DATA 9F7F), then selects each
        /// registered applet in turn and hashes it: SHA-256 over the applet's AID followed by the
        /// data of its SELECT answer. The first entry is the CPLC, then one checksum per applet
        /// the card holds, in registry order. With fallback, a card that refuses the CPLC still
        /// gives its applet checksums after an empty CPLC; without it, the refusal throws.
        /// </summary>
        internal List<byte[]> calculateJCOPCheckSums(int nvBytesStandard, bool fallback)
        {
            // The CPLC entry always comes first, even when fallback makes it empty.
            var checkSums = new List<byte[]>();
            checkSums.Add(readCPLC(fallback));

            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                foreach (var applet in readApplets())
                {
                    // The AID text is turned into bytes and put before the SELECT answer data. One
                    // SHA-256 instance serves every applet, since ComputeHash starts fresh on each
                    // call.
                    checkSums.Add(sha.ComputeHash(applet.Key.ToBytes().Concat(applet.Value).ToArray()));
                }
            }
            return checkSums;
        }

        /// <summary>
        /// Raw read of the card when the server gave no data: runs the "ReadCard" script of the
        /// supported applet the card holds (its scheme's JCOP metadata) and gives the card data it
        /// yields as UTF-8 JSON (a CardData). A card that can't be read this way throws.
        /// nvBytesStandard, the applet's standard non-volatile size, is the stream's first capacity.
        /// </summary>
        internal System.IO.MemoryStream readJCOPCardAsJson(int nvBytesStandard)
        {
            // systemError and ReadCard's error are discarded. No supported applet and a null read
            // both end in the same exception.
            var appletID = findSupportedApplet(out _);
            var cardData = appletID == null ? null : ReadCard(SmartcardClient.Storage, appletID, out var error, _tasks);
            if (cardData == null)
            {
                throw new SmartcardClientException("Card could not be read");
            }
            // The capacity is only a starting size; the stream grows when the JSON is longer.
            var stream = new System.IO.MemoryStream(nvBytesStandard);
            var json = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(cardData));
            stream.Write(json, 0, json.Length);
            // Rewound so the caller reads from the start.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Selects the issuer security domain and reads the CPLC data (without SW1 SW2). A refusal
        /// throws, or gives an empty array when allowEmpty is set.
        /// </summary>
        private byte[] readCPLC(bool allowEmpty)
        {
            // The SELECT reply is not checked; only the GET DATA status decides the outcome.
            SendCommand(GPCommands.Abstractions.CommandBase<GPCommands.SelectCommand, GPCommands.ISelectCommandScopePicker>.Build.SelectIssuerSecurityDomain().AsApdu());
            // GET DATA for tag 9F7F with Le 00, asking for all available bytes.
            var response = UnwrapResponse(SendCommand(new byte[] { 0x80, 0xCA, 0x9F, 0x7F, 0x00 }));
            if (response.Status == Iso7816.Reference.ResponseApduStatus.Success)
            {
                return response.ResponseData.ToArray();
            }
            if (allowEmpty)
            {
                return new byte[0];
            }
            throw new SmartcardClientException("CPLC could not be read, status " + response.SW1.ToHex() + response.SW2.ToHex());
        }

        /// <summary>
        /// Selects every registered applet; gives the AID (hex) and SELECT answer data of each
        /// one the card accepts, in registry order.
        /// </summary>
        private List<KeyValuePair<string, byte[]>> readApplets()
        {
            var applets = new List<KeyValuePair<string, byte[]>>();
            foreach (string appletid in JCOPSchemeLookups.getSupportedAppletIDs().ToList())
            {
                CommandApdu cmd = GPCommands.Abstractions.CommandBase<GPCommands.SelectCommand, GPCommands.ISelectCommandScopePicker>.Build.SelectFirstOrOnlyOccurrence().Of(appletid.ToBytes()).AsApdu();
                var response = UnwrapResponse(SendCommand(cmd));
                if (response.Status == Iso7816.Reference.ResponseApduStatus.Success)
                {
                    applets.Add(new KeyValuePair<string, byte[]>(appletid, response.ResponseData.ToArray()));
                }
            }
            return applets;
        }

        internal bool SelectApplet(string appletID, out bool systemError)
        {
            CommandApdu cmd = GPCommands.Abstractions.CommandBase<GPCommands.SelectCommand, GPCommands.ISelectCommandScopePicker>.Build.SelectFirstOrOnlyOccurrence().Of(appletID.ToBytes()).AsApdu();
            var cmdResult = SendCommand(cmd);
            ResponseApdu response = UnwrapResponse(cmdResult);
            // systemError is true only when both status bytes are zero; any other failure returns
            // false with systemError false.
            systemError = response.SW1 == 0 && response.SW2 == 0;
            return response.Status.Equals(Iso7816.Reference.ResponseApduStatus.Success);
        }

        /// <summary>
        /// Tries the supported AIDs in list order and returns the first one the card selects, or
        /// null. Each attempt overwrites systemError, so it reflects only the last SELECT tried and
        /// stays false for an empty list.
        /// </summary>
        internal string findSupportedApplet(out bool systemError)
        {
            string appletID = null;
            systemError = false;
            var appletIDs = JCOPSchemeLookups.getSupportedAppletIDs();
            foreach (string appletid in appletIDs)
            {
                if (SelectApplet(appletid, out systemError))
                {
                    appletID = appletid;
                    break;
                }
            }
            return appletID;
        }
    }
}
