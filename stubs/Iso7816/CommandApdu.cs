// Stand-in for the CommandApdu type of the outside ISO 7816 APDU package the SDK uses:
// a short command APDU (CLA INS P1 P2 [Lc data] [Le]) with only the members the SDK and the
// GlobalPlatform.NET stand-in call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Iso7816
{
    /// <summary>
    /// A short (one-byte Lc and Le) command APDU. Lc is not stored: it is the length of
    /// CommandData, so changing CommandData changes Lc.
    /// </summary>
    public class CommandApdu
    {
        public byte CLA { get; set; }
        public byte INS { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }

        /// <summary>
        /// Command data; empty when the APDU has no data field.
        /// </summary>
        public byte[] CommandData { get; set; } = new byte[0];

        /// <summary>
        /// The Le field as sent (one byte for a short APDU); empty when the APDU expects no data.
        /// </summary>
        public byte[] Le { get; set; } = new byte[0];

        /// <summary>
        /// The whole APDU as sent to the card: header, then Lc and data when there is data, then Le.
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                var buffer = new List<byte> { CLA, INS, P1, P2 };
                if (CommandData != null && CommandData.Length > 0)
                {
                    buffer.Add((byte)CommandData.Length);
                    buffer.AddRange(CommandData);
                }
                if (Le != null)
                {
                    buffer.AddRange(Le);
                }
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Case 2 short APDU: header and a one-byte Le, no data.
        /// </summary>
        public static CommandApdu Case2S(byte cla, byte ins, byte p1, byte p2, byte le)
        {
            return new CommandApdu { CLA = cla, INS = ins, P1 = p1, P2 = p2, Le = new[] { le } };
        }

        /// <summary>
        /// Reads a short APDU of case 1 (4 bytes), 2 (5 bytes), 3 (5 + Lc bytes) or 4 (6 + Lc bytes).
        /// </summary>
        public static CommandApdu Parse(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 4)
            {
                throw new ArgumentException("A command APDU has at least 4 bytes", nameof(buffer));
            }
            var apdu = new CommandApdu { CLA = buffer[0], INS = buffer[1], P1 = buffer[2], P2 = buffer[3] };
            if (buffer.Length == 5)
            {
                apdu.Le = new[] { buffer[4] };
            }
            else if (buffer.Length > 5)
            {
                int lc = buffer[4];
                if (lc == 0 || (buffer.Length != 5 + lc && buffer.Length != 6 + lc))
                {
                    throw new ArgumentException("Lc does not match the APDU length", nameof(buffer));
                }
                apdu.CommandData = buffer.Skip(5).Take(lc).ToArray();
                apdu.Le = buffer.Skip(5 + lc).ToArray();
            }
            return apdu;
        }

        public static implicit operator byte[](CommandApdu apdu)
        {
            return apdu?.Buffer;
        }
    }
}
