/*
 * Drives the communication library's communicator against the simulated PC/SC reader. Each test
 * inserts the simulated card, calls one communicator operation and then asserts on the event
 * arguments that the communicator's callbacks stored into fields. Expected values are computed
 * from the simulated card's own keys, stores, CPLC and UID rather than hard-coded. The constructor
 * and Dispose both empty the reader, so each test starts with no card in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBMETRO.SmartCard.Communication;
using OBMETRO.SmartCard.Communication.API;
using OBMETRO.SmartCard.Communication.Utils;
using PCSC;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The communication library's SmartCardCommunicator over the simulated reader holding the card of
    /// stubs/PCSC/cards/card.json. The reader is one shared device, used by the SDK tests too, so these
    /// tests run in their collection.
    /// </summary>
    [Collection("CardServer")]
    public class SmartCardCommunicationTests : IDisposable
    {
        /// <summary>
        /// The callbacks set in the constructor write into these fields. The tests assert right
        /// after each call, so they rely on the events having fired by the time the call returns.
        /// </summary>
        private readonly SmartCardCommunicator _communicator;
        private readonly List<string> _errors = new List<string>();
        private readonly List<string> _cardEvents = new List<string>();
        private ReceiveCardDataEventArgs _cardData;
        private ReceiveDatastoreStatusesEventArgs _statuses;
        private ReceiveAppletDataEventArgs _appletData;
        private CommandsProcessedEventArgs _commands;
        private SimulatedCard _card;

        public SmartCardCommunicationTests()
        {
            // Removes any card left by an earlier test that shares the reader. Monitoring then
            // starts on an empty reader, and the first insert raises exactly one "in" event.
            SimulatedReader.Remove();
            _communicator = new SmartCardCommunicator
            {
                CommunicatorReady = (s, e) => { },
                ReportProgress = (s, e) => { },
                ReportError = (s, e) => _errors.Add(e.Message),
                CardInserted = (s, e) => _cardEvents.Add("in " + e.ReaderName),
                CardRemoved = (s, e) => _cardEvents.Add("out " + e.ReaderName),
                ReceiveCardData = (s, e) => _cardData = e,
                ReceiveDataStoreStatuses = (s, e) => _statuses = e,
                ReceiveAppletData = (s, e) => _appletData = e,
                CommandsProcessed = (s, e) => _commands = e
            };
            // Monitoring starts here, before any test inserts a card, so CardInserted and
            // CardRemoved see every insert and removal.
            _communicator.Start();
        }

        public void Dispose()
        {
            SimulatedReader.Remove();
            _communicator.StopMonitoring();
            _communicator.Dispose();
        }

        /// <summary>
        /// Single throws unless the simulated setup exposes exactly one reader.
        /// </summary>
        private string Reader => _communicator.ListCardReaders().Single();

        private SimulatedApplet Applet(string name) => _card.Applets.Single(a => a.Name == name);

        /// <summary>
        /// Builds the metadata the communicator needs from a simulated applet: its AID, both keys,
        /// and one entry per data store with that store's real length. Store ids given in
        /// photoStores go to the photo list and every other store to the XML list. For example,
        /// Metadata(applet, 3) on stores 1, 2 and 3 gives XML [1, 2] and photo [3].
        /// </summary>
        private static AppletMetadata Metadata(SimulatedApplet applet, params int[] photoStores)
        {
            return new AppletMetadata
            {
                Name = applet.Name,
                AID = applet.Aid,
                SessionTDESKey = applet.EncKey,
                MACTDesKey = applet.MacKey,
                XMLDataStores = applet.DataStores.Where(d => !photoStores.Contains(d.Id)).Select(d => new DataStoreMetadata { ID = d.Id, Length = d.Data.Length }).ToList(),
                PhotoDataStores = applet.DataStores.Where(d => photoStores.Contains(d.Id)).Select(d => new DataStoreMetadata { ID = d.Id, Length = d.Data.Length }).ToList()
            };
        }

        [Fact]
        public void MonitorReportsCardPutInAndTakenOutAndReaderStatusGivesAtr()
        {
            // Insert returns the card it loaded. It is kept in _card so that the expected values
            // come from that card's data.
            _card = SimulatedReader.Insert();
            Assert.True(_communicator.IsMonitoring);
            Assert.Equal(_card.Atr, _communicator.GetReaderStatus(Reader).Atr);
            Assert.True(_communicator.CurrentReader.IsConnected);

            SimulatedReader.Remove();

            Assert.Equal(new[] { "in " + Reader, "out " + Reader }, _cardEvents);
            Assert.False(_communicator.CurrentReader.IsConnected);

            // after Dispose the monitor reports nothing more
            _communicator.Dispose();
            // The class's Dispose calls Dispose again after this test, so the test also depends on
            // a second Dispose not throwing.
            SimulatedReader.Insert();
            Assert.Equal(2, _cardEvents.Count);
        }

        [Fact]
        public void ReadCardDataGivesSerialAtrUidAndCplc()
        {
            _card = SimulatedReader.Insert();

            _communicator.ReadCardData(Reader);

            // GET DATA 9F7F answers the CPLC as a TLV
            var c = new byte[] { 0x9F, 0x7F, (byte)_card.Cplc.Length }.Concat(_card.Cplc).ToArray();
            // The expected serial is three slices of the TLV-wrapped CPLC c: bytes 3–6 (the first
            // four CPLC bytes, after the three-byte tag and length header), bytes 13–22 and bytes
            // 31–32. That is sixteen bytes, which BitConverter formats as dash-separated hex.
            var serial = c.Skip(3).Take(4).Concat(c.Skip(13).Take(10)).Concat(c.Skip(31).Take(2)).ToArray();
            Assert.Empty(_errors);
            Assert.Equal(BitConverter.ToString(serial), _cardData.SerialNumber);
            Assert.Equal(BitConverter.ToString(c), _cardData.Cplc);
            Assert.Equal(_card.Atr, _cardData.Atr);
            // MiFareID is the UID as uppercase hex with a 0x prefix and no dashes, unlike the
            // serial and the CPLC.
            Assert.Equal("0x" + Convert.ToHexString(_card.Uid), _cardData.MiFareID);
            Assert.Equal(SCardProtocol.T1, _cardData.Protocol);
        }

        [Fact]
        public void ReadDatastoreStatusesGivesEachStoreStatusOfMainAndThirdPartyApplets()
        {
            _card = SimulatedReader.Insert();
            // Store 3 is passed as the photo store, so stores 1 and 2 are the XML stores of the
            // main applet.
            var main = Metadata(Applet("SecurityCard"), 3);

            _communicator.ReadDatastoreStatuses(Reader, _card.Atr, "serial", SCardProtocol.T1, main, true, Metadata(Applet("ThirdPartyWallet")));

            Assert.Empty(_errors);
            Assert.False(_statuses.ForceSync);
            // photo stores first, then XML stores, then the third-party applet read with the main store ids
            var expected = new[] { 3, 1, 2 }.Select(id => Applet("SecurityCard").DataStores.Single(d => d.Id == id))
                .Append(Applet("ThirdPartyWallet").DataStores.Single(d => d.Id == 1))
                .Select(d => Convert.ToBase64String(d.Status));
            // Statuses come back as base64 text, which the expected sequence reproduces from each
            // store's raw status bytes.
            Assert.Equal(expected, _statuses.DataStoreStatuses.Select(s => s.DatastoreStatusRX));
        }

        [Fact]
        public void ReadAppletDataGivesXmlPhotosNameAndThirdPartyData()
        {
            _card = SimulatedReader.Insert();
            var main = Applet("SecurityCard");

            // Both third-party flags are true and two third-party applets are passed. Their
            // results come back in the order passed, so index 1 is SkillBank.
            _communicator.ReadAppletData(Reader, Metadata(main, 3), true, Metadata(Applet("ThirdPartyWallet")), true, Metadata(Applet("SkillBank")));

            Assert.Empty(_errors);
            Assert.Equal("SecurityCard", _appletData.AppletName);
            // XML stores come back as ASCII text, while the photo store comes back base64-encoded.
            Assert.Equal(new[] { 1, 2 }.Select(id => Encoding.ASCII.GetString(main.DataStores.Single(d => d.Id == id).Data)), _appletData.XMLs);
            Assert.Equal(Convert.ToBase64String(main.DataStores.Single(d => d.Id == 3).Data), _appletData.Photos.Single());
            Assert.Equal(new[] { "ThirdPartyWallet", "SkillBank" }, _appletData.ThirdPartyAppletsData.Select(a => a.AppletName));
            Assert.Equal(Encoding.ASCII.GetString(Applet("SkillBank").DataStores[0].Data), _appletData.ThirdPartyAppletsData[1].XMLs.Single());
            Assert.Empty(_appletData.AppletErrors);
        }

        [Fact]
        public void SendApdusReturnsTheCardsAnswers()
        {
            _card = SimulatedReader.Insert();
            // SELECT by AID: CLA 00, INS A4, P1 04, P2 00, then an Lc of 7, the AID and a trailing
            // Le of 0. The fixed Lc of 7 requires a seven-byte AID.
            var select = new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x07 }.Concat(Applet("SecurityCard").Aid).Append((byte)0).ToArray();
            var commands = new[] { select, new byte[] { 0x80, 0x24, 0x00, 0x00, 0x00 } }
                .Select(c => new SmartCardCommand { CommandEncoded = Convert.ToBase64String(c) }).ToList();

            _communicator.SendAPDUs(Reader, "serial", _card.Atr, commands);

            // Each answer is the hex of the response data followed by the status word. The select
            // returns a bare 9000, and the second command returns the applet name in ASCII
            // followed by 9000.
            Assert.Equal(new[] { "9000", Convert.ToHexString(Encoding.ASCII.GetBytes("SecurityCard")) + "9000" }, _commands.Commands.Select(c => c.ReturnCommandHex));
        }

        [Fact]
        public void ErrorPaths()
        {
            // no card in the reader
            _communicator.ReadCardData(Reader);
            // With no card in the reader, no card-data event fires and exactly one error is
            // reported.
            Assert.Null(_cardData);
            Assert.Equal("Could not read card data", _errors.Single());

            // the card's keys don't match the applet metadata: the card cryptogram check fails
            _errors.Clear();
            _card = SimulatedReader.Insert();
            var wrongKeys = Metadata(Applet("SecurityCard"), 3);
            // Putting the MAC key in as the session key makes the keys disagree with the card's.
            wrongKeys.SessionTDESKey = Applet("SecurityCard").MacKey;
            _communicator.ReadAppletData(Reader, wrongKeys);
            Assert.Contains("Unable to authenticate", _errors);
            // The applet-data event still fires after the failed authentication, with an empty XML
            // list, so _appletData is not null here.
            Assert.Empty(_appletData.XMLs);

            // a store the card does not hold answers its size command with an error status: it reads as empty
            _errors.Clear();
            var extraStore = Metadata(Applet("SecurityCard"), 3);
            // Store 9 is appended after the real XML stores, so its empty result comes last.
            extraStore.XMLDataStores.Add(new DataStoreMetadata { ID = 9, Length = 100 });
            _communicator.ReadAppletData(Reader, extraStore);
            Assert.Empty(_errors);
            Assert.Equal(new[] { 1, 2 }.Select(id => Encoding.ASCII.GetString(Applet("SecurityCard").DataStores.Single(d => d.Id == id).Data)).Append(""), _appletData.XMLs);

            // the card taken out: every command finds the reader disconnected and fails without a crash
            _errors.Clear();
            // The name is taken while the card is in, so the calls after the removal use it
            // without listing the readers again.
            var reader = Reader;
            SimulatedReader.Remove();
            _communicator.ReadCardData(reader);
            Assert.Null(_cardData);
            Assert.Equal("Could not select Card Manager", _errors.Last());
            _communicator.SendAPDUs(reader, "serial", _card.Atr, new List<SmartCardCommand> { new SmartCardCommand { CommandEncoded = Convert.ToBase64String(new byte[] { 0x80, 0x24, 0x00, 0x00, 0x00 }) } });
            // The result list still holds one entry for the one command, and that entry is null
            // because the command could not be sent.
            Assert.Null(_commands.Commands.Single());
        }

        [Fact]
        public void TripleDesDecryptGivesBackTheEncryptedText()
        {
            // A 24-byte key, as triple DES takes, and an eight-byte IV to match the DES block
            // size. The test checks only that encrypting and then decrypting gives back the same
            // text.
            var key = Convert.FromHexString("404142434445464748494A4B4C4D4E4F5051525354555657");
            var iv = new byte[8];

            var encrypted = TripleDESUtils.EncryptTextToMemory("Alex Morgan Jameson", key, iv);

            Assert.Equal("Alex Morgan Jameson", TripleDESUtils.DecryptTextFromMemory(encrypted, key, iv));
        }
    }
}
