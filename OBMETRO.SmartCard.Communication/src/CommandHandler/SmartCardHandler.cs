using PCSC;
using PCSC.Iso7816;
using OBMETRO.SmartCard.Communication.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OBMETRO.SmartCard.Communication.CommandHandler
{
    /// <summary>
    /// Keeps no card state beyond the reader and communicator it is given, so each public call is a
    /// separate exchange with the card as it currently stands.
    /// </summary>
    class SmartCardHandler
    {
        /// <summary>
        /// Receives every progress and error report and is assigned only through the write-only
        /// SmartCardCommunicator property. Nearly every method dereferences it, and GetATR also
        /// uses it to query reader status, so it must be assigned before any card call.
        /// </summary>
        SmartCardCommunicator _smartCardCommunicator;

        /// <summary>
        /// Does no setup; Reader and SmartCardCommunicator are assigned afterwards through their
        /// properties.
        /// </summary>
        public SmartCardHandler()
        {

        }

        public SmartCardCommunicator SmartCardCommunicator { set { _smartCardCommunicator = value; } }
        /// <summary>
        /// Most public methods read Reader.ReaderName before anything else, so they throw if Reader
        /// is null. Only GetATR checks for that, while the private sender checks IsConnected on
        /// every exchange.
        /// </summary>
        public SCardReader Reader { get; set; }

        public SCardProtocol GetReaderProtocol()
        {
            // Throws NullReferenceException if Reader has not been set.
            return Reader.ActiveProtocol;
        }

        public byte[] GetATR()
        {
            // Unlike the other methods, this one tolerates an unset or disconnected Reader. The
            // error carries an empty reader name because Reader may be null.
            if (Reader == null || !Reader.IsConnected)
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs("", "There was a problem reading the smartcard - please try again."));
                return null;
            }

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Get ATR"));

            // The ATR comes from the communicator's reader status query by reader name, not from
            // an APDU, so no card command is sent.
            var status = _smartCardCommunicator.GetReaderStatus(Reader.ReaderName);

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Got reader status"));

            return status.Atr;
        }

        public string GetMiFareID()
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Get MiFareID"));
            // Under T=0 no command is sent and a fixed string of eight zero digits is returned,
            // with no error reported.
            if (Reader.ActiveProtocol == SCardProtocol.T0)
                return "0x00000000";

            var response = SendAPDU(SmartCardCommandFactory.GetMiFareID(), true);

            if (response != null && response.IsValid && response.StatusWord == 0x9000)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Got MiFareID"));
                // Formats the data bytes as uppercase hex with no separators; for example, data
                // {0x04, 0xA1, 0x3F} gives "0x04A13F".
                return "0x" + BitConverter.ToString(response.GetData()).Replace("-", "");
            }

            _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to get MiFareID"));
            return null;
        }

        public string GetAppletName()
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Get Applet Name"));

            var response = SendAPDU(SmartCardCommandFactory.GetAppletName(), true);

            if (response != null && response.IsValid && response.StatusWord == 0x9000 && response.HasData)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Got applet name"));
                // Decodes the data part as ASCII, so any byte above 0x7F becomes '?'.
                return Encoding.ASCII.GetString(response.GetData(), 0, response.DataSize);
            }
            _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to get applet name"));
            return null;

        }

        public bool SelectCardManager()
        {
            // Tries the command built with javaCard3 false first and falls back to true. The error
            // is reported only when both attempts fail, so a first failure on its own stays
            // silent.
            var processed = SelectCardManager(false);
            if (!processed)
                processed = SelectCardManager(true);

            if (!processed)            
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to select card manager"));
            
            return processed;
        }

        /// <summary>
        /// Reports no error on failure; the parameterless overload reports once, after both
        /// variants have been tried.
        /// </summary>
        public bool SelectCardManager(bool javaCard3)
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Select Card Manager"));

            var response = SendAPDU(SmartCardCommandFactory.SelectCardManager(javaCard3), true);

            if (response != null && response.IsValid && response.StatusWord == 0x9000)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Selected card manager"));
                return true;
            }
            return false;
        }

        public bool SelectApplet(AppletMetadata appletMetadata)
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Select Applet " + appletMetadata.Name));

            // Any status other than 9000 returns false without an error report, so the caller
            // decides what a failed selection means.
            var response = SendAPDU(SmartCardCommandFactory.SelectApplet(appletMetadata), true);

            if (response != null && response.IsValid && response.StatusWord == 0x9000)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Selected applet " + appletMetadata.Name));
                return true;
            }
            return false;
        }

        public bool ExecuteGarbageCollector()
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Execute Garbage Collector"));

            // Success is judged only by a 9000 status; no reply data is expected.
            var response = SendAPDU(SmartCardCommandFactory.ExecuteGarbageCollector(), true);

            if (response != null && response.IsValid && response.StatusWord == 0x9000)
            {
               _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Executed Garbage Collector"));
                return true;
            }
            return false;
        }

        public String ReadSerialNumber()
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Read Serial Number"));

            String readString = null;
            var response = SendAPDU(SmartCardCommandFactory.GetCPLC(), true);

            if (response != null && response.IsValid && response.StatusWord == 0x9000 && response.HasData)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Got CPLC data"));

                var responseBytes = response.GetData();
                // Collects 16 bytes from fixed offsets in the CPLC data: 4 from offsets 3-6, 10
                // from offsets 13-22 and 2 from offsets 31-32.
                var byteArray = new byte[16];

                // Data shorter than 33 bytes leaves readString null, so the method returns null
                // without reporting an error, unlike the failed-command path below.
                if (responseBytes.Length >= 33)
                {
                    byteArray[0] = responseBytes[3];
                    byteArray[1] = responseBytes[4];
                    byteArray[2] = responseBytes[5];
                    byteArray[3] = responseBytes[6];
                    byteArray[4] = responseBytes[13];
                    byteArray[5] = responseBytes[14];
                    byteArray[6] = responseBytes[15];
                    byteArray[7] = responseBytes[16];
                    byteArray[8] = responseBytes[17];
                    byteArray[9] = responseBytes[18];
                    byteArray[10] = responseBytes[19];
                    byteArray[11] = responseBytes[20];
                    byteArray[12] = responseBytes[21];
                    byteArray[13] = responseBytes[22];
                    byteArray[14] = responseBytes[31];
                    byteArray[15] = responseBytes[32];

                    // Produces 16 dash-separated uppercase hex pairs, 47 characters in all, such
                    // as "4A-01-…".
                    readString = BitConverter.ToString(byteArray);
                }
            }
            else
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to get CPLC data"));
                return null;
            }          
            return readString;
        }

        public String ReadCPLC()
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Read CPLC"));

            String readString = null;
            var response = SendAPDU(SmartCardCommandFactory.GetCPLC(), true);

            if (response != null && response.IsValid && response.StatusWord == 0x9000 && response.HasData)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Got CPLC data"));
                // Keeps the dashes, unlike GetMiFareID, so data {0x9F, 0x7F} becomes "9F-7F".
                readString = BitConverter.ToString(response.GetData());
            }
            else
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to get CPLC data"));
                return null;
            }
            return readString;
        }

        /// <summary>
        /// Runs the same handshake as ReadAppletData, then asks for the status of each photo store
        /// followed by each XML store.
        /// </summary>
        public void ReadDatastoreStatuses(AppletMetadata appletMetadata, out List<DataStoreStatus> datastoreStatuses)
        {
            // Assigned before anything can fail, so the caller always gets a list; on any
            // handshake failure it comes back empty.
            datastoreStatuses = new List<DataStoreStatus>();

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Read Datastore Statuses"));

            // A fresh 8-byte host challenge is made on every call. It goes into Initialise Update,
            // the cryptogram check and the second authentication stage, so all three must use this
            // same array.
            RandomNumberGenerator rnd = RandomNumberGenerator.Create();
            byte[] challenge = new byte[8];
            rnd.GetBytes(challenge);

            var response = SendAPDU(SmartCardCommandFactory.InitialiseUpdate(challenge));
            if (response != null && response.IsValid && response.StatusWord == 0x9000)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Initialised Update"));

                var initialiseUpdateData = response.GetData();

                // A fixed 8-byte block starting with 0x80 brings macInput to 24 bytes, three whole
                // 8-byte blocks, which PaddingMode.None requires.
                byte[] paddingBlock = new byte[] { 0x80, 0, 0, 0, 0, 0, 0, 0 };

                byte[] macInput = new byte[24];

                // macInput is the host challenge, then the reply bytes at offsets 12-19 (copied as
                // 2 and then 6 contiguous bytes), then the fixed block. The reply must hold at
                // least 28 bytes because the cryptogram is read from offsets 20-27; a shorter
                // reply makes Array.Copy throw.
                Array.Copy(challenge, 0, macInput, 0, 8);
                Array.Copy(initialiseUpdateData, 12, macInput, 8, 2);
                Array.Copy(initialiseUpdateData, 14, macInput, 10, 6);
                Array.Copy(paddingBlock, 0, macInput, 16, 8);


                //Generate a SENC session key.
                var tdesCipher = TripleDES.Create();
                tdesCipher.Mode = CipherMode.CBC;
                tdesCipher.Padding = PaddingMode.None;

                // CBC with a zero IV chains all three blocks, so the last 8 output bytes,
                // macOutput[16..23], depend on the whole input. That final block is the value
                // compared below.
                var macOutput = tdesCipher.CreateEncryptor(GenerateSENCSessionKey(response.GetData(), appletMetadata.SessionTDESKey), new byte[8]).TransformFinalBlock(macInput, 0, macInput.Length);

                //Check that the MAC output matches what is sent in the data
                var cardCryptogram = new byte[8];
                var expectedCryptogram = new byte[8];

                Array.Copy(initialiseUpdateData, 20, cardCryptogram, 0, 8);
                Array.Copy(macOutput, 16, expectedCryptogram, 0, 8);

                // A mismatch ends the method with an error, and the second-stage command is never
                // sent.
                if (cardCryptogram.SequenceEqual(expectedCryptogram))
                {

                    ////Do an additional stage to perform the external authenticate command.
                    var authenticateResponse = SendAPDU(SmartCardCommandFactory.AuthenticationStage2(challenge, response.GetData(), appletMetadata.SessionTDESKey, appletMetadata.MACTDesKey));

                    // Only a 9000 reply to the second stage lets the data store queries run.
                    if (authenticateResponse != null && authenticateResponse.IsValid && authenticateResponse.StatusWord == 0x9000)
                    {
                        _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Authenticated"));

                        foreach (var datastore in appletMetadata.PhotoDataStores)
                        {
                            // A store whose reply fails, is not 9000 or carries 2 bytes or fewer
                            // is skipped without an error, so the list can hold fewer entries than
                            // there are stores.
                            var datastoreResponse = SendAPDU(SmartCardCommandFactory.GetDatastoreStatus(datastore.ID));
                            if (datastoreResponse != null && datastoreResponse.IsValid && datastoreResponse.StatusWord == 0x9000 && datastoreResponse.HasData && datastoreResponse.GetData().Length > 2)
                            {
                                var data = datastoreResponse.GetData();
                                // Each entry keeps the raw status bytes base64-encoded, tagged
                                // with the applet AID and the store ID.
                                datastoreStatuses.Add(new DataStoreStatus
                                {
                                    AID = appletMetadata.AID,
                                    ID = datastore.ID,
                                    DatastoreStatusRX = Convert.ToBase64String(data)
                                });
                            }
                        }

                        // Same rules as the photo loop; XML store entries follow all the photo
                        // store entries in the list.
                        foreach (var datastore in appletMetadata.XMLDataStores)
                        {
                            var datastoreResponse = SendAPDU(SmartCardCommandFactory.GetDatastoreStatus(datastore.ID));
                            if (datastoreResponse != null && datastoreResponse.IsValid && datastoreResponse.StatusWord == 0x9000 && datastoreResponse.HasData && datastoreResponse.GetData().Length > 2)
                            {
                                var data = datastoreResponse.GetData();
                                datastoreStatuses.Add(new DataStoreStatus
                                {
                                    AID = appletMetadata.AID,
                                    ID = datastore.ID,
                                    DatastoreStatusRX = Convert.ToBase64String(data)
                                });
                            }
                        }

                        _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Finished Read Datastore Statuses"));
                    }
                    else
                    {
                        _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to authenticate"));
                        return;
                    }
                }
                else
                {
                    _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to authenticate"));
                    return;
                }
            }
            else
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to initialise update"));
                return;
            }
        }

        /// <summary>
        /// Uses the same authentication sequence as ReadDatastoreStatuses. Text records are
        /// returned first, then photos, one entry per data store in metadata order. If the secure
        /// channel fails both lists stay empty.
        /// </summary>
        public void ReadAppletData(AppletMetadata appletMetadata, out List<string> xmls, out List<string> photos)
        {
            xmls = new List<string>();
            photos = new List<string>();

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Read Applet Data"));

            // The handshake below repeats the one in ReadDatastoreStatuses step for step, so a
            // change to one must be made to the other.
            RandomNumberGenerator rnd = RandomNumberGenerator.Create();
            byte[] challenge = new byte[8];
            rnd.GetBytes(challenge);

            var response = SendAPDU(SmartCardCommandFactory.InitialiseUpdate(challenge));
            if (response != null && response.IsValid && response.StatusWord == 0x9000)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Initialised Update"));

                var initialiseUpdateData = response.GetData();

                byte[] paddingBlock = new byte[] { 0x80, 0, 0, 0, 0, 0, 0, 0 };

                byte[] macInput = new byte[24];

                Array.Copy(challenge, 0, macInput, 0, 8);
                Array.Copy(initialiseUpdateData, 12, macInput, 8, 2);
                Array.Copy(initialiseUpdateData, 14, macInput, 10, 6);
                Array.Copy(paddingBlock, 0, macInput, 16, 8);


                //Generate a SENC session key.
                var tdesCipher = TripleDES.Create();
                tdesCipher.Mode = CipherMode.CBC;
                tdesCipher.Padding = PaddingMode.None;

                var macOutput = tdesCipher.CreateEncryptor(GenerateSENCSessionKey(response.GetData(), appletMetadata.SessionTDESKey), new byte[8]).TransformFinalBlock(macInput, 0, macInput.Length);                

                //Check that the MAC output matches what is sent in the data
                var cardCryptogram = new byte[8];
                var expectedCryptogram = new byte[8];

                Array.Copy(initialiseUpdateData, 20, cardCryptogram, 0, 8);
                Array.Copy(macOutput, 16, expectedCryptogram, 0, 8);

                if (cardCryptogram.SequenceEqual(expectedCryptogram))
                {

                    ////Do an additional stage to perform the external authenticate command.
                    var authenticateResponse = SendAPDU(SmartCardCommandFactory.AuthenticationStage2(challenge, response.GetData(), appletMetadata.SessionTDESKey, appletMetadata.MACTDesKey));

                    if (authenticateResponse != null && authenticateResponse.IsValid && authenticateResponse.StatusWord == 0x9000)
                    {
                        _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Authenticated"));

                        // Each store's size is queried first so that only its used blocks are
                        // read.
                        foreach (var ds in appletMetadata.XMLDataStores)
                        {
                            // ds.Length only sets the initial capacity; the bytes actually
                            // appended come from however many blocks the card reports.
                            List<byte> storeBytes = new List<byte>(ds.Length);
                            var datastoreSizeResponse = SendAPDU(SmartCardCommandFactory.GetDatastoreSize(ds.ID));
                            // The block count comes from a 9000 size reply with data; any other reply
                            // counts no blocks. Block indexes are cast to a byte, so they only run
                            // from 0 to 255.
                            var usedBlocks = datastoreSizeResponse != null && datastoreSizeResponse.IsValid && datastoreSizeResponse.StatusWord == 0x9000 && datastoreSizeResponse.HasData ? UsedBlocks(datastoreSizeResponse.GetData()) : 0;
                            for (int blockIndex = 0; blockIndex < usedBlocks; blockIndex++)
                            {
                                var block = (byte)blockIndex;

                                var readResponse = SendAPDU(SmartCardCommandFactory.ReadData(ds.ID, block));
                                // A block that fails or returns no data is skipped silently and
                                // the remaining blocks are still read, so the text can have a gap
                                // in the middle rather than being cut short.
                                if (readResponse != null && readResponse.IsValid && readResponse.StatusWord == 0x9000 && readResponse.HasData)
                                {
                                    _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Read data block"));
                                    storeBytes.AddRange(readResponse.GetData());
                                }
                            }
                            var xml = storeBytes.ToArray();
                            // The concatenated blocks decode as ASCII. A store with no blocks adds
                            // an empty string, so there is exactly one entry per store.
                            var xmlText = Encoding.ASCII.GetString(xml, 0, xml.Length);
                            xmls.Add(xmlText);
                        }

                        foreach (var ds in appletMetadata.PhotoDataStores)
                        {
                            List<byte> storeBytes = new List<byte>(ds.Length);

                            var datastoreSizeResponse = SendAPDU(SmartCardCommandFactory.GetDatastoreSize(ds.ID));
                            // Counted the same way as for text stores: any reply other than a 9000
                            // with data gives zero blocks and an empty photo.
                            var usedBlocks = datastoreSizeResponse != null && datastoreSizeResponse.IsValid && datastoreSizeResponse.StatusWord == 0x9000 && datastoreSizeResponse.HasData ? UsedBlocks(datastoreSizeResponse.GetData()) : 0;
                            for (int blockIndex = 0; blockIndex < usedBlocks; blockIndex++)
                            {
                                var block = (byte)blockIndex;

                                var readResponse = SendAPDU(SmartCardCommandFactory.ReadData(ds.ID, block));
                                if (readResponse != null && readResponse.IsValid && readResponse.StatusWord == 0x9000 && readResponse.HasData)
                                {
                                    _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Read image block"));
                                    storeBytes.AddRange(readResponse.GetData());
                                }
                            }
                            // Photos come back base64-encoded. Each store adds exactly one entry,
                            // even when nothing was read, so photos[i] lines up with
                            // PhotoDataStores[i].
                            var image = Convert.ToBase64String(storeBytes.ToArray());
                            photos.Add(image);
                        }
                    }
                    else
                    {
                        _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to authenticate"));
                        return;
                    }
                }
                else
                {
                    _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to authenticate"));
                    return;
                }
            }
            else
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to initialise update"));
                return;
            }

        }

        /// <summary>
        /// Reads the currently selected applet without any secure-channel handshake. appletData
        /// stays null if the applet name cannot be read; otherwise it holds one text entry per XML
        /// store.
        /// </summary>
        public void ReadThirdPartyAppletData(AppletMetadata appletMetadata, out ThirdPartyAppletData appletData)
        { 
            List<string> xmls = new List<string>();
            appletData = null;

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Read Third Party Applet Data"));

            List<byte> appletNameBuffer = new List<byte>();
            // The applet name is fetched before any store is read, and a failure here aborts the
            // whole read.
            var appletNameResponse = SendAPDU(SmartCardCommandFactory.GetAppletName());
            if (appletNameResponse != null && appletNameResponse.IsValid && appletNameResponse.StatusWord == 0x9000 && appletNameResponse.HasData)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Got Applet name"));
                appletNameBuffer.AddRange(appletNameResponse.GetData());
            }
            else
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to get applet name"));
                return;
            }
            var appletNameBytes = appletNameBuffer.ToArray();

            foreach (var ds in appletMetadata.XMLDataStores)
            {
                List<byte> storeBytes = new List<byte>(ds.Length);
                var datastoreSizeResponse = SendAPDU(SmartCardCommandFactory.GetDatastoreSize(ds.ID));
                var usedBlocks = datastoreSizeResponse != null && datastoreSizeResponse.IsValid && datastoreSizeResponse.StatusWord == 0x9000 && datastoreSizeResponse.HasData ? UsedBlocks(datastoreSizeResponse.GetData()) : 0;
                for (int blockIndex = 0; blockIndex < usedBlocks; blockIndex++)
                {
                    var block = (byte)blockIndex;

                    var readResponse = SendAPDU(SmartCardCommandFactory.ReadData(ds.ID, block));
                    // A data part of exactly 2 bytes counts as the end marker. Setting blockIndex to 100
                    // stops the loop when there are at most 101 blocks. That block is still
                    // appended below; a block whose read fails or ends in an error status is not.
                    if (readResponse != null && readResponse.IsValid && readResponse.HasData && readResponse.GetData().Length - 2 == 0)
                    {
                        _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Read data block"));
                        blockIndex = 100;
                    }
                    if (readResponse != null && readResponse.IsValid && readResponse.StatusWord == 0x9000 && readResponse.HasData)
                        storeBytes.AddRange(readResponse.GetData());
                }
                var xml = storeBytes.ToArray();
                var xmlText = Encoding.ASCII.GetString(xml, 0, xml.Length);
                xmls.Add(xmlText);
            }

            // Name bytes decode as ASCII, as in GetAppletName.
            var appName = Encoding.ASCII.GetString(appletNameBytes, 0, appletNameBytes.Length);
            appletData = new ThirdPartyAppletData { XMLs = xmls, AppletName = appName };
        }

        /// <summary>
        /// A false result means the card refused the command. It is reported as progress rather
        /// than an error, so reaching the end of the applets raises no error event.
        /// </summary>
        public bool SelectNextThirdPartyApplet()
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Select Next Third Party Applet"));

            var nextResponse = SendAPDU(SmartCardCommandFactory.SelectNextThirdPartyApplet());
            if (nextResponse != null && nextResponse.IsValid && nextResponse.StatusWord == 0x9000)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Selected next third party applet"));
                return true;
            }

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "There are no further third party applets to select"));
            return false;
        }

        /// <summary>
        /// Sends Initialise Update and the second authentication stage but, unlike the data reads,
        /// does not compare the card cryptogram. A failed Initialise Update returns false with no
        /// error report; only a failed second stage reports one.
        /// </summary>
        public bool Authenticate(AppletMetadata appletMetadata)
        {
            
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Started Authenticate"));

            //Initialise Update
            RandomNumberGenerator rnd = RandomNumberGenerator.Create();
            byte[] challenge = new byte[8];
            rnd.GetBytes(challenge);

            var response = SendAPDU(SmartCardCommandFactory.InitialiseUpdate(challenge));
            if (response != null && response.IsValid && response.StatusWord == 0x9000)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Initialised update"));


                var authenticateResponse = SendAPDU(SmartCardCommandFactory.AuthenticationStage2(challenge, response.GetData(), appletMetadata.SessionTDESKey, appletMetadata.MACTDesKey));

                if (authenticateResponse != null && authenticateResponse.IsValid && authenticateResponse.StatusWord == 0x9000)
                {
                    _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Authenticated"));
                    return true;
                }
                else
                {
                    _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to authenticate"));
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends each command in list order, one at a time. The returned list matches the input by
        /// position and holds null wherever SendAPDU failed.
        /// </summary>
        public List<SmartCardCommand> SendAPDUs(List<SmartCardCommand> apdus)
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Starting Send APDUs"));

            // ToList forces every send to happen here, before the final progress report, rather
            // than lazily when the caller enumerates the result.
            List<SmartCardCommand> commands = apdus.Select(x => SendAPDU(x)).ToList();

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Returning APDU responses"));

            return commands;
        }

        /// <summary>
        /// Passes through a base64-encoded raw command and fills in the reply as base64 and hex. An
        /// empty command comes back unchanged. A decode, send or encode failure returns null after
        /// reporting the error.
        /// </summary>
        public SmartCardCommand SendAPDU(SmartCardCommand apdu)
        {
            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Starting Send APDU"));

            if (String.IsNullOrEmpty(apdu.CommandEncoded))
                return apdu; //Empty command, don't throw an error!

            byte[] fullApduBytes;
            try
            {
                // Only the decode is guarded; a decoded command shorter than 5 bytes throws
                // IndexOutOfRangeException when the header is read below.
                fullApduBytes = Convert.FromBase64String(apdu.CommandEncoded);
            }
            catch (Exception ex)
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to base 64 decode command", ex));
                return null;
            }

            // The first 5 bytes give CLA, INS, P1, P2 and a length byte, and TXData is everything
            // between them and the last byte. For example, the 8-byte command 11 22 33 44 02 AA BB
            // 00 gives TXData AA BB, while a 5-byte command gives an empty TXData and is sent as
            // case 2.
            var commandData = new ApduCommandData()
            {
                Class = fullApduBytes[0],
                Instruction = fullApduBytes[1],
                Parameter1 = fullApduBytes[2],
                Parameter2 = fullApduBytes[3],
                LengthIn = fullApduBytes[4],
                TXData = fullApduBytes.Skip(5).Take(fullApduBytes.Length - 6).ToArray() //Take off the return command length (5), and the Command data
            };


            // Sends with addT0Commands false, so on T=0 a 61xx or 6Cxx reply reaches the caller as
            // it is instead of being followed up.
            var responseApdu = SendAPDU(commandData, false);
            if (responseApdu == null)
                return null;

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Sent APDU"));

            // The same bytes feed both the base64 field and the hex field, so the two always
            // describe one reply.
            byte[] responseApduBytes = responseApdu.FullApdu;

            try
            {
                apdu.ReturnCommandEncoded = Convert.ToBase64String(responseApduBytes);
            }
            catch (Exception ex)
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to base 64 encode command", ex));
                return null;
            }

            // Hex is uppercase with the dashes removed; for example, {0x90, 0x00} gives "9000".
            apdu.ReturnCommandHex = BitConverter.ToString(responseApduBytes).Replace("-", "");

            return apdu;
        }

        /// <summary>
        /// Returns null when the reader is disconnected or a transmit fails, so callers check the
        /// result for null before reading IsValid. When addT0Commands is false, 61xx and 6Cxx
        /// replies come back as they are.
        /// </summary>
        private ResponseApdu SendAPDU(ApduCommandData apduCommandData, bool addT0Commands = true)
        {
            if (!Reader.IsConnected)
            {
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Could not connect to card"));
                return null;
            }

            // The protocol control structure passed to Transmit must match the protocol the reader
            // negotiated.
            var pci = SCardPCI.GetPci(Reader.ActiveProtocol);

            IsoCase apduCase;
            CommandApdu apdu;

            // Command data decides the ISO case: any data gives case 4 (data sent, data expected)
            // and no data gives case 2 (data expected only).
            if (apduCommandData.TXData != null && apduCommandData.TXData.Length > 0)
            {
                apduCase = IsoCase.Case4Short;
                // Under T=1, case 4 carries Le from LengthExpected. Under T=0, Le is left out of
                // case 4, and any reply data is fetched by the 61xx Get Response step below.
                if (Reader.ActiveProtocol == SCardProtocol.T1)
                {
                    apdu = new CommandApdu(apduCase, Reader.ActiveProtocol)
                    {
                        CLA = apduCommandData.Class,
                        INS = apduCommandData.Instruction,
                        P1 = apduCommandData.Parameter1,
                        P2 = apduCommandData.Parameter2,
                        Le = apduCommandData.LengthExpected,
                        Data = apduCommandData.TXData
                    };
                }
                else
                {
                    apdu = new CommandApdu(apduCase, Reader.ActiveProtocol)
                    {
                        CLA = apduCommandData.Class,
                        INS = apduCommandData.Instruction,
                        P1 = apduCommandData.Parameter1,
                        P2 = apduCommandData.Parameter2,
                        Data = apduCommandData.TXData                       
                    };
                }
            }
            else
            {                
                apduCase = IsoCase.Case2Short;
                if (Reader.ActiveProtocol == SCardProtocol.T1)
                {
                    apdu = new CommandApdu(apduCase, Reader.ActiveProtocol)
                    {
                        CLA = apduCommandData.Class,
                        INS = apduCommandData.Instruction,
                        P1 = apduCommandData.Parameter1,
                        P2 = apduCommandData.Parameter2,
                        Le = apduCommandData.LengthExpected
                    };
                }
                else
                {
                    // For T=0 case 2, Le comes from LengthIn rather than LengthExpected, and a
                    // 6Cxx reply can correct it by reissuing the command.
                    apdu = new CommandApdu(apduCase, Reader.ActiveProtocol)
                    {
                        CLA = apduCommandData.Class,
                        INS = apduCommandData.Instruction,
                        P1 = apduCommandData.Parameter1,
                        P2 = apduCommandData.Parameter2,
                        Le = apduCommandData.LengthIn
                    };
                }
            }

            _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "APDU generated"));

            var sendBuffer = apdu.ToArray();
            var receiveBuffer = new byte[256];

            if(Reader.Transmit(pci, sendBuffer, ref receiveBuffer) == SCardError.Success)
            {
                _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Sent APDU data"));
                var response = new ResponseApdu(receiveBuffer, apduCase, Reader.ActiveProtocol);

                // On T=0, a 61xx reply to a case 4 command means SW2 bytes are waiting. They are
                // fetched with a Get Response command whose Le is SW2, and that second reply
                // replaces the first.
                if(addT0Commands && Reader.ActiveProtocol == SCardProtocol.T0 && apdu.Case == IsoCase.Case4Short && response.SW1 == 0x61)
                {
                    //get response
                    var secondReceiveBuffer = new byte[256];
                    var getResponseBytes = new byte[] { 0x00, 0xC0, 0x00, 0x00, response.SW2 };
                    if(Reader.Transmit(pci, getResponseBytes, ref secondReceiveBuffer) == SCardError.Success)
                    {
                        _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Sent T0 Get Response"));
                        // The second reply is parsed with the original case; if it is itself 61xx,
                        // it is returned without another Get Response.
                        return new ResponseApdu(secondReceiveBuffer, apduCase, Reader.ActiveProtocol);
                    }
                    else
                    {
                        _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to send Case4Short T0 command data"));
                        return null;
                    }                    
                }
                else if(addT0Commands && Reader.ActiveProtocol == SCardProtocol.T0 && apdu.Case == IsoCase.Case2Short && response.SW1 == 0x6c)
                {
                    //reissue command with correct le                    
                    var secondReceiveBuffer = new byte[256];
                    // reissueBytes refers to the same array as sendBuffer, so sendBuffer also ends
                    // up holding the corrected Le.
                    var reissueBytes = sendBuffer;
                    reissueBytes[reissueBytes.Length - 1] = response.SW2;
                    if(Reader.Transmit(pci, reissueBytes, ref secondReceiveBuffer) == SCardError.Success)
                    {
                        _smartCardCommunicator.ReportProgress(null, new ReportProgressEventArgs(Reader.ReaderName, "Sent T0 Reissue"));
                        return new ResponseApdu(secondReceiveBuffer, apduCase, Reader.ActiveProtocol);
                    }
                    else
                    {
                        _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to send Case2Short T0 command data"));
                        return null;
                    }                    
                }
                else
                {
                    return response;
                }
            }
            else {
                // Any Transmit result other than Success ends in null, the same result as a
                // disconnected reader.
                _smartCardCommunicator.ReportError(null, new ReportErrorEventArgs(Reader.ReaderName, "Unable to send command data to card"));
                return null;
            }            
        }

        /// <summary>
        /// Counts the nonzero bytes of a size reply; on a zero byte the index jumps 101 places (100
        /// plus the loop step). For {0x05, 0x03, 0x00, 0x07} the count is 2: after the zero at
        /// index 2 the index moves to 103 and the loop ends. A reply longer than 103 bytes would
        /// resume counting past the jump.
        /// </summary>
        private int UsedBlocks(byte[] response)
        {
            int count = 0;
            for (int index = 0; index < response.Length; index++)
            {
                if (response[index] != 0)
                {
                    count++;
                }
                else
                {
                    index += 100;
                }
            }
            return count;
        }

        /// <summary>
        /// Derives the 24-byte TDES session key. A 16-byte block, made of the bytes 0x01 0x82, the
        /// two reply bytes at offsets 12-13 and twelve zeros, is CBC-encrypted under sessionTDESKey
        /// with a zero IV.
        /// </summary>
        private byte[] GenerateSENCSessionKey(byte[] response, byte[] sessionTDESKey)
        {
            var derivationData = new byte[16];
            derivationData[0] = 0x01;
            derivationData[1] = 0x82;
            
            var sequenceCounter = new byte[2];
            Array.Copy(response, 12, sequenceCounter, 0, 2);
            
            Array.Copy(sequenceCounter, 0, derivationData, 2, 2);
            
            for (int i = 4; i < 16; i++)
            {
                derivationData[i] = 0;
            }
            byte[] encryptedDerivation = null;
            try
            {
                //Generate a SENC session key.
                var tdesCipher = TripleDES.Create();
                tdesCipher.Mode = CipherMode.CBC;
                tdesCipher.Padding = PaddingMode.None;

                // Any exception from key setup or encryption is swallowed and encryptedDerivation stays null.
                // The Array.Copy below then throws.
                encryptedDerivation = tdesCipher.CreateEncryptor(sessionTDESKey, new byte[8]).TransformFinalBlock(derivationData, 0, derivationData.Length);
            }
            catch (Exception)
            {
            }

            // The 16-byte result is stretched to 24 bytes by repeating its first 8 bytes. Key
            // bytes 0-15 are the result and bytes 16-23 equal bytes 0-7, the K1 K2 K1 layout that
            // TripleDES takes.
            var sENCSessionKey = new byte[24];
            Array.Copy(encryptedDerivation, 0, sENCSessionKey, 0, 16);
            Array.Copy(encryptedDerivation, 0, sENCSessionKey, 16, 8);

            return sENCSessionKey;
        }
    }
}
