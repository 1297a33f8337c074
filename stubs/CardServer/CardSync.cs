// Stands in for the card-sync part of the card management service (MS) the smart-card SDK calls:
// PRE_COMPLETION (card data for a validated card), SYNC_CARD (the conversation whose APDUs the SDK
// relays to the card) and PICC_DATA (card data of a finished conversation). A card is the member
// of members.json whose "Cplc" (hex) is the CPLC the card gives, in the scheme whose JCOP applet
// the SDK found on it.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using static CardServer.CardServerHost;

namespace CardServer
{
    public static class CardSync
    {
        /// <summary>Name of the conversation's one operation: select the applet, read the CPLC.</summary>
        public const string ReadCplcOperation = "ValidateJcopCPLC";

        /// <summary>A running or finished conversation.</summary>
        private class SyncPlan
        {
            public JObject Scheme;
            public Guid Transaction;
            public JObject Member;
        }

        private static readonly ConcurrentDictionary<Guid, SyncPlan> plans = new ConcurrentDictionary<Guid, SyncPlan>();

        public static void Map(IEndpointRouteBuilder ms)
        {
            ms.MapPost("/smartcards/precompletion", async (HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var body = await ReadBody(request);
                var scheme = SchemeOfApplet((string)body["AID"]);
                if (scheme == null)
                    return Results.StatusCode(501);
                var member = MemberOfCard(scheme, body["CPLC"]?.ToObject<byte[]>());
                if (member == null)
                    return Results.NotFound();
                if ((bool)member["Blocked"])
                    return Results.StatusCode(406);
                return Json(new { SmartcardId = (Guid)member["SmartcardId"], Data = Data.CardData(member), IsCardSyncRequired = false });
            });

            ms.MapPost("/smartcards/sync", async (HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                var body = await ReadBody(request);
                var planId = (Guid?)body["SyncPlan"];
                if (planId == null)
                {
                    // A new conversation: select the scheme's applet and read the CPLC
                    var aid = (string)body["AID"];
                    var scheme = SchemeOfApplet(aid);
                    if (scheme == null)
                        return Results.StatusCode(501);
                    var plan = new SyncPlan { Scheme = scheme, Transaction = Guid.NewGuid() };
                    var id = Guid.NewGuid();
                    plans[id] = plan;
                    var aidBytes = Convert.FromBase64String(aid);
                    var select = new byte[] { 0x00, 0xA4, 0x04, 0x00, (byte)aidBytes.Length }.Concat(aidBytes).Append((byte)0x00).ToArray();
                    var getCplc = new byte[] { 0x80, 0xCA, 0x9F, 0x7F, 0x00 };
                    var operation = new { Name = ReadCplcOperation, Transaction = plan.Transaction, ApduCommands = new[] { select, getCplc } };
                    return Json(new { SyncPlan = id, Operations = new[] { operation } }, StatusCodes.Status206PartialContent);
                }

                if (!plans.TryGetValue(planId.Value, out var current) || current.Member != null)
                    return Results.StatusCode(410);
                var answers = body["Operations"]?.Children<JObject>()
                    .FirstOrDefault(o => (string)o["Name"] == ReadCplcOperation && (Guid?)o["Transaction"] == current.Transaction)?["ApduResponses"]?.ToObject<byte[][]>();
                var member = answers != null && answers.Length == 2 && IsSuccess(answers[0]) && IsSuccess(answers[1])
                    ? MemberOfCard(current.Scheme, answers[1].Take(answers[1].Length - 2).ToArray())
                    : null;
                if (member == null)
                {
                    plans.TryRemove(planId.Value, out _);
                    return Results.NotFound();
                }
                if ((bool)member["Blocked"])
                {
                    plans.TryRemove(planId.Value, out _);
                    return Results.StatusCode(406);
                }
                current.Member = member;
                return Results.NoContent();
            });

            ms.MapGet("/smartcards/piccdata/{plan}", (Guid plan, HttpRequest request) =>
            {
                if (Instance(request) == null)
                    return Results.Unauthorized();
                if (!plans.TryGetValue(plan, out var finished) || finished.Member == null)
                    return Results.NotFound();
                return Json(new { SmartcardId = (Guid)finished.Member["SmartcardId"], Data = Data.CardData(finished.Member) });
            });
        }

        /// <summary>The scheme whose JCOP hardware type lists the applet (AID as Base64), or null.</summary>
        private static JObject SchemeOfApplet(string aid)
        {
            if (string.IsNullOrEmpty(aid))
                return null;
            var aidBytes = Convert.FromBase64String(aid);
            return Data.Schemes.FirstOrDefault(s => s["HardwareTypes"].Any(h => (string)h["Identifier"] == "JCOP"
                && h["Metadata"]?["Applications"] != null
                && h["Metadata"]["Applications"].Any(a => Convert.FromBase64String((string)a).SequenceEqual(aidBytes))));
        }

        /// <summary>
        /// The scheme's member whose card has this CPLC (the GET DATA answer: a 9F7F TLV or the bare
        /// CPLC), or null.
        /// </summary>
        private static JObject MemberOfCard(JObject scheme, byte[] cplc)
        {
            if (cplc == null || cplc.Length == 0)
                return null;
            if (cplc.Length > 3 && cplc[0] == 0x9F && cplc[1] == 0x7F && cplc[2] == cplc.Length - 3)
                cplc = cplc.Skip(3).ToArray();
            var hex = Convert.ToHexString(cplc);
            return Data.Members.FirstOrDefault(m => string.Equals((string)m["Scheme"], (string)scheme["Identifier"], StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)m["Cplc"], hex, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsSuccess(byte[] answer)
        {
            return answer != null && answer.Length >= 2 && answer[answer.Length - 2] == 0x90 && answer[answer.Length - 1] == 0x00;
        }
    }
}
