// Stand-in for the ApduHexPairsConverter of the outside ISO 7816 APDU package the SDK uses:
// reads and writes a CommandApdu in JSON as a string of hex pairs ("80 CA 9F 7F 00"; spaces optional).
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Iso7816.Serialization
{
    public class ApduHexPairsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(CommandApdu);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            string hex = new string(((string)reader.Value).Where(Uri.IsHexDigit).ToArray());
            return CommandApdu.Parse(Convert.FromHexString(hex));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(BitConverter.ToString(((CommandApdu)value).Buffer).Replace('-', ' '));
        }
    }
}
