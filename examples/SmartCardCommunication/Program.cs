/*
 * Drives one SmartCardCommunicator through a whole session on the simulated reader: it starts the
 * communicator, inserts a card, reads the basic card data, then the data-store statuses, the
 * applet data and two raw APDUs, and finally removes the card and shuts down. Each result arrives
 * through an event handler set when the communicator is constructed, and each handler prints what
 * it receives. The applet metadata each read needs is built from the simulated card's own applets,
 * so the AIDs, keys and store lengths match what the card holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBMETRO.SmartCard.Communication;
using OBMETRO.SmartCard.Communication.API;
using PCSC;

namespace SmartCardCommunicationExample
{
    /// <summary>
    /// Reads the card of a card file (argument, or the simulated reader's default card) through
    /// SmartCardCommunicator and prints what each event carried.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // ReceiveCardData stores its arguments here; the calls after ReadCardData read the
            // ATR, serial number and protocol from it, so ReadCardData must have raised that event
            // by the time it returns.
            ReceiveCardDataEventArgs cardData = null;
            var communicator = new SmartCardCommunicator
            {
                CommunicatorReady = (s, e) => Console.WriteLine("Communicator ready"),
                ReportProgress = (s, e) => { },
                ReportError = (s, e) => Console.WriteLine("Error: " + e.Message + (e.Exception == null ? "" : " (" + e.Exception.Message + ")")),
                CardInserted = (s, e) => Console.WriteLine("Card inserted in " + e.ReaderName),
                CardRemoved = (s, e) => Console.WriteLine("Card removed from " + e.ReaderName),
                ReceiveCardData = (s, e) =>
                {
                    cardData = e;
                    Console.WriteLine("ReadCardData: serial " + e.SerialNumber + ", ATR " + Convert.ToHexString(e.Atr) + ", UID " + e.MiFareID + ", protocol " + e.Protocol);
                    Console.WriteLine("  CPLC " + e.Cplc);
                },
                ReceiveDataStoreStatuses = (s, e) =>
                {
                    Console.WriteLine("ReadDatastoreStatuses: " + e.DataStoreStatuses.Count + " statuses, force sync " + e.ForceSync);
                    foreach (var status in e.DataStoreStatuses)
                    {
                        Console.WriteLine("  applet " + Convert.ToHexString(status.AID) + " store " + status.ID + ": " + status.DatastoreStatusRX);
                    }
                },
                ReceiveAppletData = (s, e) =>
                {
                    Console.WriteLine("ReadAppletData: applet " + e.AppletName + ", serial " + e.SerialNumber + ", errors " + e.AppletErrors.Count);
                    e.XMLs.ForEach(x => Console.WriteLine("  XML " + x));
                    // Math.Min caps the preview at 40 characters without throwing on a shorter
                    // photo; a 25-character string is printed whole.
                    e.Photos.ForEach(p => Console.WriteLine("  photo (base64, " + p.Length + " chars) " + p.Substring(0, Math.Min(40, p.Length)) + "..."));
                    foreach (var applet in e.ThirdPartyAppletsData)
                    {
                        Console.WriteLine("  applet " + applet.AppletName + ": " + string.Join(" ", applet.XMLs));
                    }
                },
                CommandsProcessed = (s, e) =>
                {
                    Console.WriteLine("SendAPDUs: " + e.Commands.Count + " answers");
                    e.Commands.ForEach(c => Console.WriteLine("  " + c.CommandHex + " -> " + c.ReturnCommandHex));
                }
            };

            communicator.Start();
            var card = SimulatedReader.Insert(args.Length > 0 ? args[0] : null);
            // First throws InvalidOperationException when no reader is listed, so the simulated
            // card must already be inserted and visible here.
            var reader = communicator.ListCardReaders().First();

            communicator.ReadCardData(reader);

            // The applet metadata a caller holds for this card: AIDs, static keys and store ids
            var main = Metadata(card.Applets.First(), card.Applets.First().DataStores);
            // The first applet whose AID begins with byte 0xA0 becomes the third-party applet, and
            // First throws if there is none; passing null stores makes Metadata use that applet's
            // own stores.
            var thirdParty = Metadata(card.Applets.First(a => a.Aid[0] == 0xA0), null);
            var skillBank = Metadata(card.Applets.First(a => a.Name == "SkillBank"), null);

            communicator.ReadDatastoreStatuses(reader, cardData.Atr, cardData.SerialNumber, cardData.Protocol, main, true, thirdParty, true, skillBank);
            communicator.ReadAppletData(reader, main, true, thirdParty, true, skillBank);

            // The first command is an ISO 7816 SELECT by name (CLA 00, INS A4, P1 04, P2 00), with
            // Lc fixed at 07 followed by the AID and Le 00, so its length byte matches only a
            // 7-byte AID.
            var commands = new List<SmartCardCommand>
            {
                Command("00A4040007" + Convert.ToHexString(main.AID) + "00"),
                Command("8024000000")
            };
            communicator.SendAPDUs(reader, cardData.SerialNumber, cardData.Atr, commands);

            // The card is removed before monitoring stops and the communicator is disposed last,
            // after its final use.
            SimulatedReader.Remove();
            communicator.StopMonitoring();
            communicator.Dispose();
        }

        /// <summary>
        /// Splits the stores by their first character: data starting with '&lt;' is listed as XML,
        /// anything else as a photo, and empty data goes in neither list. For example, data
        /// "&lt;a/&gt;" becomes an XML store with Length 4.
        /// </summary>
        private static AppletMetadata Metadata(SimulatedApplet applet, List<SimulatedDataStore> stores)
        {
            // Null stores means all of the applet's own data stores.
            stores = stores ?? applet.DataStores;
            return new AppletMetadata
            {
                Name = applet.Name,
                AID = applet.Aid,
                SessionTDESKey = applet.EncKey,
                MACTDesKey = applet.MacKey,
                XMLDataStores = stores.Where(d => d.Data.Length > 0 && d.Data[0] == '<').Select(d => new DataStoreMetadata { ID = d.Id, Length = d.Data.Length }).ToList(),
                PhotoDataStores = stores.Where(d => d.Data.Length > 0 && d.Data[0] != '<').Select(d => new DataStoreMetadata { ID = d.Id, Length = d.Data.Length }).ToList()
            };
        }

        private static SmartCardCommand Command(string hex)
        {
            // Fills in both encodings of the same bytes: "8024000000" becomes bytes 80 24 00 00 00
            // and the Base64 "gCQAAAA=". FromHexString throws FormatException on an odd length or
            // a non-hex character.
            return new SmartCardCommand { CommandHex = hex, CommandEncoded = Convert.ToBase64String(Convert.FromHexString(hex)) };
        }
    }
}
