using System;
using System.Collections.Generic;
using PCSC;
using PCSC.Monitoring;
using OBMETRO.SmartCard.Communication.API;
using OBMETRO.SmartCard.Communication.CommandHandler;
using OBMETRO.SmartCard.Communication.Interfaces;
using OBMETRO.SmartCard.Communication.Utils;

namespace OBMETRO.SmartCard.Communication
{
    /// <summary>
    /// Class responsible for communicating with card reader and cards.
    /// </summary>
    public class SmartCardCommunicator : ISmartCardCommunicator, IDisposable
    {
        #region PrivateMembers
        /// <summary>
        /// Shared with the handler through its SmartCardCommunicator property, which Start sets
        /// before any card event can arrive.
        /// </summary>
        private readonly SmartCardHandler _smartCardHandler;
        private SCardMonitor _cardMonitor;
        /// <summary>
        /// Static, so every instance shares one context and a second Start replaces the context
        /// seen by all of them.
        /// </summary>
        private static ISCardContext _context;
        private readonly IContextFactory _contextFactory = ContextFactory.Instance;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public SmartCardCommunicator()
        {
            _smartCardHandler = new SmartCardHandler();
        }

        /// <summary>
        /// Implementation of IDisposable
        /// </summary>
        public void Dispose()
        {
            // Stops the monitor so no card event arrives after dispose. Neither call needs Start to
            // have run.
            if (IsMonitoring) { StopMonitoring(); }
            _context?.Dispose();
        }

        /// <summary>
        /// Calls Start(bool startMonitoring) with the value of true
        /// </summary>
        public void Start()
        {
            Start(true);
        }

        /// <summary>
        /// Initializes the the communicator. Starts monitoring if startMonitoring parameter is set to true.
        /// </summary>
        /// <param name="startMonitoring">Whether to start monitoring or not after establishing the context</param>
        public void Start(bool startMonitoring)
        {
            try
            {
                // Set before the monitor is created so that handler code running during a card
                // event can raise this communicator's callbacks.
                _smartCardHandler.SmartCardCommunicator = this;
                // Each call to Start establishes a new context and overwrites the static one
                // without disposing the old one.
                _context = _contextFactory.Establish(SCardScope.System);
                // The monitor is built from the factory and gets its own context, separate from
                // _context, so GetReaders here and the monitor's view of readers can differ.
                _cardMonitor = new SCardMonitor(_contextFactory, SCardScope.System);

                // The handlers are attached before monitoring starts, so a card already present
                // when monitoring begins still raises ConnectCardReader.
                _cardMonitor.CardInserted += ConnectCardReader;
                _cardMonitor.CardRemoved += DisconnectCardReader;

                // With false, the caller must call StartMonitoring later, or cards are never
                // connected and the handler has no Reader.
                if (startMonitoring) { StartMonitoring(); }

                // Raised only after a successful setup. Any exception, including a null
                // CommunicatorReady delegate, goes to ReportError instead, and a null ReportError
                // then throws out of Start.
                CommunicatorReady(this, new EventArgs());
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs("", "Could not start SmardCardCommunicator", ex));
            }
        }

        /// <summary>
        /// Starts the CardMonitor
        /// </summary>
        public void StartMonitoring()
        {
            // Throws NullReferenceException if Start has not run or failed before the monitor was
            // created.
            if (!_cardMonitor.Monitoring)
            {
                // The reader list is read once, here. A reader plugged in later is not watched
                // until monitoring is stopped and started again.
                _cardMonitor.Start(_context.GetReaders());
            }
        }

        /// <summary>
        /// Stops the CardMonitor
        /// </summary>
        public void StopMonitoring()
        {
            if (_cardMonitor.Monitoring)
            {
                // Cancel stops the monitor's thread, so CardInserted and CardRemoved stop firing
                // until StartMonitoring is called.
                _cardMonitor.Cancel();
            }
        }

        /// <summary>
        /// Get status of the Card monitor
        /// </summary>
        public bool IsMonitoring
        {
            get
            {
                // Null before Start, so the property is safe to query at any time, unlike
                // StartMonitoring and StopMonitoring.
                if (_cardMonitor == null)
                {
                    return false;
                }

                return _cardMonitor.Monitoring;
            }
        }

        /// <summary>
        /// List connected card readers
        /// </summary>
        /// <returns></returns>
        public string[] ListCardReaders()
        {
            try
            {
                return _context.GetReaders();
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs("", "Could not list card readers", ex));
                // Null means failure, and the cause has already been sent through ReportError.
                // Callers must check for null before using the array.
                return null;
            }
        }

        /// <summary>
        /// Get the status of the given card reader
        /// </summary>
        /// <param name="readerName">Name of the card reader</param>
        /// <returns></returns>
        public SCardReaderState GetReaderStatus(string readerName)
        {
            try
            {
                return _context.GetReaderStatus(readerName);
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs(readerName, "Could not get card reader status", ex));
                // Null on failure, as in ListCardReaders.
                return null;
            }
        }

        /// <summary>
        /// Read data from a smart card: serial number, CPLC, ATR, PCSC protocol, MiFare ID, smart card metadata information
        /// </summary>
        /// <param name="readerName">Name of card reader</param>
        public void ReadCardData(string readerName)
        {
            try
            {
                // All reads go through the handler's current Reader, which the last card-insert
                // event set. readerName is only used to label the callbacks.
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Starting Read Card Data"));
                // Get the MiFare ID before selecting applets
                var mifareId = _smartCardHandler.GetMiFareID();

                // First step is to select the Card Manager
                if (!_smartCardHandler.SelectCardManager())
                {
                    // A null exception marks a card-level refusal rather than an exception thrown
                    // during the read.
                    ReportError(this, new ReportErrorEventArgs(readerName, "Could not select Card Manager", null));
                    return;
                }
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected Card Manager"));

                var serialNumber = _smartCardHandler.ReadSerialNumber();
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Read Serial Number"));

                var cplc = _smartCardHandler.ReadCPLC();
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Read CPLC"));

                var atr = _smartCardHandler.GetATR();
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Read ATR"));

                var protocol = _smartCardHandler.GetReaderProtocol();

                ReportProgress(this, new ReportProgressEventArgs(readerName, "Returning data"));
                // Raised once, only after every step succeeded. A throw in any step sends only
                // ReportError.
                ReceiveCardData(this, new ReceiveCardDataEventArgs(readerName, serialNumber, atr, mifareId, protocol, cplc));
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs(readerName, "Could not read card data", ex));
            }
        }

        /// <summary>
        /// Read datastore statuses from card. Note that this method also gets the serial number and ATR - this is to account for when
        /// the card-in is new and is not already tied in with a serial number and ATR
        /// </summary>
        /// <param name="readerName">Name of card reader</param>
        /// <param name="atr">ATR</param>
        /// <param name="serialNumber">Serial Number</param>
        /// <param name="protocol">PCSC protocol supported</param>
        /// <param name="appletMetadata">Applet metadata to read datastore statuses from</param>
        /// <param name="readThirdPartyAppletData">Whether to read data of third party applets or not</param>
        /// <param name="thirdPartyAppletMetadata">Third party applet metadata</param>
        /// <param name="readSkillBankAppletData">Whether to read SkillBank applet data or not</param>
        /// <param name="skillBankAppletMetadata">SkillBank applet metadata</param>
        public void ReadDatastoreStatuses(string readerName, byte[] atr, string serialNumber, SCardProtocol protocol, AppletMetadata appletMetadata,
            bool readThirdPartyAppletData = false, AppletMetadata thirdPartyAppletMetadata = null,
            bool readSkillBankAppletData = false, AppletMetadata skillBankAppletMetadata = null)
        {
            try
            {
                // The reads below use appletMetadata even for third-party and SkillBank applets,
                // so it is required in every case.
                if (appletMetadata == null)
                {
                    ReportError(this, new ReportErrorEventArgs(readerName, "Applet metadata not specified", null));
                    return;
                }
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Starting Read Datastore Status"));
                // Statuses from every applet read are appended to this one list in read order:
                // main applet, then third-party applets, then SkillBank.
                var allAppletDataStatuses = new List<DataStoreStatus>();
                // Filled when authentication fails, but never passed to the datastore-status
                // callback.
                var receiveErrors = new List<ReceiveAppletDataError>();

                // Select the applet
                var canProceed = _smartCardHandler.SelectApplet(appletMetadata);
                if (canProceed)
                {
                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected applet"));
                    // Read first layer data
                    var appletDataStatuses = new List<DataStoreStatus>();
                    // The out list starts new; the handler replaces it on each call, so AddRange
                    // copies only the latest batch.
                    _smartCardHandler.ReadDatastoreStatuses(appletMetadata, out appletDataStatuses);

                    allAppletDataStatuses.AddRange(appletDataStatuses);

                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Read applet data"));

                    if (readThirdPartyAppletData)
                    {
                        if (thirdPartyAppletMetadata == null)
                        {
                            ReportError(this, new ReportErrorEventArgs(readerName, "Third party applet metadata not specified", null));
                            // Returns with no data callback, so statuses already read from the
                            // main applet are dropped.
                            return;
                        }

                        // Select the first third party applet
                        var canFindThirdPartyApplet = _smartCardHandler.SelectNextThirdPartyApplet();

                        // Repeat as long as there are applets to select
                        while (canFindThirdPartyApplet)
                        {
                            ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected third party applet"));
                            // Authenticate with third party applet
                            if (_smartCardHandler.Authenticate(thirdPartyAppletMetadata))
                            {
                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Authenticated with third party applet"));
                                // Reads with the main applet's metadata while the third-party
                                // applet is selected.
                                _smartCardHandler.ReadDatastoreStatuses(appletMetadata, out appletDataStatuses);
                                allAppletDataStatuses.AddRange(appletDataStatuses);

                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Read third party applet data"));
                            }
                            else
                            {
                                receiveErrors.Add(ReceiveAppletDataError.THIRDPARTYAPPLET);
                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Cannot read third party applet datastore status"));
                            }

                            // The loop ends only when the handler reports no further applet, so
                            // the handler must move forward on every call or this never finishes.
                            canFindThirdPartyApplet = _smartCardHandler.SelectNextThirdPartyApplet();
                        }
                    }

                    if (readSkillBankAppletData)
                    {
                        if (skillBankAppletMetadata == null)
                        {
                            ReportError(this, new ReportErrorEventArgs(readerName, "SkillBank applet metadata not specified", null));
                            // As with the third-party check, the whole result is dropped and only
                            // the error is raised.
                            return;
                        }

                        canProceed = _smartCardHandler.SelectApplet(skillBankAppletMetadata);
                        if (canProceed)
                        {
                            ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected SkillBank applet"));
                            // Authenticate with SkillBank applet
                            if (_smartCardHandler.Authenticate(skillBankAppletMetadata))
                            {
                                _smartCardHandler.ReadDatastoreStatuses(appletMetadata, out appletDataStatuses);
                                allAppletDataStatuses.AddRange(appletDataStatuses);
                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Read SkillBank applet data"));
                            }
                            else
                            {
                                receiveErrors.Add(ReceiveAppletDataError.SKILLBANKAPPLET);
                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Cannot read SkillBank applet datastore status"));
                            }
                        }
                    }
                }
                else
                {
                    // A main applet that cannot be selected is reported through the data callback
                    // with the last flag set to true and an empty list, not through ReportError.
                    ReceiveDataStoreStatuses(this, new ReceiveDatastoreStatusesEventArgs(readerName,
                                    atr, serialNumber, protocol, allAppletDataStatuses, true));
                    return;
                }

                ReportProgress(this, new ReportProgressEventArgs(readerName, "Returning data"));
                // The last flag is false on success even if some third-party or SkillBank
                // authentication failed.
                ReceiveDataStoreStatuses(this, new ReceiveDatastoreStatusesEventArgs(readerName,
                    atr, serialNumber, protocol, allAppletDataStatuses, false));
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs(readerName, "Unable to read applet datastore status", ex));
            }
        }

        /// <summary>
        /// Read applet data - both third party and datastore data
        /// </summary>
        /// <param name="readerName">The reader name as specified by PCSC</param>
        /// <param name="appletMetadata">The applet metadata to read from</param>
        /// <param name="readThirdPartyAppletData">Whether to read third party applet data or not</param>
        /// <param name="thirdPartyAppletMetadata">Third party applet metadata</param>
        /// <param name="readSkillBankAppletData">Whether to read SkillBank applet data or not</param>
        /// <param name="skillBankAppletMetadata">SkillBank applet metadata</param>
        public void ReadAppletData(string readerName, AppletMetadata appletMetadata,
            bool readThirdPartyAppletData = false, AppletMetadata thirdPartyAppletMetadata = null,
            bool readSkillBankAppletData = false, AppletMetadata skillBankAppletMetadata = null)
        {
            try
            {
                if (appletMetadata == null)
                {
                    ReportError(this, new ReportErrorEventArgs(readerName, "Applet metadata not specified", null));
                    return;
                }
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Starting Read Applet Data"));

                var thirdPartyAppletDatas = new List<ThirdPartyAppletData>();
                var receiveErrors = new List<ReceiveAppletDataError>();

                // Get the MiFare ID before selecting the CardManager
                var mifareId = _smartCardHandler.GetMiFareID();

                // First step is to select the Card Manager
                var canProceed = _smartCardHandler.SelectCardManager();
                if (!canProceed)
                {
                    ReportError(this, new ReportErrorEventArgs(readerName, "Could not select Card Manager", null));
                    return;
                }
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected Card Manager"));

                var serialNumber = _smartCardHandler.ReadSerialNumber();
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Read Serial Number"));

                var atr = _smartCardHandler.GetATR();
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Read ATR"));

                // Select the applet
                canProceed = _smartCardHandler.SelectApplet(appletMetadata);
                if (canProceed)
                {
                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected applet"));
                    // Read first layer data
                    List<string> xmls, photos;
                    // Only the main applet's values; third-party data is gathered separately into
                    // thirdPartyAppletDatas.
                    _smartCardHandler.ReadAppletData(appletMetadata, out xmls, out photos);
                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Read applet data"));
                    if (readThirdPartyAppletData)
                    {
                        if (thirdPartyAppletMetadata == null)
                        {
                            ReportError(this, new ReportErrorEventArgs(readerName, "Third party applet metadata not specified", null));
                            return;
                        }

                        // Select the first third party applet
                        canProceed = _smartCardHandler.SelectNextThirdPartyApplet();

                        // Repeat as long as there are applets to select
                        while (canProceed)
                        {
                            ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected third party applet"));
                            // Authenticate with third party applet
                            if (_smartCardHandler.Authenticate(thirdPartyAppletMetadata))
                            {
                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Authenticated with third party applet"));
                                // A read failure for one third-party applet is recorded and the
                                // loop goes on to the next applet instead of ending the whole
                                // read.
                                try
                                {
                                    ThirdPartyAppletData thirdPartyAppletData;
                                    _smartCardHandler.ReadThirdPartyAppletData(thirdPartyAppletMetadata, out thirdPartyAppletData);

                                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Read third party applet data"));
                                    thirdPartyAppletDatas.Add(thirdPartyAppletData);
                                }
                                catch (Exception)
                                {
                                    receiveErrors.Add(ReceiveAppletDataError.THIRDPARTYAPPLET);
                                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Cannot read third party applet data"));
                                }
                            }
                            else
                            {
                                receiveErrors.Add(ReceiveAppletDataError.THIRDPARTYAPPLET);
                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Cannot authenticate with third party applet"));
                            }

                            canProceed = _smartCardHandler.SelectNextThirdPartyApplet();
                        }
                    }

                    if (readSkillBankAppletData)
                    {
                        if (skillBankAppletMetadata == null)
                        {
                            ReportError(this, new ReportErrorEventArgs(readerName, "SkillBank applet metadata not specified", null));
                            return;
                        }

                        canProceed = _smartCardHandler.SelectApplet(skillBankAppletMetadata);
                        if (canProceed)
                        {
                            ReportProgress(this, new ReportProgressEventArgs(readerName, "Selected SkillBank applet"));
                            // Authenticate with SkillBank applet
                            if (_smartCardHandler.Authenticate(skillBankAppletMetadata))
                            {
                                ReportProgress(this, new ReportProgressEventArgs(readerName, "Authenticated with SkillBank applet"));
                                try
                                {
                                    ThirdPartyAppletData thirdPartyAppletData;
                                    _smartCardHandler.ReadThirdPartyAppletData(skillBankAppletMetadata, out thirdPartyAppletData);
                                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Read SkillBank applet data"));
                                    // SkillBank data goes into the same list as the third-party
                                    // data, so callers cannot tell them apart by list.
                                    thirdPartyAppletDatas.Add(thirdPartyAppletData);
                                }
                                catch (Exception)
                                {
                                    receiveErrors.Add(ReceiveAppletDataError.SKILLBANKAPPLET);
                                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Cannot read SkillBank applet data"));
                                }
                            }
                        }
                    }

                    // Reselect the applet
                    canProceed = _smartCardHandler.SelectApplet(appletMetadata);
                    if (canProceed)
                    {
                        var appletName = _smartCardHandler.GetAppletName();
                        ReportProgress(this, new ReportProgressEventArgs(readerName, "Read applet name"));

                        ReportProgress(this, new ReportProgressEventArgs(readerName, "Returning data"));
                        var protocol = _smartCardHandler.GetReaderProtocol();

                        ReceiveAppletData(this,
                            new ReceiveAppletDataEventArgs(readerName, serialNumber, appletName, xmls, photos, atr, mifareId,
                                thirdPartyAppletDatas, protocol, receiveErrors));
                    }
                    else
                    {
                        ReportError(this, new ReportErrorEventArgs(readerName, "Could not select applet", null));
                    }
                }
                else
                {
                    ReportError(this, new ReportErrorEventArgs(readerName, "Could not select applet", null));
                }
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs(readerName, "Unable to read applet data", ex));
            }
        }

        /// <summary>
        /// Sends smart card commands to the smart card and receives responses
        /// </summary>
        /// <param name="readerName">The name of the card reader</param>
        /// <param name="serialNumber">The serial number of the smart card</param>
        /// <param name="atr">The ATR of the card</param>
        /// <param name="apdus">The commands to be sent to the smart card</param>
        public void SendAPDUs(string readerName, string serialNumber, byte[] atr, List<SmartCardCommand> apdus)
        {
            try
            {
                ReportProgress(this, new ReportProgressEventArgs(readerName, "Starting Send APDU"));
                // The nested try blocks separate a failed card exchange from a failure in the
                // CommandsProcessed handler, so each gets its own message.
                try
                {
                    // Send the commands to the smart card and retrieve the responses
                    var responses = _smartCardHandler.SendAPDUs(apdus);
                    ReportProgress(this, new ReportProgressEventArgs(readerName, "Sent APDUs to card"));
                    try
                    {
                        ReportProgress(this, new ReportProgressEventArgs(readerName, "Returning responses"));
                        // Any exception from the subscriber, or a null CommandsProcessed, is
                        // reported here as a serialization error.
                        CommandsProcessed(this, new CommandsProcessedEventArgs(readerName, serialNumber, atr, responses));
                    }
                    catch (Exception ex)
                    {
                        ReportError(this, new ReportErrorEventArgs(readerName, "Could not serialize command responses", ex));
                    }
                }
                catch (Exception ex)
                {
                    ReportError(this, new ReportErrorEventArgs(readerName, "Could not send commands to card. The card may have been removed from the reader. Please replace it.", ex));
                }
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs(readerName, "Could not read applet data", ex));
            }
        }

        #region Private Methods

        private void ConnectCardReader(object sender, CardStatusEventArgs e)
        {
            // A new reader object is made on every insert. The handler takes it even if
            // ConnectToCard cannot connect, so it never keeps a reader of an earlier card.
            var reader = new SCardReader(_context);
            // Try connecting in exclusive mode until we're able to
            ConnectToCard(e.ReaderName, reader);
            ReportProgress(this, new ReportProgressEventArgs(e.ReaderName, "Connected to card"));
            // Raised even when ConnectToCard gave up. That method reports its own failure, and
            // reads then fail on the unconnected Reader.
            CardInserted(sender, e);
        }

        private void DisconnectCardReader(object sender, CardStatusEventArgs e)
        {
            if (_smartCardHandler.Reader != null && _smartCardHandler.Reader.IsConnected && _smartCardHandler.Reader.ReaderName == e.ReaderName)
            {
                // Leave does not reset or power down the card. The Reader object stays on the
                // handler, and only IsConnected shows that it was disconnected.
                _smartCardHandler.Reader.Disconnect(SCardReaderDisposition.Leave);
            }

            CardRemoved(sender, e);
        }

        private void ConnectToCard(string readerName, SCardReader reader)
        {
            try
            {
                var connected = false;
                var counter = 0;
                do
                {
                    // An exclusive share keeps other PC/SC clients off the card while it is in the
                    // reader. Connect fails while another client holds the card, so the loop
                    // retries.
                    var eResult = reader.Connect(readerName, SCardShareMode.Exclusive, SCardProtocol.Any);
                    if (eResult == SCardError.Success)
                    {
                        connected = true;
                    }
                    else
                    {
                        // wait
                        System.Threading.Thread.Sleep(1000);

                        // At most 5 attempts with 1 s sleeps between them, so a busy card blocks
                        // the monitor callback for about 5 s.
                        counter++;
                    }
                } while (!connected && counter < 5);

                if (connected)
                {
                    _smartCardHandler.Reader = reader;
                }
                else
                {
                    // This is caught and reported just below.
                    _smartCardHandler.Reader = reader;
                    throw new Exception("Reader unavailable");
                }
            }
            catch (Exception ex)
            {
                ReportError(this, new ReportErrorEventArgs(readerName, "Could not connect to card", ex));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event that is triggered when datastore statuses are read from the card and are available for retrieval
        /// </summary>
        public ReceiveDataStoreStatusesEvent ReceiveDataStoreStatuses { get; set; }

        /// <summary>
        /// Event that is triggered when a smart card is inserted in the card reader
        /// </summary>
        public CardInsertedEvent CardInserted { get; set; }

        /// <summary>
        /// Event that is triggered when a smart card is removed from the card reader
        /// </summary>
        public CardRemovedEvent CardRemoved { get; set; }

        /// <summary>
        /// Event that is triggered when card data is read from the card and is available for retrieval
        /// </summary>
        public ReceiveCardDataEvent ReceiveCardData { get; set; }

        /// <summary>
        /// Event that is triggered when applet data is read from the card and is available for retrieval
        /// </summary>
        public ReceiveAppletDataEvent ReceiveAppletData { get; set; }

        /// <summary>
        /// Event that is triggered when all the requested commands are processed and the responses are available for retrieval
        /// </summary>
        public CommandsProcessedEvent CommandsProcessed { get; set; }

        /// <summary>
        /// Event that is triggered when the communicator is ready to receive requests
        /// </summary>
        public EventHandler CommunicatorReady { get; set; }

        /// <summary>
        /// Delegate for use when returning errors to the client
        /// </summary>
        public ReportErrorEvent ReportError { get; set; }

        /// <summary>
        /// Delegate for use when returning progress to the client
        /// </summary>
        public ReportProgressEvent ReportProgress { get; set; }

        /// <summary>
        /// The current card reader
        /// </summary>
        public SCardReader CurrentReader { get { return _smartCardHandler.Reader; } }

        #endregion
    }
}
