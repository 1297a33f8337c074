/*
 * Converts between byte arrays and text, either as lowercase hex, by parsing hex back into bytes
 * (with a variant that doesn't throw), or as base 36. It also removes one set of byte arrays from
 * another by comparing their contents rather than their references. That comparison goes through a
 * comparer that defers to ByteArrayUtils.ArraysEqual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Numerics;

namespace OBMETRO.SmartcardSDK.Extensions
{
    internal class ByteArrayEqualityComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] left, byte[] right)
        {
            return ByteArrayUtils.ArraysEqual(left, right);
        }

        /// <summary>
        /// Every array hashes to 0, so Except puts all keys in one bucket and decides each match by
        /// Equals alone, and arrays with equal content always agree on their hash.
        /// </summary>
        public int GetHashCode(byte[] key)
        {
            return 0;
        }
    }

    public static class ByteExtensionMethods
    {
        public static string ToHex(this byte value)
        {
            return new byte[] { value }.ToHex();
        }

        /// <summary>
        /// BitConverter gives uppercase pairs joined by dashes, and lowering them turns {0x0A,
        /// 0xFF} into "0a-ff".
        /// </summary>
        public static string ToHex(this byte[] bytes)
        {
            return BitConverter.ToString(bytes).ToLower();
        }

        /// <summary>
        /// Each dash is swapped for the separator, so {0x0A, 0xFF} with ":" gives "0a:ff".
        /// </summary>
        public static string ToHex(this byte[] bytes, string separator)
        {
            return bytes.ToHex().Replace("-", separator);
        }

        public static byte[] ToBytes(this string hex)
        {
            // Percent escapes such as %2F are deleted outright, not decoded, before dashes and
            // spaces are dropped. What remains must be an even number of hex digits.
            hex = Regex.Replace(hex, "%([A-F0-9]{2})", string.Empty, RegexOptions.IgnoreCase);
            hex = hex.Replace("-", string.Empty).Replace(" ", string.Empty);

            if (hex.Length % 2 != 0)
            {
                throw new ArgumentException("the length of hex strings needs to be a multiple of two");
            }

            // Every even offset starts a two-character pair parsed in base 16, so "0aff" becomes
            // {0x0A, 0xFF}; a pair that isn't hex throws FormatException.
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        public static bool TryToBytes(this string hex, out byte[] bytes)
        {
            try {
                bytes = hex.ToBytes();
                return true;
            }
            catch {
                bytes = new byte[0];
                return false;
            }
        }

        public static string ToBase36String(this byte[] bytes)
        {
            // A reversed copy is used, so the caller's array is left as it was.
            if (BitConverter.IsLittleEndian)
            {
                bytes = (byte[])bytes.Clone();
                Array.Reverse(bytes);
            }

            // BigInteger reads little-endian two's complement, so after the reversal the first
            // input byte is the most significant, and a set top bit makes the value negative.
            var target = new BigInteger(bytes);
            var str = new System.Text.StringBuilder();

            while (target != 0)
            {
                BigInteger remainder;
                target = BigInteger.DivRem(target, 36, out remainder);
                // Math.Abs turns the negative remainders of a negative value into digits of its
                // magnitude. A zero input skips the loop and returns an empty string. Example:
                // {0x01, 0x00} is 256 = 7*36 + 4, giving "74".
                str.Insert(0, "0123456789abcdefghijklmnopqrstuvwxyz"[Math.Abs((int)remainder)]);
            }

            return str.ToString();
        }

        public static IEnumerable<byte[]> ApartFrom(this IEnumerable<byte[]> first, IEnumerable<byte[]> second)
        {
            // Except also drops repeats within first, so each content appears at most once in the
            // result.
            return first.Except(second, new ByteArrayEqualityComparer());
        }
    }
}
