// Stands in for the QR card-data service (Dalradex) the smart-card SDK calls (QR reader config,
// ping, card data for a QR read token) and for the card holder's phone app that shows a member's
// QR code (route /phone/qrcode): codes and card data are encrypted with the scheme's AES keys and
// signed with the scheme's signing key, as the SDK checks them.
using System;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static CardServer.CardServerHost;

namespace CardServer
{
    public static class DalradexRoutes
    {
        public static void Map(IEndpointRouteBuilder dalradex)
        {
            dalradex.MapPost("/GetQRReaderConfig", (HttpRequest request) =>
            {
                if (!HasApiKey(request))
                    return Results.Unauthorized();
                return Json(new { ServerDateTimeUTC = DateTime.UtcNow, TimeWarningThresholdSeconds = Data.TimeWarningThresholdSeconds });
            });

            dalradex.MapPost("/Ping", (HttpRequest request) =>
            {
                if (!HasApiKey(request))
                    return Results.Unauthorized();
                return Json(new { ServerDateTimeUTC = DateTime.UtcNow });
            });

            dalradex.MapPost("/GetCardDataFromReadToken", async (HttpRequest request) =>
            {
                if (!HasApiKey(request))
                    return Results.Unauthorized();
                var body = await ReadBody(request);
                return Json(CardDataForToken(body));
            });

            // The phone's part: the QR code a member's phone shows at the given time (ms since 1970,
            // default now). version 2: {"c":scheme,"e":payload}; 1: the payload alone; static: the
            // member's printed static code.
            dalradex.MapGet("/phone/qrcode", (string member, string version, long? ts) =>
            {
                var m = Data.Member(member);
                if (m == null)
                    return Results.NotFound();
                return Results.Text(IssueQRCode(m, version ?? "2", ts ?? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
            });
        }

        /// <summary>
        /// A member's QR code: the JSON {ts,cs,cn,us,st,id} with a new read token signed by the
        /// scheme, AES-encrypted with the scheme's QR key.
        /// </summary>
        public static string IssueQRCode(JObject member, string version, long timestampMillis)
        {
            if (version == "static")
                return (string)member["StaticQR"];

            var scheme = Data.Scheme((string)member["Scheme"]);
            var keys = scheme["Keys"];
            var token = new ReadToken
            {
                Token = Guid.NewGuid(),
                PayloadId = Guid.NewGuid(),
                MemberId = (string)member["Id"],
                SchemeId = (string)scheme["Identifier"],
                IssuedUtc = DateTime.UtcNow,
            };
            Data.ReadTokens[token.Token] = token;

            var tokenText = token.Token.ToString();
            var fields = member["Fields"];
            var payload = JsonConvert.SerializeObject(new
            {
                ts = timestampMillis.ToString(),
                cs = token.SchemeId,
                cn = (string)fields["RegNo"],
                us = $"{fields["Forename"]} {fields["Surname"]}",
                st = tokenText + Convert.ToBase64String(ServerCrypto.Sign((string)keys["SigningKey"], Encoding.UTF8.GetBytes(tokenText))),
                id = token.PayloadId.ToString(),
            });
            var encrypted = ServerCrypto.AesEncrypt(Convert.FromBase64String((string)keys["QRKey"]), Convert.FromBase64String((string)keys["QRIV"]), payload);
            return version == "1" ? encrypted : JsonConvert.SerializeObject(new { c = token.SchemeId, e = encrypted });
        }

        /// <summary>
        /// The answer to a read-token request: REJECTED for an unknown token or payload or a blocked
        /// member; else the member's card (primary applet data stores, integrations as secondary
        /// applets) encrypted with the scheme's payload key and the request's IV key and signed
        /// with the scheme's signing key.
        /// </summary>
        private static object CardDataForToken(JObject body)
        {
            if (!Data.ReadTokens.TryGetValue((Guid)body["CardReadToken"], out var token) || (Guid?)body["PayloadUniqueID"] != token.PayloadId)
                return new { Result = "REJECTED", RejectionReason = "Unknown QR code" };
            var member = Data.Member(token.MemberId);
            if ((bool)member["Blocked"])
                return new { Result = "REJECTED", RejectionReason = "Card blocked" };

            var ivKey = (string)body["IVKey"];
            if (ivKey == null || Encoding.UTF8.GetByteCount(ivKey) != 16)
                return new { Result = "REJECTED", RejectionReason = "Bad IV key" };

            var scheme = Data.Scheme(token.SchemeId);
            var cardData = JsonConvert.SerializeObject(new
            {
                serialNumber = (string)member["SmartcardId"],
                primaryApplet = new
                {
                    appletName = token.SchemeId,
                    xmlDataStores = new[] { new { index = 0, dataStore = Convert.ToBase64String(Encoding.UTF8.GetBytes(Data.MemberXml(member))) } },
                    imageDataStores = new[] { new { index = 1, dataStore = Convert.ToBase64String(Data.MemberPhoto(member)) } },
                },
                secondaryApplets = Data.MemberIntegrations(member).Select(i => new
                {
                    appletName = i.Key,
                    xmlDataStores = new[] { new { index = 0, dataStore = Convert.ToBase64String(Encoding.UTF8.GetBytes(i.Value)) } },
                }).ToList(),
            });
            var keys = scheme["Keys"];
            return new
            {
                Result = "SUCCESS",
                CardData = ServerCrypto.AesEncrypt(Convert.FromBase64String((string)keys["PayloadKey"]), Encoding.UTF8.GetBytes(ivKey), cardData),
                CardDataSignature = Convert.ToBase64String(ServerCrypto.Sign((string)keys["SigningKey"], Encoding.UTF8.GetBytes(cardData))),
                CardDataSyncDateTime = DateTime.UtcNow,
            };
        }
    }
}
