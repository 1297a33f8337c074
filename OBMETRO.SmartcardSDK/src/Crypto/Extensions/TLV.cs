/*
 * Builds DER tag-length-value encodings, the pieces ExportX509 assembles into a public key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OBMETRO.SmartcardSDK.Crypto.Extensions
{
    class TLV
    {
        public const byte IntegerTag = 0x02;
        public const byte BitStringTag = 0x03;
        public const byte SequenceTag = 0x30;

        /// <summary>
        /// Builds the tag-length-value encoding of the data under the given tag
        /// </summary>
        public static ICollection<byte> Build(byte tag, ICollection<byte> data)
        {
            var result = new List<byte> { tag };

            // Lengths under 128 take one byte, so 13 data bytes give 0x0D.
            if (data.Count < 128)
            {
                result.Add(checked((byte)data.Count));
            }
            else
            {
                // Long form: the count becomes big-endian bytes with leading zeros dropped,
                // preceded by 0x80 ORed with their number, so 300 bytes give 0x82 0x01 0x2C.
                var lengthBytes = BitConverter.GetBytes(data.Count);
                if (BitConverter.IsLittleEndian)
                    lengthBytes = lengthBytes.Reverse().ToArray();

                // data.Count is at least 128 here, so a nonzero byte always ends this loop.
                while (lengthBytes.First() == 0)
                    lengthBytes = lengthBytes.Skip(1).ToArray();

                result.Add(checked((byte)(lengthBytes.Length | 0x80)));
                result.AddRange(lengthBytes);
            }

            result.AddRange(data);
            return result;
        }

        public static ICollection<byte> Build(byte tag, params ICollection<byte>[] data)
        {
            // Concatenates the parts in order and encodes them as one value; passing no parts
            // makes Aggregate throw.
            return Build(tag, data.Aggregate((first, second) => first.Concat(second).ToList()).ToList());
        }
    }
}
