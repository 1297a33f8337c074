/*
 * Carries the reader name, serial number, ATR and the list of SmartCardCommand objects for a
 * commands-processed notification, together with its delegate type. The properties can be set only
 * through the constructor, which stores each argument as given.
 */
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartCard.Communication.API
{
    public class CommandsProcessedEventArgs : System.EventArgs
    {
        public CommandsProcessedEventArgs(string readerName, string serialNumber, byte[] atr, List<SmartCardCommand> commands)
        {
            ReaderName = readerName;
            SerialNumber = serialNumber;
            Atr = atr;
            Commands = commands;
        }

        public string ReaderName { get; private set; }
        public string SerialNumber { get; private set; }
        public byte[] Atr { get; private set; }
        public List<SmartCardCommand> Commands { get; private set; }
    }

    public delegate void CommandsProcessedEvent(object sender, CommandsProcessedEventArgs e);
}
