/*
 * Defines the payload for an applet-data notification and its delegate. The payload holds the
 * reader, serial number, applet name, XML and photo string lists, ATR, MiFare ID, third-party
 * applet data and PC/SC protocol. It can also hold a list of enum values that show which kinds of
 * applet reported errors. The properties are read-only outside the class and are set from the
 * constructor arguments as given.
 */
using PCSC;
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartCard.Communication.API
{
    /// <summary>
    /// Signals which applet generated the error(s)
    /// </summary>
    public enum ReceiveAppletDataError
    {
        CSCSAPPLET,
        SKILLBANKAPPLET,
        THIRDPARTYAPPLET
    }
    
    public class ReceiveAppletDataEventArgs : EventArgs
    {
        /// <summary>
        /// When appletErrors is left out, AppletErrors is null rather than an empty list, so
        /// handlers must check for null before reading it.
        /// </summary>
        public ReceiveAppletDataEventArgs(
            string readerName,
            string serialNumber,
            string appletName,
            List<string> xmls,
            List<string> photos,
            byte[] atr,
            string miFareID,
            List<ThirdPartyAppletData> thirdPartyAppletsData,
            SCardProtocol protocol,
            List<ReceiveAppletDataError> appletErrors = null)
        {
            ReaderName = readerName;
            SerialNumber = serialNumber;
            AppletName = appletName;
            XMLs = xmls;
            Photos = photos;
            Atr = atr;
            MiFareID = miFareID;
            ThirdPartyAppletsData = thirdPartyAppletsData;
            Protocol = protocol;
            AppletErrors = appletErrors;
        }


        public string ReaderName { get; private set; }
        public string SerialNumber { get; private set; }
        public string AppletName { get; private set; }
        public List<string> XMLs { get; private set; }
        public List<string> Photos { get; private set; }
        public byte[] Atr { get; private set; }
        public string MiFareID { get; private set; }
        public List<ThirdPartyAppletData> ThirdPartyAppletsData { get; private set; }

        public SCardProtocol Protocol { get; private set; }
        public List<ReceiveAppletDataError> AppletErrors { get; private set; }
    }

    /// <summary>
    /// Handlers get the sender and the args carrying everything read from the card in one call.
    /// </summary>
    public delegate void ReceiveAppletDataEvent(object sender, ReceiveAppletDataEventArgs e);
}
