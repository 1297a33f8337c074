/*
 * Drives the SDK's card operations through its static client over the simulated reader, against
 * the fixture's in-process card server. Each test inits the SDK on the shared storage folder,
 * loads a card file into the reader and connects a PC/SC reader object. It then calls validate,
 * read or fake-read and checks the result against the server's member data or the card file's own
 * stores. Tests that change server data or a card file restore it in finally blocks. Dispose
 * empties the reader for the next test of the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using PCSC;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The SDK's card reads through SmartcardClient over the simulated reader (stubs/PCSC, card
    /// files in cards/) against stubs/CardServer. The card of card.json is member M1001's TRADES card.
    /// </summary>
    [Collection("CardServer")]
    public class SmartcardNfcTests : IDisposable
    {
        private readonly CardServerFixture server;
        /// <summary>
        /// Collects each progress status a read reports, so tests can check which card operations
        /// ran.
        /// </summary>
        private readonly List<string> progress = new List<string>();

        public SmartcardNfcTests(CardServerFixture server)
        {
            this.server = server;
        }

        public void Dispose()
        {
            SimulatedReader.Remove();
        }

        /// <summary>
        /// Card data blocks arrive as base64 of UTF-8 text.
        /// </summary>
        private static string Text(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

        /// <summary>Inits the SDK, puts the card file's card in the reader and connects to it.</summary>
        private async Task<SCardReader> Connect(string cardFile = "card.json")
        {
            // Init must succeed before any card call. On the shared folder, later inits reuse the
            // first registration.
            Assert.True((await server.InitSharedSdk()).Success);
            SimulatedReader.Insert(Path.Combine(AppContext.BaseDirectory, "cards", cardFile));
            // A system-scope context connected in shared mode with any protocol. The SDK then
            // talks to the card through this reader handle.
            var reader = new SCardReader(ContextFactory.Instance.Establish(SCardScope.System));
            Assert.Equal(SCardError.Success, reader.Connect(SimulatedReader.ReaderName, SCardShareMode.Shared, SCardProtocol.Any));
            return reader;
        }

        private void AssertMemberCard(CardData data, string memberId)
        {
            // Expected values come from the server: the member's scheme identifier, and block 0
            // must equal the XML the server builds for that member.
            var member = server.Data.Member(memberId);
            Assert.Equal((string)member["Scheme"], data.Scheme.Identifier);
            Assert.Equal(server.Data.MemberXml(member), Text(data.Scheme.DataBlocks.Single(b => b.Index == 0).Data));
        }

        [Fact]
        public async Task ValidateCard_GivesTheSchemeAppletAndCplc()
        {
            var reader = await Connect();

            var result = await SmartcardClient.ValidateCard(reader);

            Assert.True(result.Success, result.Error?.ErrorType.ToString());
            Assert.True(result.Result.IsValid);
            Assert.Equal("f04341524453010001", result.Result.AID);
            // The CPLC comes back wrapped in its 9F 7F tag and a length byte of 0x2A (42), which
            // must match the card's CPLC length.
            Assert.Equal(new byte[] { 0x9F, 0x7F, 0x2A }.Concat(SimulatedReader.Card.Cplc), result.Result.CPLC);
            Assert.NotEmpty(result.Result.AppletCheckSums);
        }

        [Fact]
        public async Task GetValidatedCardData_GivesTheMembersCardData()
        {
            var validated = await SmartcardClient.ValidateCard(await Connect());

            // This takes the result of ValidateCard, so validation must run first on the same
            // connected card.
            var result = await SmartcardClient.GetValidatedCardData(validated.Result);

            Assert.True(result.Success, result.Error?.ErrorType.ToString());
            AssertMemberCard(result.Result.CardData, "M1001");
        }

        [Fact]
        public async Task ReadCard_SyncsThroughTheCardAndGivesTheMembersCardData()
        {
            var reader = await Connect();

            // SYNC runs the server's card-sync conversation through the card. Progress must then
            // include the server's CPLC read step.
            var result = await SmartcardClient.ReadCard(reader, SmartcardClient.SyncOptions.SYNC, p => progress.Add(p.Status));

            Assert.True(result.Success, result.Error?.ErrorType.ToString());
            Assert.True(result.Result.CardSynced);
            Assert.Contains(CardServer.CardSync.ReadCplcOperation, progress);
            AssertMemberCard(result.Result.CardData, "M1001");
        }

        [Fact]
        public async Task ReadCard_NoSync_ReadsTheCardWithTheSchemesScript()
        {
            var reader = await Connect();

            var result = await SmartcardClient.ReadCard(reader, SmartcardClient.SyncOptions.NO_SYNC);

            Assert.True(result.Success, result.Error?.ErrorType.ToString());
            Assert.False(result.Result.CardSynced);
            // Without sync, the blocks are the card's own store bytes: block 0 and block 1 equal
            // stores 0 and 1 of the card's TradesCard applet.
            var stores = SimulatedReader.Card.Applets.Single(a => a.Name == "TradesCard").DataStores;
            Assert.Equal("TRADES", result.Result.CardData.Scheme.Identifier);
            Assert.Equal(stores[0].Data, Convert.FromBase64String(result.Result.CardData.Scheme.DataBlocks.Single(b => b.Index == 0).Data));
            Assert.Equal(stores[1].Data, Convert.FromBase64String(result.Result.CardData.Scheme.DataBlocks.Single(b => b.Index == 1).Data));
        }

        #region Raw reads of cards and configurations the scripts don't expect

        [Fact]
        public async Task ReadCard_NoSync_IntegrationWithoutReadCardScript_IsSkipped()
        {
            var reader = await Connect();
            // The integration record is edited in place on the running server. Its original values
            // are kept here so the finally block can put them back.
            var ctb = server.Data.Integration("CTB");
            var updated = (DateTime)ctb["DateLastUpdated"];
            var hardwareTypes = ctb["HardwareTypes"];
            try
            {
                // CTB also goes on the card, with JCOP metadata that has no ReadCard script
                ctb["HardwareTypes"] = new JArray(hardwareTypes.Concat(new[] { new JObject { ["Identifier"] = "JCOP", ["Name"] = "Card applet" } }));
                ctb["JCOPMetadata"] = new JObject { ["Applications"] = new JArray(), ["Scripts"] = new JArray() };
                // A later DateLastUpdated makes the next UpdateSchemeConfig fetch the changed
                // integration.
                ctb["DateLastUpdated"] = updated.AddDays(1);
                await SmartcardClient.UpdateSchemeConfig(null);

                var result = await SmartcardClient.ReadCard(reader, SmartcardClient.SyncOptions.NO_SYNC);

                Assert.True(result.Success, result.Error?.ErrorType.ToString());
                Assert.Equal("TRADES", result.Result.CardData.Scheme.Identifier);
            }
            finally
            {
                ctb["HardwareTypes"] = hardwareTypes;
                ctb.Remove("JCOPMetadata");
                // The restore also needs a later date, so that the sync fetches the original
                // config. The server's date is then set back without another sync.
                ctb["DateLastUpdated"] = updated.AddDays(2);
                await SmartcardClient.UpdateSchemeConfig(null);
                ctb["DateLastUpdated"] = updated;
            }
        }

        [Fact]
        public async Task ReadCard_NoSync_SchemeTokenWithoutTerminator_ReadErrorNotACrash()
        {
            var cardFile = Path.Combine(Path.GetTempPath(), "card-" + Guid.NewGuid().ToString("N") + ".json");
            // The edited copy of the card file lacks that query parameter. It lives in the temp
            // folder and is deleted in finally.
            File.WriteAllText(cardFile, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cards", "card.json")).Replace("&f_schemes=TRADES", ""));
            try
            {
                var result = await SmartcardClient.ReadCard(await Connect(cardFile), SmartcardClient.SyncOptions.NO_SYNC);

                // The read reports READ_CARD_ERROR with no card data instead of throwing.
                Assert.Equal(SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, result.Error.ErrorType);
                Assert.Null(result.Result.CardData);
            }
            finally
            {
                File.Delete(cardFile);
            }
        }

        #endregion

        [Fact]
        public async Task FakeReadCard_RunsTheConversationWithoutAReader()
        {
            Assert.True((await server.InitSharedSdk()).Success);

            // No reader is connected; the fake read runs the conversation on canned card answers.
            var result = await SmartcardClient.FakeReadCard("F04341524453010001", p => progress.Add(p.Status));

            // the fake card's canned answers identify no member of the service
            Assert.Equal(CardSyncException.enumCardSyncErrorReasonCode.UNKNOWN_CARD, ((CardSyncException)result.Error.Exception).CardSyncErrorCode);
            Assert.Contains(CardServer.CardSync.ReadCplcOperation, progress);
            // Progress lists each APDU sent as spaced hex after "send: ". This one is GET DATA for
            // tag 9F7F, the CPLC.
            Assert.Contains("send: 80 CA 9F 7F 00", progress);
            Assert.False(result.Result.CardSynced);
            Assert.Null(result.Result.CardData);
        }

        [Fact]
        public async Task ErrorPaths()
        {
            // a card with none of the schemes' applets
            var validate = await SmartcardClient.ValidateCard(await Connect("no-scheme-applet.json"));
            // Validation alone already reports a card that holds none of the schemes' applets.
            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_CARD, validate.Error.ErrorType);

            // a card of a scheme's applet that the service does not know
            var read = await SmartcardClient.ReadCard(await Connect("unknown-card.json"), SmartcardClient.SyncOptions.SYNC);
            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, read.Error.ErrorType);
            // The underlying exception is a CardSyncException carrying the UNKNOWN_CARD reason,
            // the same reason FakeReadCard gets.
            Assert.Equal(CardSyncException.enumCardSyncErrorReasonCode.UNKNOWN_CARD, ((CardSyncException)read.Error.Exception).CardSyncErrorCode);
            Assert.Null(read.Result.CardData);

            // a reader whose card was taken out
            var reader = await Connect();
            // Removing the card after connecting leaves a handle to an empty reader, and
            // validation then reports READ_CARD_ERROR.
            SimulatedReader.Remove();
            validate = await SmartcardClient.ValidateCard(reader);
            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.READ_CARD_ERROR, validate.Error.ErrorType);
        }
    }
}
