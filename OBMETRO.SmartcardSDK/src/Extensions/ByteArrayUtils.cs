using System.Linq;

namespace OBMETRO.SmartcardSDK.Extensions
{
    internal static class ByteArrayUtils
    {
        /// <summary>
        /// Compares two arrays by content; two nulls are equal, a null and an array are not.
        /// </summary>
        public static bool ArraysEqual(byte[] left, byte[] right)
        {
            if (left == null || right == null)
            {
                return left == right;
            }

            return left.SequenceEqual(right);
        }
    }
}
