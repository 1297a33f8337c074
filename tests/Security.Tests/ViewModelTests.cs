/*
 * Exercises the desktop view models SettingsPageViewModel and CITBViewModel on top of the SDK,
 * which is initialised against the shared CardServer stub. The settings tests show that Init lists
 * only what the SDK's local storage holds, while UpdateSchemes syncs with the server before it
 * reloads. The CITB test feeds a real integration search result into LoadCourseList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalleTec.ViewModels.Windows;
using OBMETRO.SmartcardSDK.Public;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The desktop program's view models (008) over the SDK against stubs/CardServer.
    /// </summary>
    [Collection("CardServer")]
    public class ViewModelTests
    {
        private readonly CardServerFixture server;

        public ViewModelTests(CardServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task SettingsInit_LoadsSchemesAndIntegrationsOfLocalStorage()
        {
            // Each test here initialises the SDK itself, because this class has no IAsyncLifetime
            // hook.
            await server.InitSharedSdk();
            var viewModel = new SettingsPageViewModel();

            await viewModel.Init();

            // The ids are sorted before the comparison, so the order in which storage returns them
            // does not matter.
            Assert.Equal(new[] { "SITEPASS", "TRADES" }, viewModel.SchemeInfoList.Select(s => s.SchemeId).OrderBy(s => s));
            Assert.Equal("Course and Test Bureau", Assert.Single(viewModel.IntegrationInfoList).IntegrationName);
        }

        [Fact]
        public async Task SettingsUpdateSchemes_SyncsWithServerThenReloads()
        {
            await server.InitSharedSdk();
            var viewModel = new SettingsPageViewModel();
            var sitePass = server.Data.Scheme("SITEPASS");
            // Removes SITEPASS from the stub's scheme list only. The SDK's local copy stays as it
            // is until a sync.
            server.Data.Schemes.Remove(sitePass);
            try
            {
                // Init reads the local storage only: the scheme removed on the server is still listed.
                await viewModel.Init();
                Assert.Contains(viewModel.SchemeInfoList, s => s.SchemeId == "SITEPASS");

                await viewModel.UpdateSchemes();

                Assert.Equal("TRADES", Assert.Single(viewModel.SchemeInfoList).SchemeId);
            }
            finally
            {
                server.Data.Schemes.Add(sitePass);
                // Puts SITEPASS back and resyncs the SDK, so that the shared local storage lists
                // it again for the other tests in the collection.
                await SmartcardClient.UpdateSchemeConfig(null);
            }
        }

        [Fact]
        public async Task CitbLoadCourseList_TurnsTheCtbCourseResultsIntoCourses()
        {
            await server.InitSharedSdk();
            // Searches the CTB integration with the member's RegNo and card ID. The first data
            // block of the first integration is Base64 UTF-8 text, which LoadCourseList parses.
            var search = await SmartcardClient.CardIntegrationSearch(new CardIntegrationSearchParams
            {
                CardSchemeId = "TRADES",
                IntegrationId = "CTB",
                SearchFields = new Dictionary<string, string> { { "RegNo", "100123" }, { "ID", "CARD-7781" } },
            }, null);
            var text = Encoding.UTF8.GetString(Convert.FromBase64String(search.Result.SearchResult.Integrations[0].DataBlocks[0].Data));
            var viewModel = new CITBViewModel();

            viewModel.LoadCourseList(text);

            Assert.Equal(new[] { "Working at Height", "Site Safety Plus", "First Aid at Work" }, viewModel.CourseList.Select(c => c.CourseName));
            Assert.Equal(new[] { "Passed", "Passed", "Failed" }, viewModel.CourseList.Select(c => c.Results));
            // The date is kept as the text the search result carries.
            Assert.Equal("19/08/2026", viewModel.CourseList[2].Date);

            // A later card's shorter list replaces the earlier one; ClearCourseList empties it.
            viewModel.LoadCourseList("Course|Result|Date\r\nGas Safety|Passed|04/02/2025\r\n");
            Assert.Equal("Gas Safety", Assert.Single(viewModel.CourseList).CourseName);
            viewModel.ClearCourseList();
            Assert.Empty(viewModel.CourseList);
        }
    }
}
