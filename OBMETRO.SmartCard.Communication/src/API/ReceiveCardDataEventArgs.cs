/*
 * Carries basic card identity for a card-data notification: reader name, serial number, ATR,
 * MiFare ID, PC/SC protocol and, optionally, a CPLC string.
 */
using PCSC;
using System;

namespace OBMETRO.SmartCard.Communication.API
{
    public class ReceiveCardDataEventArgs : EventArgs
    {
        /// <summary>
        /// This overload leaves Cplc null.
        /// </summary>
        public ReceiveCardDataEventArgs(string readerName, string serialNumber, byte[] atr, string miFareID, SCardProtocol protocol)
        {
            ReaderName = readerName;
            SerialNumber = serialNumber;
            Atr = atr;
            MiFareID = miFareID;
            Protocol = protocol;
        }
        /// <summary>
        /// Identical to the first constructor apart from also setting Cplc.
        /// </summary>
        public ReceiveCardDataEventArgs(string readerName, string serialNumber, byte[] atr, string miFareID, SCardProtocol protocol, string cplc)
        {
            ReaderName = readerName;
            SerialNumber = serialNumber;
            Atr = atr;
            MiFareID = miFareID;
            Protocol = protocol;
            Cplc = cplc;
        }

        public string ReaderName { get; private set; }
        public string SerialNumber { get; private set; }
        public string Cplc { get; private set; } //Card Production Lifecycle
        public byte[] Atr { get; private set; }
        public string MiFareID { get; private set; }
        public SCardProtocol Protocol { get; private set; }
    }

    public delegate void ReceiveCardDataEvent(object sender, ReceiveCardDataEventArgs e);
}
