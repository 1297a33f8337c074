using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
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

        [Fact]
        public async Task Init_RegistersTheInstanceAndSyncsSchemes()
        {
            var result = await CardServerFixture.InitSdk();

            Assert.True(result.Success, result.Error?.ErrorType + " " + result.Error?.Exception?.InnerException);
            Assert.Equal(VersionStatus.OK, result.Result.VersionStatus);
            Assert.Equal(120, result.Result.TimeDriftThresholdSeconds);
            var schemes = SmartcardClient.GetSchemeList().Result.SchemeInfoList.Select(s => s.SchemeId).OrderBy(s => s);
            Assert.Equal(new[] { "SITEPASS", "TRADES" }, schemes);
        }
    }
}
