/*
 * Checks SDK building blocks directly, with no server involved. It compares the six-digit,
 * five-second TOTP against an HMAC-SHA1 worked out by hand, round-trips AES and RSA through
 * CryptoHelper, and tests the ToBase36String byte-array extension and LocalStorage persistence.
 * Each test builds its own inputs. The storage test writes to a fresh temporary folder, opens a
 * second LocalStorage on the same file to show that values survive, and removes the folder
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using OBMETRO.SmartcardSDK.Crypto;
using OBMETRO.SmartcardSDK.Extensions;
using OBMETRO.SmartcardSDK.Services.Storage;
using OBMETRO.SmartcardSDK.Services.Storage.Models;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Rules of the smart-card SDK (006) that its jobs rest on: the registration one-time code,
    /// the AES and RSA helpers, and the local store.
    /// </summary>
    public class SmartcardSdkRulesTests
    {
        /// <summary>
        /// Test-only HMAC key, decoded once and shared by code generation and validation.
        /// </summary>
        private static readonly byte[] ApiKey = Convert.FromBase64String("c2FffgA4GFWkkS8tHGfkKg2yCSUag5Gv");
        private const string AppName = "CalleTec.Security";

        [Fact]
        public void RegistrationCode_IsHmacSha1OfStepAndAppName_AndValidatesOnlyWithinTheWindow()
        {
            // A time at the start of a 5-second step (1767323045 s since 1970 is a multiple of 5)
            var serverTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // Generate takes the key, the time and the app name; the app name is mixed into the
            // HMAC input, as the hand computation below shows.
            var code = new TOTP(6, 5).Generate(ApiKey, serverTime, AppName);

            // The code the server computes: HMAC-SHA1(api key, big-endian step counter + ASCII app name)
            long counter = (long)(serverTime - DateTime.UnixEpoch).TotalSeconds / 5;
            // For the test's time, 1767323045 s / 5 gives counter 353464609. HostToNetworkOrder
            // followed by GetBytes lays the counter's eight bytes out big-endian on a
            // little-endian host, and the app name's ASCII bytes are appended after them.
            var hash = new HMACSHA1(ApiKey).ComputeHash(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(counter)).Concat(Encoding.ASCII.GetBytes(AppName)).ToArray());
            // SHA-1 gives 20 bytes. The low four bits of the last byte pick an offset from 0 to
            // 15, so offset + 3 is at most 18 and stays in range.
            int offset = hash[19] & 0xF;
            // The four bytes from the offset form a big-endian integer, and the 0x7F mask drops
            // its sign bit. % 1000000 then keeps six digits.
            int expected = (((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3]) % 1000000;
            Assert.Equal(expected, code);

            var validator = new TOTP(6, 5);
            // With window 0 only the same step counts. At 4.9 s later it is still step 353464609;
            // at 5 s later it is the next step, so validation fails.
            Assert.True(validator.Validate(code, ApiKey, 0, serverTime.AddSeconds(4.9), AppName));
            Assert.False(validator.Validate(code, ApiKey, 0, serverTime.AddSeconds(5), AppName));
            // Window 1 also accepts one step either side (+5 s and -1 s) but not two steps on (+10
            // s). A different app name changes the HMAC input, so validation fails.
            Assert.True(validator.Validate(code, ApiKey, 1, serverTime.AddSeconds(5), AppName));
            Assert.True(validator.Validate(code, ApiKey, 1, serverTime.AddSeconds(-1), AppName));
            Assert.False(validator.Validate(code, ApiKey, 1, serverTime.AddSeconds(10), AppName));
            Assert.False(validator.Validate(code, ApiKey, 1, serverTime, "Other.App"));
        }

        [Fact]
        public void Aes_RoundTripsWithRandomIvKey()
        {
            var key = RandomNumberGenerator.GetBytes(32);
            // The UTF-8 bytes of the random string serve as the IV; the test checks that the
            // string is 16 characters long.
            var ivKey = CryptoHelper.GetRandomString(16);
            Assert.Equal(16, ivKey.Length);
            var iv = Encoding.UTF8.GetBytes(ivKey);
            var text = "{\"cs\":\"SITEPASS\",\"cn\":\"M1001\"}";

            var encrypted = CryptoHelper.EncryptAndEncode(key, iv, text);

            Assert.NotEqual(text, encrypted);
            // Both decrypt helpers must be able to read the same EncryptAndEncode output.
            Assert.Equal(text, CryptoHelper.DecodeAndDecrypt(key, iv, encrypted));
            Assert.Equal(text, CryptoHelper.DecryptAndDecode(key, iv, encrypted));
        }

        [Fact]
        public void Rsa_KeyPairDecryptsWhatIsEncryptedToItsPublishedKey_AndSignaturesVerify()
        {
            // Produces a Base64 public key and a JSON private key. GetRSAPublicKey must derive the
            // same public key from that JSON.
            CryptoHelper.GenerateRSAKeyPair(2048, out var publicKey, out var privateKeyJson);
            Assert.Equal(publicKey, CryptoHelper.GetRSAPublicKey(privateKeyJson));

            // The server encrypts key material to the Base64 SubjectPublicKeyInfo it was sent
            var secret = RandomNumberGenerator.GetBytes(57);
            byte[] encrypted;
            using (var server = RSA.Create())
            {
                server.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                // PKCS#1 v1.5 padding with a 2048-bit key takes up to 245 bytes, so the 57-byte
                // secret fits in one block.
                encrypted = server.Encrypt(secret, RSAEncryptionPadding.Pkcs1);
            }
            Assert.Equal(secret, CryptoHelper.RSADecryptData(encrypted, privateKeyJson));
            Assert.Equal(secret, CryptoHelper.RSADecryptData(CryptoHelper.RSAEncryptData(secret, privateKeyJson), privateKeyJson));

            var data = Encoding.UTF8.GetBytes("3f2504e0-4f89-11d3-9a0c-0305e82c3301");
            var signature = CryptoHelper.SignData(data, privateKeyJson);
            Assert.True(CryptoHelper.VerifySignature(data, signature, privateKeyJson));
            var parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<RSAParametersSerializable>(privateKeyJson).RSAParameters;
            // The signature must also verify with only the modulus and exponent taken from the
            // private-key JSON.
            Assert.True(CryptoHelper.VerifySignature(data, signature, parameters.Modulus, parameters.Exponent));
            // Flipping one bit of the data must make the verification fail.
            data[0] ^= 1;
            Assert.False(CryptoHelper.VerifySignature(data, signature, parameters.Modulus, parameters.Exponent));
        }

        [Fact]
        public void ToBase36String_LeavesTheArrayAsItWas()
        {
            // 0x010203 is 66051 = 1×46656 + 14×1296 + 34×36 + 27. Its base-36 digits are 1, e, y
            // and r, which gives "1eyr".
            var id = new byte[] { 1, 2, 3 };

            // 0x010203 read with the first byte most significant
            Assert.Equal("1eyr", id.ToBase36String());
            // A second call must give the same string and the array must keep its byte order, so
            // the extension leaves its input unchanged.
            Assert.Equal("1eyr", id.ToBase36String());
            Assert.Equal(new byte[] { 1, 2, 3 }, id);
        }

        [Fact]
        public void LocalStorage_KeepsAndDeletesSchemesAndConfigValuesAcrossReopen()
        {
            // A GUID-named folder keeps each run's store apart. The finally block deletes the
            // folder together with all its files.
            var folder = Path.Combine(Path.GetTempPath(), "sdk-store-" + Guid.NewGuid().ToString("N"));
            var updated = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            try
            {
                var storage = new LocalStorage(folder, "api-key-.db");
                storage.SetConfigValue(LocalStorage.ConfigKey.APPINSTANCEID, "instance-1");
                // Setting the same key twice keeps only the last value.
                storage.SetConfigValue(LocalStorage.ConfigKey.APPINSTANCEID, "instance-2");
                storage.SetConfigValue(LocalStorage.ConfigKey.SCHEMES_DATELASTUPDATED, updated);
                // Per-scheme settings put the scheme id in front of the ConfigKey name. This one
                // is deleted right after it is set.
                storage.SetConfigValue("S2" + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE, "SERVER_ERROR");
                storage.DeleteConfigValue("S2" + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE);
                storage.SetSchemeInfo(new DBSchemeInfo
                {
                    Identifier = "S1",
                    HardwareTypes = new List<DBHardwareType> { new DBHardwareType { Identifier = "VIRTUAL", IsDefault = true, MetadataJSON = "{\"Keys\":[]}" } }
                });
                storage.SetSchemeInfo(new DBSchemeInfo { Identifier = "S2", HardwareTypes = new List<DBHardwareType>() });
                storage.SetSchemeRenderData("S2", new DBSchemeRenderData { Data = new List<RenderElement>() });
                // Drops every scheme that is not in the list, so both S2 and its render data go.
                storage.DeleteOtherSchemes(new List<string> { "S1" });

                // A second instance on the same folder and file name shows what was persisted, not
                // what the first instance holds in memory.
                var reopened = new LocalStorage(folder, "api-key-.db");
                Assert.Equal("instance-2", reopened.GetConfigValueString(LocalStorage.ConfigKey.APPINSTANCEID));
                // The times are compared by Ticks, so the stored value must come back exact to the
                // tick.
                Assert.Equal(updated.Ticks, reopened.GetConfigValueDateTime(LocalStorage.ConfigKey.SCHEMES_DATELASTUPDATED).Value.Ticks);
                Assert.Null(reopened.GetConfigValueString("S2" + LocalStorage.ConfigKey._SCHEME_SYNC_ERRORCODE));
                // A key that was never set reads back as null.
                Assert.Null(reopened.GetConfigValueDateTime(LocalStorage.ConfigKey.LASTSYNC_ATTEMPTTIME));
                Assert.Equal(new[] { "S1" }, reopened.GetSchemeIdList());
                Assert.False(reopened.SchemeExists("S2"));
                Assert.Null(reopened.GetSchemeRenderData("S2"));
                var kept = reopened.GetSchemeInfo("S1").HardwareTypes.Single();
                Assert.True(kept.IsDefault);
                Assert.Equal("{\"Keys\":[]}", kept.MetadataJSON);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
