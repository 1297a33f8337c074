// Stands in for the card management service (MS) routes the smart-card SDK calls: Hello, app
// instance registration and update, app metadata, schemes, integrations, render data, static QR
// codes and member searches. Route values are the SDK's ConfigSettings routes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using static CardServer.CardServerHost;

namespace CardServer
{
    /// <summary>
    /// Maps ASP.NET Core minimal-API endpoints onto the given route builder and answers them from
    /// the shared Data store, turning ServerData look-ups into JSON replies. A Hello call records
    /// its answer time through IssueHelloTime, and registration depends on that: it accepts the
    /// challenge only when CheckChallenge matches it against one of the recent recorded times.
    /// Registration then creates an instance with a random 18-byte Base64 identifier and saves it,
    /// and an update finds that instance again by the URL-safe form of that identifier. Every route
    /// other than Hello, registration and update first needs Instance(request) to return non-null
    /// and otherwise replies 401. Schemes and integrations lose their server-side fields before
    /// they are sent, and their key material is encrypted to the instance's public key through
    /// ServerCrypto.
    /// </summary>
    public static class ManagementRoutes
    {
        /// <summary>Scheme fields that stay on the server.</summary>
        private static readonly string[] ServerOnly = { "Keys" };

        public static void Map(IEndpointRouteBuilder ms)
        {
            ms.MapPost("/hello", () => Json(new
            {
                ServerTime = Data.IssueHelloTime(),
                UnderMaintenance = false,
                MaintenanceCompletionTime = DateTime.MinValue,
                Publickey = (string)null,
            }));

            ms.MapPost("/apps/{appId}/registration", async (string appId, HttpRequest request) =>
            {
                var body = await ReadBody(request);
                if (Data.App(appId) == null || !string.Equals((string)body["AppIdentifier"], appId, StringComparison.OrdinalIgnoreCase))
                    return Results.NotFound();
                var publicKey = (string)body["PublicKey"];
                if (publicKey == null || !ServerCrypto.IsRsaPublicKey(publicKey))
                    return Results.BadRequest();
                var apiKey = Data.CheckChallenge((int)body["Challenge"], appId);
                if (apiKey == null)
                    return Results.Unauthorized();

                var instance = new AppInstance
                {
                    Identifier = Convert.ToBase64String(RandomNumberGenerator.GetBytes(18)),
                    ApiKey = apiKey,
                    AppIdentifier = appId,
                    PublicKey = publicKey,
                    RegisteredUtc = DateTime.UtcNow,
                };
                CopyDetails(body, instance);
                Data.SaveInstance(instance);
                return Json(new { AppInstanceIdentifier = instance.Identifier });
            });

            ms.MapPut("/apps/{appId}/{instanceId}", async (string appId, string instanceId, HttpRequest request) =>
            {
                var body = await ReadBody(request);
                // The path holds the URL-safe form of the identifier.
                var instance = Data.Instances.Values.FirstOrDefault(i => UrlSafe(i.Identifier) == instanceId);
                if (instance == null || (string)body["AppInstanceIdentifier"] != instance.Identifier)
                    return Results.StatusCode(403);
                if (Data.CheckChallenge((int)body["Challenge"], appId) != instance.ApiKey)
                    return Results.Unauthorized();
                if ((string)body["PublicKey"] != instance.PublicKey)
                    return Results.StatusCode(403);
                instance.AppIdentifier = appId;
                CopyDetails(body, instance);
                Data.SaveInstance(instance);
                return Results.NoContent();
            });

            ms.MapGet("/apps/{appId}", (string appId, HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var app = Data.App(appId);
                return app == null ? Results.NotFound() : Json(app);
            });

            ms.MapGet("/schemes", (HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var schemes = Data.Schemes.Select(s => Summary(s)).ToList();
                return Json(new
                {
                    DateLastUpdated = Data.Schemes.Select(s => (DateTime)s["DateLastUpdated"]).DefaultIfEmpty(DateTime.MinValue).Max(),
                    Schemes = schemes,
                });
            });

            ms.MapGet("/schemes/{id}/schemeinfoall", (string id, HttpRequest request) =>
            {
                var instance = Instance(request);
                if (instance == null)
                    return Results.Unauthorized();
                var scheme = Data.Scheme(id);
                return scheme == null ? Results.NotFound() : Json(SchemeForInstance(scheme, instance));
            });

            ms.MapGet("/schemes/{id}/renderconfig", (string id, HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var scheme = Data.Scheme(id);
                if (scheme == null)
                    return Results.NotFound();
                var layout = Data.RenderLayouts.TryGetValue((string)scheme["Identifier"], out var elements) ? elements : new JArray();
                return Json(new { SchemeId = scheme["Identifier"], Data = layout, DeltaToken = ((DateTime)scheme["DateLastUpdated"]).Ticks.ToString() });
            });

            ms.MapGet("/integrations", (HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                return Json(new
                {
                    Integrations = Data.Integrations.Select(i => Summary(i)).ToList(),
                    DateLastUpdated = Data.Integrations.Select(i => (DateTime)i["DateLastUpdated"]).DefaultIfEmpty(DateTime.MinValue).Max(),
                });
            });

            ms.MapGet("/integrations/{id}", (string id, HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var integration = Data.Integration(id);
                if (integration == null)
                    return Results.NotFound();
                var result = (JObject)integration.DeepClone();
                result.Remove("HardwareTypes");
                result.Remove("JCOPMetadata");
                return Json(result);
            });

            ms.MapGet("/integrations/{id}/hardwaretypes", (string id, HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var integration = Data.Integration(id);
                if (integration == null)
                    return Results.NotFound();
                return Json(new { Name = integration["Name"], Identifier = integration["Identifier"], HardwareTypes = integration["HardwareTypes"] ?? new JArray(), DateLastUpdated = integration["DateLastUpdated"] });
            });

            ms.MapGet("/integrations/{id}/jcopinfo", (string id, HttpRequest request) =>
            {
                var instance = Instance(request);
                if (instance == null)
                    return Results.Unauthorized();
                var metadata = Data.Integration(id)?["JCOPMetadata"] as JObject;
                return metadata == null ? Results.NotFound() : Json(JcopMetadataForInstance(metadata, instance));
            });

            // Render images changed after the delta token (the ticks of the newest image the app
            // already has); without a token, all of them.
            ms.MapGet("/renderdata/{token?}", (string token, HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                long since = 0;
                if (token != null && !long.TryParse(token, out since))
                    return Results.BadRequest();
                var images = Data.RenderImages.Where(i => ((DateTime)i["Updated"]).Ticks > since).ToList();
                var newest = Data.RenderImages.Select(i => ((DateTime)i["Updated"]).Ticks).DefaultIfEmpty(since).Max();
                return Json(new
                {
                    Data = images.Select(i => new { Id = (Guid)i["Id"], Name = (string)i["Name"], Description = (string)i["Description"], Data = Convert.ToBase64String(Data.ReadFile((string)i["File"])) }).ToList(),
                    DeltaToken = Math.Max(since, newest).ToString(),
                });
            });

            ms.MapPost("/smartcards/staticqr", async (HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var code = (string)(await ReadBody(request))["QRCode"];
                var member = Data.Members.FirstOrDefault(m => (string)m["StaticQR"] == code?.Trim());
                if (member == null)
                    return Results.NotFound();
                if ((bool)member["Blocked"])
                    return Results.UnprocessableEntity();
                return Json(new { SmartcardId = (Guid)member["SmartcardId"], Data = Data.CardData(member) });
            });

            ms.MapPost("/smartcards/search", async (HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var body = await ReadBody(request);
                var fields = body["SearchFields"]?.ToObject<Dictionary<string, string>>();
                if (fields == null || fields.Count == 0)
                    return Results.BadRequest();
                // Only schemes that allow searching are searched.
                var schemes = (body["CardSchemes"]?.ToObject<List<string>>() ?? Data.Schemes.Select(s => (string)s["Identifier"]).ToList())
                    .Where(s => Data.Scheme(s) != null && (bool)Data.Scheme(s)["IsSearchable"]);
                return Json(new { ResultList = Data.FindMembers(schemes, fields).Select(m => Data.CardData(m)).ToList() });
            });

            ms.MapPost("/smartcards/integrationsearch", async (HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var body = await ReadBody(request);
                var schemeId = (string)body["CardSchemeId"];
                var integrationId = (string)body["IntegrationId"];
                var fields = body["SearchFields"]?.ToObject<Dictionary<string, string>>();
                var scheme = Data.Scheme(schemeId);
                if (scheme == null || Data.Integration(integrationId) == null || fields == null || fields.Count == 0)
                    return Results.BadRequest();
                if (!scheme["Integrations"].ToObject<List<string>>().Contains(integrationId, StringComparer.OrdinalIgnoreCase))
                    return Results.UnprocessableEntity();
                var member = Data.FindMembers(new[] { schemeId }, fields).FirstOrDefault();
                return member == null ? Results.NotFound() : Json(new { SearchResult = Data.CardData(member, new[] { integrationId }) });
            });
        }

        private static void CopyDetails(JObject body, AppInstance instance)
        {
            instance.Version = (string)body["Version"];
            instance.FriendlyName = (string)body["FriendlyName"];
            instance.HardwareIdentifier = (string)body["HardwareIdentifier"];
            instance.OsVersion = (string)body["OsVersion"];
            instance.DeviceModel = (string)body["DeviceModel"] ?? instance.DeviceModel;
            instance.UpdatedUtc = DateTime.UtcNow;
        }

        /// <summary>'+' to '-', '/' to '_', no '=' padding: the form the SDK puts in the path.</summary>
        public static string UrlSafe(string s)
        {
            return s.Replace('+', '-').Replace('/', '_').Replace("=", string.Empty);
        }

        /// <summary>A scheme or integration without its hardware types and server-side keys.</summary>
        private static JObject Summary(JObject item)
        {
            var result = (JObject)item.DeepClone();
            result.Remove("HardwareTypes");
            result.Remove("JCOPMetadata");
            foreach (var name in ServerOnly)
                result.Remove(name);
            return result;
        }

        /// <summary>
        /// The scheme as the instance receives it: the default (virtual) hardware type carries the
        /// scheme's QR keys encrypted to the instance's public key and the public half of the
        /// scheme's signing key; the JCOP hardware type carries the card's static keys encrypted to
        /// the instance.
        /// </summary>
        public static JObject SchemeForInstance(JObject scheme, AppInstance instance)
        {
            var result = (JObject)scheme.DeepClone();
            foreach (var name in ServerOnly)
                result.Remove(name);
            var keys = scheme["Keys"];
            foreach (JObject hardwareType in result["HardwareTypes"])
            {
                if (hardwareType["Metadata"] is JObject jcop && (string)hardwareType["Identifier"] == "JCOP")
                    hardwareType["Metadata"] = JcopMetadataForInstance(jcop, instance);
                else if ((bool?)hardwareType["IsDefault"] == true)
                    hardwareType["Metadata"] = VirtualMetadata(keys, instance);
            }
            return result;
        }

        private static JObject VirtualMetadata(JToken keys, AppInstance instance)
        {
            var signing = ServerCrypto.PublicParameters((string)keys["SigningKey"]);
            return new JObject
            {
                ["Keys"] = new JArray
                {
                    Key("Signature", "ExponentModulus", new JObject { ["Type"] = "ExponentModulus", ["Modulus"] = Convert.ToBase64String(signing.Modulus), ["Exponent"] = Convert.ToBase64String(signing.Exponent) }),
                    Key("QRCode", "AESKeyEncrypted", new JObject { ["Type"] = "AESKeyEncrypted", ["Key"] = EncryptTo(instance, (string)keys["QRKey"]), ["IV"] = keys["QRIV"] }),
                    Key("Payload", "AESKeyPayload", new JObject { ["Type"] = "AESKeyPayload", ["Key"] = EncryptTo(instance, (string)keys["PayloadKey"]) }),
                },
            };
        }

        private static JObject Key(string name, string keyType, JObject data)
        {
            return new JObject { ["Name"] = name, ["KeyType"] = keyType, ["Data"] = data };
        }

        private static string EncryptTo(AppInstance instance, string keyBase64)
        {
            return Convert.ToBase64String(ServerCrypto.EncryptToPublicKey(instance.PublicKey, Convert.FromBase64String(keyBase64)));
        }

        /// <summary>
        /// JCOP metadata with its StaticKeys (hex MAC, ENC and DEK) replaced by the key blob the SDK
        /// reads (MAC at 3, ENC at 22, DEK at 41, each after a 3-byte header) encrypted to the
        /// instance.
        /// </summary>
        public static JObject JcopMetadataForInstance(JObject metadata, AppInstance instance)
        {
            var result = (JObject)metadata.DeepClone();
            if (result["StaticKeys"] is JObject staticKeys)
            {
                result.Remove("StaticKeys");
                var blob = new List<byte>();
                byte keyNumber = 1;
                foreach (var name in new[] { "MAC", "ENC", "DEK" })
                {
                    var key = Convert.FromHexString((string)staticKeys[name]);
                    blob.AddRange(new byte[] { (byte)staticKeys["Version"], keyNumber++, (byte)key.Length });
                    blob.AddRange(key);
                }
                result["Keys"] = new JArray
                {
                    new JObject { ["Name"] = "SCP02", ["Data"] = new JObject { ["Version"] = staticKeys["Version"], ["KeyData"] = Convert.ToBase64String(ServerCrypto.EncryptToPublicKey(instance.PublicKey, blob.ToArray())) } },
                };
            }
            return result;
        }
    }
}
