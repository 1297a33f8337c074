// Stand-in for the ResponseApdu type of the outside ISO 7816 APDU package the SDK uses:
// a card answer (data, SW1, SW2) with only the members the SDK calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Iso7816.Reference;

namespace Iso7816
{
    /// <summary>
    /// A response APDU: response data followed by the two status bytes.
    /// </summary>
    public class ResponseApdu
    {
        public byte[] ResponseData { get; private set; }
        public byte SW1 { get; private set; }
        public byte SW2 { get; private set; }

        /// <summary>
        /// 90 00 is Success, 62 82 WarningEofReached, any 61 xx WarningBytesRemaining; every other
        /// status word is given as its own value (SW1 * 256 + SW2).
        /// </summary>
        public ResponseApduStatus Status
        {
            get
            {
                if (SW1 == 0x61)
                {
                    return ResponseApduStatus.WarningBytesRemaining;
                }
                return (ResponseApduStatus)(SW1 << 8 | SW2);
            }
        }

        /// <summary>
        /// The last two bytes are SW1 SW2, the bytes before them the response data.
        /// </summary>
        public static ResponseApdu Parse(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 2)
            {
                throw new ArgumentException("A response APDU has at least 2 bytes", nameof(buffer));
            }
            return Build(buffer.Take(buffer.Length - 2), buffer[buffer.Length - 2], buffer[buffer.Length - 1]);
        }

        public static ResponseApdu Build(IEnumerable<byte> data, byte sw1, byte sw2)
        {
            return new ResponseApdu { ResponseData = data.ToArray(), SW1 = sw1, SW2 = sw2 };
        }

        public static implicit operator byte[](ResponseApdu apdu)
        {
            return apdu?.ResponseData.Concat(new[] { apdu.SW1, apdu.SW2 }).ToArray();
        }
    }
}
