/*
 * Checks the SDK's server-facing operations against the fixture's in-process card server: init and
 * registration, status, scheme sync, member and integration search, and card rendering. Most tests
 * init on the shared storage folder and reuse its registration. The init tests use fresh folders,
 * so they can compare the server's instance count before and after. Tests that change server data
 * restore it and resync in finally blocks, because later tests read the same server data and the
 * same static client state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using OBMETRO.SmartcardSDK.Public;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The SDK's online jobs through SmartcardClient against stubs/CardServer.
    /// </summary>
    [Collection("CardServer")]
    public class SmartcardOnlineTests
    {
        private readonly CardServerFixture server;

        public SmartcardOnlineTests(CardServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Decodes a base64 data block to UTF-8 text.
        /// </summary>
        private static string Text(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

        [Fact]
        public async Task Init_RegistersTheInstanceAndSyncsSchemes()
        {
            // InitSdk without a folder uses a new storage folder, so it registers one new instance
            // and the count grows by exactly one.
            var instances = server.Data.Instances.Count;

            var result = await CardServerFixture.InitSdk();

            Assert.True(result.Success, result.Error?.ErrorType.ToString());
            Assert.Equal(VersionStatus.OK, result.Result.VersionStatus);
            Assert.Equal(120, result.Result.TimeDriftThresholdSeconds);
            Assert.Equal(instances + 1, server.Data.Instances.Count);
            var list = SmartcardClient.GetSchemeList().Result;
            // The scheme ids are sorted before comparing, so the test does not depend on the order
            // the list comes in.
            Assert.Equal(new[] { "SITEPASS", "TRADES" }, list.SchemeInfoList.Select(s => s.SchemeId).OrderBy(s => s));
            Assert.Equal("CTB", Assert.Single(list.IntegrationInfoList).IntegrationId);
            Assert.Equal(4, list.ImageLibraryCount);
        }

        [Fact]
        public async Task GetStatus_BothServicesAnswer_Good()
        {
            await server.InitSharedSdk();

            // The GOOD status here needs both services the fixture hosts to answer.
            var status = await SmartcardClient.GetStatus(null);

            Assert.Equal(ConnectionStatus.GOOD, status.Result.ConnectionStatus);
            Assert.True(status.Result.Initialised);
        }

        [Fact]
        public async Task GetScheme_GivesTheSyncedScheme()
        {
            await server.InitSharedSdk();

            // GetScheme is not awaited, so the scheme must already have been synced by the init
            // above.
            var scheme = SmartcardClient.GetScheme("TRADES");

            Assert.True(scheme.Success);
            Assert.Equal("Trades Skills Card", scheme.Result.SchemeInfo.SchemeName);
            Assert.Equal(10, scheme.Result.SchemeInfo.RenderItemCount);
            Assert.True(scheme.Result.SchemeInfo.IsSearchable);
        }

        [Fact]
        public async Task UpdateSchemeConfig_SchemeRemovedOnServer_IsRemovedLocally()
        {
            await server.InitSharedSdk();
            var sitePass = server.Data.Scheme("SITEPASS");
            // Removing the scheme from the server's list makes the next sync drop it locally.
            server.Data.Schemes.Remove(sitePass);
            try
            {
                var update = await SmartcardClient.UpdateSchemeConfig(null);

                Assert.True(update.Success);
                Assert.Equal(SmartcardClientError.SmartcardClientErrorType.READ_CARD_UNKNOWN_SCHEME, SmartcardClient.GetScheme("SITEPASS").Error.ErrorType);
                Assert.True(SmartcardClient.GetScheme("TRADES").Success);
            }
            finally
            {
                // The scheme is put back in finally. The resync that follows runs outside the try
                // and asserts that SITEPASS is available locally again for later tests.
                server.Data.Schemes.Add(sitePass);
            }
            await SmartcardClient.UpdateSchemeConfig(null);
            Assert.True(SmartcardClient.GetScheme("SITEPASS").Success);
        }

        [Fact]
        public async Task UpdateSchemeConfig_UpdateOfCachedSchemeFailed_IsFetchedAtTheNextSync()
        {
            await server.InitSharedSdk();
            var trades = server.Data.Scheme("TRADES");
            var updated = (DateTime)trades["DateLastUpdated"];
            var layout = server.Data.RenderLayouts["TRADES"];
            try
            {
                // an update whose render config can't be read, then the same update mended
                trades["DateLastUpdated"] = updated.AddDays(1);
                // new JArray(1) gives [1] in place of the layout. The sync cannot read that as a
                // render config, so this update of TRADES fails.
                server.Data.RenderLayouts["TRADES"] = new JArray(1);
                await SmartcardClient.UpdateSchemeConfig(null);
                // The mended layout keeps the first nine items and the same DateLastUpdated.
                // RenderItemCount 9 and no LastSyncErrorCode show that the failed update was
                // fetched again.
                server.Data.RenderLayouts["TRADES"] = new JArray(layout.Take(9));
                await SmartcardClient.UpdateSchemeConfig(null);

                var scheme = SmartcardClient.GetScheme("TRADES").Result.SchemeInfo;
                Assert.Equal(9, scheme.RenderItemCount);
                Assert.Null(scheme.LastSyncErrorCode);
            }
            finally
            {
                server.Data.RenderLayouts["TRADES"] = layout;
                // The restore again uses a later date, so the sync fetches the original layout.
                // The server's date is then set back.
                trades["DateLastUpdated"] = updated.AddDays(2);
                await SmartcardClient.UpdateSchemeConfig(null);
                trades["DateLastUpdated"] = updated;
            }
        }

        [Fact]
        public async Task CardSearch_MatchesMembersByFields()
        {
            await server.InitSharedSdk();

            var found = await SmartcardClient.CardSearch(new CardSearchParams
            {
                CardSchemes = new List<string> { "TRADES", "SITEPASS" },
                SearchFields = new Dictionary<string, string> { { "Surname", "baker" }, { "MemberType", "Electrician" } },
            }, null);
            var none = await SmartcardClient.CardSearch(new CardSearchParams
            {
                CardSchemes = new List<string> { "SITEPASS" },
                SearchFields = new Dictionary<string, string> { { "Surname", "Baker" } },
            }, null);

            // Assert.Single both checks that there is exactly one result and returns it.
            var card = Assert.Single(found.Result.SearchResults);
            Assert.Equal("TRADES", card.Scheme.Identifier);
            Assert.Contains("<RegNo>100123</RegNo>", Text(card.Scheme.DataBlocks[0].Data));
            Assert.Empty(none.Result.SearchResults);
        }

        [Fact]
        public async Task CardIntegrationSearch_GivesTheMembersCourseResults()
        {
            await server.InitSharedSdk();

            var result = await SmartcardClient.CardIntegrationSearch(new CardIntegrationSearchParams
            {
                CardSchemeId = "TRADES",
                IntegrationId = "CTB",
                SearchFields = new Dictionary<string, string> { { "RegNo", "100123" }, { "ID", "CARD-7781" } },
            }, null);

            // The two search fields pick one member's record. The result holds a single CTB
            // integration whose first block contains pipe-separated text.
            var ctb = Assert.Single(result.Result.SearchResult.Integrations);
            Assert.Equal("CTB", ctb.Identifier);
            Assert.Contains("Working at Height|Passed", Text(ctb.DataBlocks[0].Data));
        }

        [Fact]
        public async Task RenderCard_DrawsFrontAndBackPngs()
        {
            await server.InitSharedSdk();
            var fields = new Dictionary<string, string> { { "fullname", "Mr Alan Baker" }, { "regno", "100123" }, { "employer", "Northgate Electrical Ltd" } };

            // RenderCard is synchronous. It draws from the scheme's synced render layout and the
            // given field map.
            var result = SmartcardClient.RenderCard(new RenderCardParams { SchemeId = "TRADES", RenderCardDataMap = fields }, null);

            Assert.True(result.Success);
            foreach (var png in new[] { result.Result.CardFront, result.Result.CardBack })
            {
                // Checks the first four bytes of the PNG signature. It then reads the big-endian
                // width from bytes 16–19, inside the IHDR chunk, which must be 506.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
                Assert.Equal(506, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            }
        }

        #region Init branches

        [Fact]
        public async Task Init_SecondStartWithSameStorage_ReusesTheRegistration()
        {
            // A fresh folder: the first init registers, and the second init on the same folder
            // finds the stored registration and adds no instance.
            var storage = CardServerFixture.NewStorageFolder();
            await CardServerFixture.InitSdk(storage);
            var instances = server.Data.Instances.Count;

            var again = await CardServerFixture.InitSdk(storage);

            Assert.True(again.Success);
            Assert.Equal(instances, server.Data.Instances.Count);
        }

        [Fact]
        public async Task Init_ChangedAppVersion_UpdatesTheRegistration()
        {
            var storage = CardServerFixture.NewStorageFolder();
            // 1.1.0 is above the required 1.0.0, so the first init succeeds, but it gives
            // SHOULD_UPGRADE while 1.2.0 gives OK.
            var first = await CardServerFixture.InitSdk(storage, CardServerFixture.Params("1.1.0"));
            var instances = server.Data.Instances.Count;

            var updated = await CardServerFixture.InitSdk(storage, CardServerFixture.Params("1.2.0"));

            Assert.Equal(VersionStatus.SHOULD_UPGRADE, first.Result.VersionStatus);
            Assert.Equal(VersionStatus.OK, updated.Result.VersionStatus);
            Assert.Equal(instances, server.Data.Instances.Count);
            // The existing instance is updated in place: its version is now 1.2.0 and its update
            // time is after its registration time.
            Assert.Contains(server.Data.Instances.Values, i => i.FriendlyName == "Security tests" && i.Version == "1.2.0" && i.UpdatedUtc > i.RegisteredUtc);
        }

        [Fact]
        public async Task Init_ServerDownWithCachedSchemes_StartsOffline()
        {
            var storage = CardServerFixture.NewStorageFolder();
            await CardServerFixture.InitSdk(storage);
            // Stopping keeps the server's data and registrations. StartServer in finally brings
            // the server back for the rest of the collection.
            await server.StopServer();
            try
            {
                // With cached schemes, the init succeeds offline with a null result, and both
                // cached schemes stay listed. A fresh folder has nothing cached, so its init fails
                // with OFFLINE.
                var offline = await CardServerFixture.InitSdk(storage);
                var schemes = SmartcardClient.GetSchemeList().Result.SchemeInfoList.Count;
                var fresh = await CardServerFixture.InitSdk();

                Assert.True(offline.Success, offline.Error?.ErrorType + " " + offline.Error?.Exception?.InnerException);
                Assert.Null(offline.Result);
                Assert.Equal(2, schemes);
                Assert.Equal(SmartcardClientError.SmartcardClientErrorType.OFFLINE, fresh.Error.ErrorType);
            }
            finally
            {
                await server.StartServer();
            }
        }

        [Fact]
        public async Task Init_BadParameters_MissingOrBadParameters()
        {
            var badVersion = CardServerFixture.Params("one.two");
            var noKey = CardServerFixture.Params();
            // A one-space key is rejected in the same way as a version that is not numeric.
            noKey.ApiKey = " ";

            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, (await CardServerFixture.InitSdk(null, badVersion)).Error.ErrorType);
            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.MISSING_OR_BAD_PARAMETERS, (await CardServerFixture.InitSdk(null, noKey)).Error.ErrorType);
        }

        [Fact]
        public async Task Init_VersionBelowRequired_MustUpgrade()
        {
            var result = await CardServerFixture.InitSdk(null, CardServerFixture.Params("0.9.5"));

            // 0.9.5 is below the required 1.0.0. The error comes with a result that still carries
            // MUST_UPGRADE and the required version.
            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.INIT_APP_VERSION_IS_OUT_OF_DATE, result.Error.ErrorType);
            Assert.Equal(VersionStatus.MUST_UPGRADE, result.Result.VersionStatus);
            Assert.Equal("1.0.0", result.Result.RequiredAppVersion);
        }

        [Fact]
        public async Task Init_InstanceUnknownToServer_Unauthorised()
        {
            var storage = CardServerFixture.NewStorageFolder();
            await CardServerFixture.InitSdk(storage);
            // Tests of the collection run one at a time, so the latest registration is the one
            // this folder's init just made. Removing it leaves the stored registration unknown to
            // the server.
            var newest = server.Data.Instances.Values.OrderBy(i => i.RegisteredUtc).Last();
            server.Data.Instances.TryRemove(newest.Identifier, out _);

            var result = await CardServerFixture.InitSdk(storage);

            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.UNAUTHORISED, result.Error.ErrorType);
        }

        #endregion
    }
}
