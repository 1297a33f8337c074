/*
 * Runs the SDK's public calls in order against the card service and prints each result, returning
 * exit code 1 when Init fails or the name search finds no card. Init gets a new storage folder on
 * every run, so nothing cached by an earlier run is reused. The first card found feeds the rest:
 * its scheme id, RegNo and ID drive the integration search, and its field map drives RenderCard.
 * QR codes are fetched over HTTP from the phone route and read through the SDK, and ReadSmartcard
 * then does the smart-card reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;

namespace SmartcardSDKExample
{
    /// <summary>
    /// Calls the SDK's public jobs against the card service (stubs/CardServer must be running) and
    /// prints what came back: Init, GetStatus, GetSchemeList, CardSearch, CardIntegrationSearch,
    /// RenderCard and QR code reads.
    /// </summary>
    public static partial class Program
    {
        private const string ApiKey = "EIja50YOj1td61TW5b8ApdxJ1ce2KqH7SMzWb5tuEF8=";
        private const string PhoneUrl = "http://dev-api.cardservice.example:8080/phone/qrcode";

        public static async Task<int> Main(string[] args)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own empty
            // storage folder under the temp path.
            var storage = Path.Combine(Path.GetTempPath(), "SmartcardSDKExample", Guid.NewGuid().ToString("N"));
            // The extra dictionary entry env=local selects the environment the card server host
            // listens for.
            var init = await SmartcardClient.Init(new Context(storage),
                new InitParams { ApiKey = ApiKey, AppIdentifierName = "com.example.gosmart", AppFriendlyName = "SDK example", AppVersion = "1.2.0", OsVersion = Environment.OSVersion.VersionString, DeviceModel = "example" },
                null, new Dictionary<string, string> { { "env", "local" } });
            Console.WriteLine($"Init: {Describe(init)} version status {init.Result?.VersionStatus}, time drift {init.Result?.TimeDriftMS} ms");
            if (!init.Success)
                return 1;

            var status = await SmartcardClient.GetStatus(null);
            Console.WriteLine($"GetStatus: {status.Result.ConnectionStatus}, initialised {status.Result.Initialised}, SDK {status.Result.SDKVersion}");

            var schemes = SmartcardClient.GetSchemeList();
            Console.WriteLine($"GetSchemeList: {schemes.Result.SchemeInfoList.Count} schemes, {schemes.Result.ImageLibraryCount} render images");
            foreach (var scheme in schemes.Result.SchemeInfoList)
                Console.WriteLine($"  {scheme.SchemeId}: {scheme.SchemeName} ({scheme.RenderItemCount} render items, searchable {scheme.IsSearchable})");
            foreach (var integration in schemes.Result.IntegrationInfoList)
                Console.WriteLine($"  integration {integration.IntegrationId}: {integration.IntegrationName}");

            // The search covers every scheme GetSchemeList returned, matched on a single field.
            var search = await SmartcardClient.CardSearch(new CardSearchParams
            {
                CardSchemes = schemes.Result.SchemeInfoList.Select(s => s.SchemeId).ToList(),
                SearchFields = new Dictionary<string, string> { { "Surname", "Baker" } },
            }, null);
            Console.WriteLine($"CardSearch Surname=Baker: {Describe(search)} {search.Result?.SearchResults.Count} found");
            // FirstOrDefault returns null both when the search failed (Result is null) and when it
            // found nothing, and either case ends the run with 1.
            var card = search.Result?.SearchResults.FirstOrDefault();
            if (card == null)
                return 1;
            var fields = Fields(card);
            // Keys are lowercase because Fields lower-cases each XML element name.
            Console.WriteLine($"  {card.Scheme.Identifier}: {fields["forename"]} {fields["surname"]}, RegNo {fields["regno"]}, ID {fields["id"]}");

            var integrationSearch = await SmartcardClient.CardIntegrationSearch(new CardIntegrationSearchParams
            {
                CardSchemeId = card.Scheme.Identifier,
                IntegrationId = "CTB",
                SearchFields = new Dictionary<string, string> { { "RegNo", fields["regno"] }, { "ID", fields["id"] } },
            }, null);
            Console.WriteLine($"CardIntegrationSearch CTB: {Describe(integrationSearch)}");
            // The empty list makes a failed search print nothing. Each integration's first data
            // block is decoded from Base64 as UTF-8 text and indented by turning every newline
            // into a newline plus four spaces.
            foreach (var integration in integrationSearch.Result?.SearchResult.Integrations ?? new List<CardDataIntegration>())
                Console.WriteLine($"  {integration.Identifier}:\n    " + Encoding.UTF8.GetString(Convert.FromBase64String(integration.DataBlocks[0].Data)).Replace("\n", "\n    "));

            // The whole field map goes to the renderer, including the fullname and Base64 photo
            // entries that Fields adds.
            var render = SmartcardClient.RenderCard(new RenderCardParams { SchemeId = card.Scheme.Identifier, RenderCardDataMap = fields }, null);
            Console.WriteLine($"RenderCard: {Describe(render)}");
            if (render.Success)
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "renders");
                // CreateDirectory does nothing when the folder exists, and WriteAllBytes
                // overwrites the two images on each run.
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, "card-front.png"), render.Result.CardFront);
                File.WriteAllBytes(Path.Combine(folder, "card-back.png"), render.Result.CardBack);
                Console.WriteLine($"  wrote {Path.Combine(folder, "card-front.png")} ({render.Result.CardFront.Length} bytes) and card-back.png ({render.Result.CardBack.Length} bytes)");
            }

            // QR codes as the card holders' phones show them: version 2, version 1 and a printed
            // static code.
            using (var http = new HttpClient())
            {
                foreach (var (member, version) in new[] { ("M1001", "2"), ("M1001", "1"), ("M2001", "static") })
                {
                    // GetStringAsync throws HttpRequestException on a non-success status, for
                    // example a 404 for an unknown member, and the exception ends Main.
                    var code = await http.GetStringAsync($"{PhoneUrl}?member={member}&version={version}");
                    var read = await SmartcardClient.ReadCardByQRCode(new ReadCardByQRCodeParams
                    {
                        QRCodeString = code,
                        CardReadInfo = new CardReadInfo { ReaderName = "example", LocationName = "front gate", SwipeDateTime = DateTime.UtcNow },
                    }, null);
                    // ResultCode and RejectedMessage print as blank when the call itself failed
                    // and Result is null.
                    Console.WriteLine($"ReadCardByQRCode ({version}, {code.Length} chars): {Describe(read)} {read.Result?.ResultCode} {read.Result?.RejectedMessage}");
                    // Only an accepted read carries card data; a rejected one goes on to the next
                    // code.
                    if (read.Result?.CardData != null)
                    {
                        var qrFields = Fields(read.Result.CardData);
                        Console.WriteLine($"  {read.Result.CardData.Scheme.Identifier}: {qrFields["forename"]} {qrFields["surname"]}, RegNo {qrFields["regno"]}, photo {qrFields["photo"].Length} Base64 chars, integrations {string.Join(",", read.Result.CardData.Integrations.Select(i => i.Identifier))}");
                    }
                }
            }

            // ReadSmartcard runs last, and its outcome does not change the exit code of 0.
            await ReadSmartcard();
            return 0;
        }

        private static string Describe<T>(SmartcardClientResult<T> result)
        {
            // The error text prefers the inner exception's message, falls back to the outer one,
            // and is empty when there is no exception.
            return result.Success ? "OK" : $"error {result.Error.ErrorType} {result.Error.Exception?.InnerException?.Message ?? result.Error.Exception?.Message}";
        }

        /// <summary>
        /// The card's fields by lowercase name, as the render layouts name them: the personal data
        /// block's elements, the full name and the photo (Base64).
        /// </summary>
        private static Dictionary<string, string> Fields(CardData card)
        {
            // The data block with Index 0 holds Base64 UTF-8 XML, and each child element becomes
            // one entry: <Forename>A</Forename> gives "forename" → "A". First throws when no block
            // has Index 0, and ToDictionary throws ArgumentException when two names are the same
            // after lower-casing.
            var xml = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(card.Scheme.DataBlocks.First(b => b.Index == 0).Data)));
            var fields = xml.Elements().ToDictionary(e => e.Name.LocalName.ToLower(), e => e.Value);
            // This requires title, forename and surname elements, or the indexer throws
            // KeyNotFoundException; "Mr", "A" and "B" give "Mr A B".
            fields["fullname"] = $"{fields["title"]} {fields["forename"]} {fields["surname"]}";
            // The photo is taken from the block with Index 1 and kept as its Base64 text, not
            // decoded.
            fields["photo"] = card.Scheme.DataBlocks.First(b => b.Index == 1).Data;
            return fields;
        }
    }
}
