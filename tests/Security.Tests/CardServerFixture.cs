using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using CardServer;
using Microsoft.AspNetCore.Builder;
using OBMETRO.SmartcardSDK.Public;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Starts stubs/CardServer in this process on its own ports (MS http://localhost:5100, Dalradex
    /// dev-api.cardservice.example:8080) once for every test class in the "CardServer" collection,
    /// and stops it at the end. SmartcardClient is static, so every test that calls it belongs in
    /// this collection (the tests of a collection run one after another).
    /// </summary>
    public class CardServerFixture : IAsyncLifetime
    {
        public const string ApiKey = "EIts44PZy3oj37EU7p3UdngU4yt5UyS5HSqQu7ikYO8=";
        public const string AppIdentifier = "com.example.gosmart";

        private static readonly HttpClient http = new HttpClient();

        public WebApplication Server { get; private set; }

        /// <summary>The server's data files and run-time state (members, schemes, instances).</summary>
        public ServerData Data => CardServerHost.Data;

        public async Task InitializeAsync()
        {
            await StartServer();
        }

        public async Task DisposeAsync()
        {
            await StopServer();
        }

        /// <summary>Stops the server (its data and registered instances are kept).</summary>
        public async Task StopServer()
        {
            if (Server != null)
            {
                await Server.StopAsync();
                await Server.DisposeAsync();
                Server = null;
            }
        }

        /// <summary>
        /// Starts the server (again after StopServer), waiting up to two minutes for its ports while
        /// another test run holds them.
        /// </summary>
        public async Task StartServer()
        {
            for (int attempt = 0; Server == null; attempt++)
            {
                try
                {
                    Server = await CardServerHost.StartAsync();
                }
                catch (IOException) when (attempt < 120)
                {
                    await Task.Delay(1000);
                }
            }
        }

        /// <summary>A new empty local storage folder for the SDK.</summary>
        public static string NewStorageFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "SecurityTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static InitParams Params(string appVersion = "1.2.0")
        {
            return new InitParams
            {
                ApiKey = ApiKey,
                AppIdentifierName = AppIdentifier,
                AppFriendlyName = "Security tests",
                AppVersion = appVersion,
                OsVersion = Environment.OSVersion.VersionString,
                DeviceModel = "test",
            };
        }

        /// <summary>A storage folder shared by the tests of the collection.</summary>
        public string SharedStorage { get; } = NewStorageFolder();

        /// <summary>
        /// Init of the SDK with the shared storage folder: registers on first use, then re-uses the
        /// registration and the cached schemes (quick).
        /// </summary>
        public Task<SmartcardClientResult<InitResult>> InitSharedSdk()
        {
            return InitSdk(SharedStorage);
        }

        /// <summary>
        /// Init of the SDK against the stand-in (env=local) with the given storage folder, a fresh
        /// one when null.
        /// </summary>
        public static Task<SmartcardClientResult<InitResult>> InitSdk(string storageFolder = null, InitParams initParams = null)
        {
            return SmartcardClient.Init(new Context(storageFolder ?? NewStorageFolder()), initParams ?? Params(), null,
                new Dictionary<string, string> { { "env", "local" } });
        }

        /// <summary>
        /// The QR code the member's phone shows (version "2", "1" or "static"), stamped with the
        /// given time (now when null).
        /// </summary>
        public static async Task<string> PhoneQRCode(string memberId, string version, DateTime? time = null)
        {
            var url = $"http://dev-api.cardservice.example:8080/phone/qrcode?member={memberId}&version={version}";
            if (time != null)
                url += "&ts=" + new DateTimeOffset(time.Value).ToUnixTimeMilliseconds();
            return await http.GetStringAsync(url);
        }
    }

    [CollectionDefinition("CardServer")]
    public class CardServerCollection : ICollectionFixture<CardServerFixture>
    {
    }
}
