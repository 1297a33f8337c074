/*
 * Drives SmartcardClient.ReadCardByQRCode against the shared CardServer stub. The QR codes come
 * from CardServerFixture.PhoneQRCode, which takes a member number and a code kind ("1", "2" or
 * "static"), or are built by hand. Each test needs the shared SDK to be initialised in
 * InitializeAsync. It then reads through Read and checks the result code, the decoded card blocks
 * and the member info. Tests that change the stub's scheme data put it back in a finally block,
 * because the fixture is shared by the whole "CardServer" collection.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CardServer;
using Newtonsoft.Json;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// SmartcardClient.ReadCardByQRCode with the codes members' phones show (stubs/CardServer).
    /// </summary>
    [Collection("CardServer")]
    public class SmartcardQrTests : IAsyncLifetime
    {
        /// <summary>
        /// The whole "CardServer" collection shares this fixture, so changes to its Data are seen
        /// by other tests. xUnit runs the tests of one collection one after another.
        /// </summary>
        private readonly CardServerFixture server;

        public SmartcardQrTests(CardServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// xUnit calls this before each test, on a fresh instance of the class. A failed SDK init
        /// fails the test here, before any read is made.
        /// </summary>
        public async Task InitializeAsync()
        {
            Assert.True((await server.InitSharedSdk()).Success);
        }

        public Task DisposeAsync() => Task.CompletedTask;

        /// <summary>
        /// Every read in this class uses the same reader name, location and a swipe time of now.
        /// The offline argument is passed straight through to ForceOfflineMode.
        /// </summary>
        private static Task<SmartcardClientResult<ReadCardByQRCodeResult>> Read(string code, bool offline = false)
        {
            return SmartcardClient.ReadCardByQRCode(new ReadCardByQRCodeParams
            {
                QRCodeString = code,
                CardReadInfo = new CardReadInfo { ReaderName = "tests", LocationName = "gate 1", SwipeDateTime = DateTime.UtcNow },
                ForceOfflineMode = offline,
            }, null);
        }

        /// <summary>
        /// Block 0 of the scheme holds Base64 of UTF-8 text. The tests search that text for tags
        /// such as &lt;Surname&gt;; block 1 holds the photo bytes.
        /// </summary>
        private static string PersonalData(CardData card) => Encoding.UTF8.GetString(Convert.FromBase64String(card.Scheme.DataBlocks[0].Data));

        [Fact]
        public async Task ReadCardByQRCode_V2Code_GivesTheMembersCard()
        {
            var result = await Read(await CardServerFixture.PhoneQRCode("M1001", "2"));

            Assert.Equal(enumQRCodeResult.SUCCESS, result.Result.ResultCode);
            var card = result.Result.CardData;
            Assert.Equal("TRADES", card.Scheme.Identifier);
            Assert.Contains("<Surname>Baker</Surname>", PersonalData(card));
            // Block 1 must equal, byte for byte, the photo the stub holds for member M1001.
            Assert.Equal(server.Data.MemberPhoto(server.Data.Member("M1001")), Convert.FromBase64String(card.Scheme.DataBlocks[1].Data));
            // Assert.Single also requires the card to carry exactly one integration before that
            // integration's first block is decoded.
            Assert.Contains("Site Safety Plus", Encoding.UTF8.GetString(Convert.FromBase64String(Assert.Single(card.Integrations).DataBlocks[0].Data)));
            Assert.Equal("Alan Baker", result.Result.QRCodeMemberInfo.FullName);
        }

        [Fact]
        public async Task ReadCardByQRCode_V1Code_GivesTheMembersCard()
        {
            var result = await Read(await CardServerFixture.PhoneQRCode("M1001", "1"));

            Assert.Equal(enumQRCodeResult.SUCCESS, result.Result.ResultCode);
            Assert.Contains("<RegNo>100123</RegNo>", PersonalData(result.Result.CardData));
        }

        [Fact]
        public async Task ReadCardByQRCode_StaticCode_GivesTheMembersCard()
        {
            var result = await Read(await CardServerFixture.PhoneQRCode("M2001", "static"));

            Assert.Equal(enumQRCodeResult.SUCCESS, result.Result.ResultCode);
            Assert.Equal("SITEPASS", result.Result.CardData.Scheme.Identifier);
            Assert.Contains("<Surname>Nowak</Surname>", PersonalData(result.Result.CardData));
        }

        #region Error paths

        [Fact]
        public async Task ReadCardByQRCode_CodeOlderThanExpiry_Expired()
        {
            // Stamps the code eleven minutes back. The read must then report QRCODE_EXPIRED and
            // return no card data.
            var result = await Read(await CardServerFixture.PhoneQRCode("M1001", "2", DateTime.UtcNow.AddMinutes(-11)));

            Assert.Equal(enumQRCodeResult.QRCODE_EXPIRED, result.Result.ResultCode);
            Assert.Null(result.Result.CardData);
        }

        [Fact]
        public async Task ReadCardByQRCode_TokenSignedWithAnotherKey_UnknownQRCode()
        {
            // A TRADES code whose read token is signed with the SITEPASS key.
            var keys = server.Data.Scheme("TRADES")["Keys"];
            var token = Guid.NewGuid().ToString();
            // In the payload, ts is Unix milliseconds as a string. st is the token followed by the
            // Base64 signature of the token's UTF-8 bytes, made with the SITEPASS SigningKey
            // instead of the TRADES one.
            var payload = JsonConvert.SerializeObject(new
            {
                ts = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
                cs = "TRADES",
                cn = "100123",
                us = "Alan Baker",
                st = token + Convert.ToBase64String(ServerCrypto.Sign((string)server.Data.Scheme("SITEPASS")["Keys"]["SigningKey"], Encoding.UTF8.GetBytes(token))),
                id = Guid.NewGuid().ToString(),
            });
            // The outer layer is encrypted with the correct TRADES QRKey and QRIV, so only the
            // signature inside the payload is wrong.
            var code = JsonConvert.SerializeObject(new { c = "TRADES", e = ServerCrypto.AesEncrypt(Convert.FromBase64String((string)keys["QRKey"]), Convert.FromBase64String((string)keys["QRIV"]), payload) });

            var result = await Read(code);

            // This case comes back in result.Error, not as a ResultCode on result.Result.
            Assert.Equal(SmartcardClientError.SmartcardClientErrorType.QRCODE_UNKNOWN, result.Error.ErrorType);
        }

        [Fact]
        public async Task ReadCardByQRCode_BlockedMember_ServerRejected()
        {
            var result = await Read(await CardServerFixture.PhoneQRCode("M1002", "2"));

            Assert.Equal(enumQRCodeResult.SERVER_REJECTED, result.Result.ResultCode);
            Assert.Null(result.Result.CardData);
        }

        [Fact]
        public async Task ReadCardByQRCode_CardDataUnderAKeyTheSdkLacks_ServiceError()
        {
            // The service's payload key changed after the SDK cached the scheme's keys.
            var keys = server.Data.Scheme("TRADES")["Keys"];
            // keys is the stub's live scheme data, so replacing PayloadKey below changes what the
            // server uses for this read.
            var payloadKey = keys["PayloadKey"];
            keys["PayloadKey"] = Convert.ToBase64String(new byte[32]);
            try
            {
                var result = await Read(await CardServerFixture.PhoneQRCode("M1001", "2"));

                Assert.Equal(enumQRCodeResult.SERVICE_ERROR, result.Result.ResultCode);
                Assert.Null(result.Result.CardData);
            }
            finally
            {
                // Restores the key so that later tests in the collection can read M1001 normally.
                keys["PayloadKey"] = payloadKey;
            }
        }

        [Fact]
        public async Task ReadCardByQRCode_ForceOfflineMode_OfflineWithMemberInfo()
        {
            // Both a V2 phone code and a static code give OFFLINE. For the V2 code the member info
            // still carries scheme number 100123, but CardData stays null.
            var dalradex = await Read(await CardServerFixture.PhoneQRCode("M1001", "2"), true);
            var printed = await Read(await CardServerFixture.PhoneQRCode("M2001", "static"), true);

            Assert.Equal(enumQRCodeResult.OFFLINE, dalradex.Result.ResultCode);
            Assert.Equal("100123", dalradex.Result.QRCodeMemberInfo.SchemeNumber);
            Assert.Null(dalradex.Result.CardData);
            Assert.Equal(enumQRCodeResult.OFFLINE, printed.Result.ResultCode);
        }

        #endregion
    }
}
