// Stands in for the data store of the card management service (MS) and the QR card-data service
// (Dalradex): the API keys, apps, schemes, integrations, render config and images and members read
// from the files under data/, plus what the services learn at run time (app instances, Hello times,
// QR read tokens).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CardServer
{
    /// <summary>
    /// A registered app instance: the key the server encrypts key material to and the details the
    /// app last sent.
    /// </summary>
    public class AppInstance
    {
        public string Identifier { get; set; }
        public string ApiKey { get; set; }
        public string AppIdentifier { get; set; }
        public string PublicKey { get; set; }
        public string Version { get; set; }
        public string FriendlyName { get; set; }
        public string HardwareIdentifier { get; set; }
        public string OsVersion { get; set; }
        public string DeviceModel { get; set; }
        public DateTime RegisteredUtc { get; set; }
        public DateTime UpdatedUtc { get; set; }
    }

    /// <summary>
    /// A QR read token handed out with a member's QR code and redeemed at Dalradex.
    /// </summary>
    public class ReadToken
    {
        public Guid Token { get; set; }
        public Guid PayloadId { get; set; }
        public string MemberId { get; set; }
        public string SchemeId { get; set; }
        public DateTime IssuedUtc { get; set; }
    }

    public class ServerData
    {
        public string DataFolder { get; private set; }
        public List<string> ApiKeys { get; private set; }
        public List<JObject> Apps { get; private set; }
        public int HelloValidityMinutes { get; private set; }
        public long TimeWarningThresholdSeconds { get; private set; }
        /// <summary>Schemes as in schemes.json, with their server-side keys.</summary>
        public List<JObject> Schemes { get; private set; }
        public List<JObject> Integrations { get; private set; }
        public List<JObject> RenderImages { get; private set; }
        public Dictionary<string, JArray> RenderLayouts { get; private set; }
        public List<JObject> Members { get; private set; }

        public ConcurrentDictionary<string, AppInstance> Instances { get; } = new ConcurrentDictionary<string, AppInstance>();
        public ConcurrentDictionary<Guid, ReadToken> ReadTokens { get; } = new ConcurrentDictionary<Guid, ReadToken>();
        private readonly List<DateTime> helloTimes = new List<DateTime>();
        private string instancesFile;

        public static ServerData Load(string dataFolder, string instancesFile = null)
        {
            var app = ReadJson<JObject>(dataFolder, "app.json");
            var render = ReadJson<JObject>(dataFolder, "render.json");
            var data = new ServerData
            {
                DataFolder = dataFolder,
                ApiKeys = app["ApiKeys"].ToObject<List<string>>(),
                Apps = app["Apps"].Children<JObject>().ToList(),
                HelloValidityMinutes = (int)app["HelloValidityMinutes"],
                TimeWarningThresholdSeconds = (long)app["TimeWarningThresholdSeconds"],
                Schemes = ReadJson<JArray>(dataFolder, "schemes.json").Children<JObject>().ToList(),
                Integrations = ReadJson<JArray>(dataFolder, "integrations.json").Children<JObject>().ToList(),
                RenderImages = render["Images"].Children<JObject>().ToList(),
                RenderLayouts = render["Layouts"].ToObject<Dictionary<string, JArray>>(),
                Members = ReadJson<JArray>(dataFolder, "members.json").Children<JObject>().ToList(),
                instancesFile = instancesFile,
            };
            if (instancesFile != null && File.Exists(instancesFile))
            {
                foreach (var instance in JsonConvert.DeserializeObject<List<AppInstance>>(File.ReadAllText(instancesFile)))
                    data.Instances[instance.Identifier] = instance;
            }
            return data;
        }

        private static T ReadJson<T>(string folder, string name) where T : JToken
        {
            using (var reader = new JsonTextReader(new StreamReader(Path.Combine(folder, name))) { DateTimeZoneHandling = DateTimeZoneHandling.Utc })
                return (T)JToken.ReadFrom(reader);
        }

        public byte[] ReadFile(string relativePath)
        {
            return File.ReadAllBytes(Path.Combine(DataFolder, relativePath));
        }

        #region Instances and Hello times

        /// <summary>Keeps the instance and writes all instances to the instances file, if any.</summary>
        public void SaveInstance(AppInstance instance)
        {
            Instances[instance.Identifier] = instance;
            if (instancesFile != null)
            {
                lock (Instances)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(instancesFile));
                    File.WriteAllText(instancesFile, JsonConvert.SerializeObject(Instances.Values.ToList(), Formatting.Indented));
                }
            }
        }

        /// <summary>Records a Hello answer's time so a registration code can be checked against it.</summary>
        public DateTime IssueHelloTime()
        {
            var now = DateTime.UtcNow;
            lock (helloTimes)
            {
                helloTimes.RemoveAll(t => now - t > TimeSpan.FromMinutes(HelloValidityMinutes));
                helloTimes.Add(now);
            }
            return now;
        }

        /// <summary>
        /// The API key whose one-time code for one of the recent Hello times and the app
        /// identifier equals the challenge, or null.
        /// </summary>
        public string CheckChallenge(int challenge, string appIdentifier)
        {
            List<DateTime> times;
            lock (helloTimes)
                times = helloTimes.Where(t => DateTime.UtcNow - t <= TimeSpan.FromMinutes(HelloValidityMinutes)).ToList();
            foreach (var apiKey in ApiKeys)
            {
                var key = Convert.FromBase64String(apiKey);
                if (times.Any(t => ServerCrypto.Totp(key, t, appIdentifier) == challenge))
                    return apiKey;
            }
            return null;
        }

        #endregion

        #region Look-ups

        public JObject App(string identifier)
        {
            return Apps.FirstOrDefault(a => string.Equals((string)a["Identifier"], identifier, StringComparison.OrdinalIgnoreCase));
        }

        public JObject Scheme(string identifier)
        {
            return Schemes.FirstOrDefault(s => string.Equals((string)s["Identifier"], identifier, StringComparison.OrdinalIgnoreCase));
        }

        public JObject Integration(string identifier)
        {
            return Integrations.FirstOrDefault(s => string.Equals((string)s["Identifier"], identifier, StringComparison.OrdinalIgnoreCase));
        }

        public JObject Member(string id)
        {
            return Members.FirstOrDefault(m => string.Equals((string)m["Id"], id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Members of the given schemes whose fields hold every search value (field names and values
        /// compared without case).
        /// </summary>
        public List<JObject> FindMembers(IEnumerable<string> schemeIds, IDictionary<string, string> searchFields)
        {
            var schemes = new HashSet<string>(schemeIds ?? Schemes.Select(s => (string)s["Identifier"]), StringComparer.OrdinalIgnoreCase);
            // A field with no value does not narrow the search; a search with no value finds nothing.
            var given = searchFields.Where(f => !string.IsNullOrWhiteSpace(f.Value)).ToList();
            if (given.Count == 0)
                return new List<JObject>();
            return Members.Where(m => schemes.Contains((string)m["Scheme"]) && given.All(f => FieldEquals(m, f.Key, f.Value))).ToList();
        }

        private static bool FieldEquals(JObject member, string field, string value)
        {
            var property = ((JObject)member["Fields"]).Properties().FirstOrDefault(p => string.Equals(p.Name, field, StringComparison.OrdinalIgnoreCase));
            return property != null && string.Equals(((string)property.Value)?.Trim(), value?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Card data

        /// <summary>The member's personal data block: the member's fields as XML text.</summary>
        public string MemberXml(JObject member)
        {
            var root = new XElement("Member", new XAttribute("Scheme", (string)member["Scheme"]));
            foreach (var field in ((JObject)member["Fields"]).Properties())
                root.Add(new XElement(field.Name, (string)field.Value));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        public byte[] MemberPhoto(JObject member)
        {
            return ReadFile((string)member["Photo"]);
        }

        /// <summary>
        /// The text of each of the member's integrations that its scheme lists, by integration id.
        /// </summary>
        public Dictionary<string, string> MemberIntegrations(JObject member)
        {
            var scheme = Scheme((string)member["Scheme"]);
            var listed = scheme["Integrations"].ToObject<List<string>>();
            return ((JObject)member["Integrations"]).Properties()
                .Where(p => listed.Contains(p.Name, StringComparer.OrdinalIgnoreCase))
                .ToDictionary(p => p.Name, p => (string)p.Value);
        }

        /// <summary>
        /// The SDK's CardData for a member: one block per entry of the scheme's data schema (XML
        /// personal data, then the photo) and the integrations asked for (all when null).
        /// </summary>
        public JObject CardData(JObject member, IEnumerable<string> integrationIds = null)
        {
            var scheme = Scheme((string)member["Scheme"]);
            var blocks = new JArray();
            foreach (var block in scheme["DataSchema"]["DataBlocks"])
            {
                var index = (int)block["Index"];
                var bytes = index == 0 ? Encoding.UTF8.GetBytes(MemberXml(member)) : MemberPhoto(member);
                blocks.Add(new JObject { ["Index"] = index, ["Type"] = block["Type"], ["Data"] = Convert.ToBase64String(bytes) });
            }
            var integrations = new JArray();
            foreach (var entry in MemberIntegrations(member))
            {
                if (integrationIds != null && !integrationIds.Contains(entry.Key, StringComparer.OrdinalIgnoreCase))
                    continue;
                var integration = Integration(entry.Key);
                var integrationBlocks = new JArray();
                foreach (var block in integration["DataSchema"]["DataBlocks"])
                    integrationBlocks.Add(new JObject { ["Index"] = block["Index"], ["Type"] = block["Type"], ["Data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(entry.Value)) });
                integrations.Add(new JObject { ["Identifier"] = integration["Identifier"], ["DataBlocks"] = integrationBlocks });
            }
            return new JObject
            {
                ["Scheme"] = new JObject { ["Identifier"] = scheme["Identifier"], ["DataBlocks"] = blocks },
                ["Integrations"] = integrations,
            };
        }

        #endregion
    }
}
