/*
 * Carries the result of a data store status check: reader, ATR, serial number, protocol, the list
 * of statuses, and a flag asking for a forced sync.
 */
using PCSC;
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartCard.Communication.API
{
    public class ReceiveDatastoreStatusesEventArgs : EventArgs
    {
        /// <summary>
        /// Here atr comes before serialNumber, unlike the other event-args constructors, so keep
        /// the argument order in mind at call sites. ForceSync is false unless it is passed.
        /// </summary>
        public ReceiveDatastoreStatusesEventArgs(
            string readerName, byte[] atr, string serialNumber, SCardProtocol protocol,
            List<DataStoreStatus> datastoreStatuses, bool forceSync = false)
        {
            ReaderName = readerName;
            Atr = atr;
            SerialNumber = serialNumber;
            Protocol = protocol;
            DataStoreStatuses = datastoreStatuses;
            ForceSync = forceSync;
        }

        public string ReaderName { get; private set; }
        public byte[] Atr { get; private set; }
        public string SerialNumber { get; private set; }
        public SCardProtocol Protocol { get; private set; }
        public List<DataStoreStatus> DataStoreStatuses { get; private set; }
        public bool ForceSync { get; private set; }
    }

    public delegate void ReceiveDataStoreStatusesEvent(object sender, ReceiveDatastoreStatusesEventArgs e);
}
