using PCSC;
using PCSC.Monitoring;
using OBMETRO.SmartCard.Communication.API;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBMETRO.SmartCard.Communication.Interfaces
{
    /// <summary>
    /// Engine for card readers. The event members are read/write delegate properties rather than C#
    /// events, so assigning one replaces every handler already attached.
    /// </summary>
    public interface ISmartCardCommunicator : IDisposable
    {
        /// <summary>
        /// Starts the communicator engine. On successful return, <see cref="ISmartCardCommunicator.CommunicatorReady"/> will be fired.
        /// Monitoring of reader activities will be turned on.         
        /// </summary>
        void Start();
        
        /// <summary>
        /// Starts the communicator engine.On successful return, <see cref="ISmartCardCommunicator.CommunicatorReady"/> will be fired.
        /// </summary>
        /// <param name="startMonitoring">If true, turn on monitoring of reader activities.</param>
        void Start(bool startMonitoring);

        /// <summary>
        /// Start monitoring for Smart Card readers. 
        /// <see cref="ISmartCardCommunicator.CardInserted"/> and <see cref="ISmartCardCommunicator.CardRemoved"/>
        /// events can only fire after the call to this method.
        /// </summary>
        void StartMonitoring();

        /// <summary>
        /// Stop monitoring for Smart Card readers.
        /// </summary>
        void StopMonitoring();

        /// <summary>
        /// Returns whether or not a monitor thread is active.
        /// </summary>
        bool IsMonitoring { get; }

        /// <summary>
        /// Lists the Smart Card readers available
        /// </summary>
        /// <returns></returns>
        string[] ListCardReaders();

        /// <summary>
        /// Return the status of the specific reader
        /// </summary>
        /// <param name="readerName"></param>
        /// <returns></returns>
        SCardReaderState GetReaderStatus(string readerName);


        /// <summary>
        /// Extract card serial number, atr from card.
        /// Fires <see cref="ISmartCardCommunicator.ReceiveCardData"/> event when card data extracted.
        /// </summary>
        /// <param name="readerName"></param>
        void ReadCardData(string readerName);
        
        /// <summary>
        /// Use card serial number or card ATR (if the card doesn't provide serial number) as 
        /// username and AES encrypt a password using some key to authenticate with card, check datastore
        /// status and determine which datastore needs to be synced.
        /// If readThirdPartyAppletData is true and thirdPartyAppletMetadata is not null, read applet data from third party applet after reading BRARIVELApplet data.
        /// If readSkillsBankAppletData is true and skillBankAppletMetadata is not null, read applet data from skill bank applet after reading BRARIVELApplet data.
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="appletMetadata"></param>
        /// <param name="readThirdPartyAppletData"></param>
        /// <param name="thirdPartyAppletMetadata"></param>
        /// <param name="readSkillBankAppletData"></param>
        /// <param name="skillBankAppletMetadata"></param>
        void ReadDatastoreStatuses(
            string readerName,            
            byte[] atr, string serialNumber, SCardProtocol protocol,
            AppletMetadata appletMetadata,
            bool readThirdPartyAppletData = false,
            AppletMetadata thirdPartyAppletMetadata = null,
            bool readSkillBankAppletData = false,
            AppletMetadata skillBankAppletMetadata = null);

        /// <summary>
        /// Use card serial number or card ATR (if the card doesn't provide serial number) as 
        /// username and AES encrypt a password using some key to authenticate with card, then read the datastores, 
        /// extract data and then compress it.
        /// If readThirdPartyAppletData is true and thirdPartyAppletMetadata is not null, read applet data from third party applet after reading BRARIVELApplet data.
        /// If readSkillsBankAppletData is true and skillBankAppletMetadata is not null, read applet data from skill bank applet after reading BRARIVELApplet data.
        /// Fires <see cref="ISmartCardCommunicator.ReceiveAppletData"/> after the reading is done.
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="appletMetadata"></param>
        /// <param name="readThirdPartyAppletData"></param>
        /// <param name="thirdPartyAppletMetadata"></param>
        /// <param name="readSkillBankAppletData"></param>
        /// <param name="skillBankAppletMetadata"></param>
        void ReadAppletData(
            string readerName,            
            AppletMetadata appletMetadata,
            bool readThirdPartyAppletData = false,
            AppletMetadata thirdPartyAppletMetadata = null,
            bool readSkillBankAppletData = false,
            AppletMetadata skillBankAppletMetadata = null);

        /// <summary>
        /// Send each of the provided APDU commands to the board linked with a queue-like structure.
        /// Fires the <see cref="ISmartCardCommunicator.CommandsProcessed"/> after all the commands are done.
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="serialNumber"></param>
        /// <param name="atr"></param>
        /// <param name="apdus"></param>
        void SendAPDUs(
            string readerName,
            string serialNumber,
            byte[] atr,
            List<SmartCardCommand> apdus);

        /// <summary>
        /// Nothing fires for CardInserted or CardRemoved until monitoring has started.
        /// </summary>
        CardInsertedEvent CardInserted { get; set; }
        CardRemovedEvent CardRemoved { get; set; }
        ReceiveCardDataEvent ReceiveCardData { get; set; }
        ReceiveAppletDataEvent ReceiveAppletData { get; set; }
        CommandsProcessedEvent CommandsProcessed { get; set; }
        /// <summary>
        /// Fired once Start returns successfully; subscribe before calling Start or the signal is
        /// missed.
        /// </summary>
        EventHandler CommunicatorReady { get; set; }
        ReportErrorEvent ReportError { get; set; }
        ReportProgressEvent ReportProgress { get; set; }
    }
}
