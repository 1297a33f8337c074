/*
 * Runs AES over a whole byte array in one call, encrypting or decrypting by a flag, and returns
 * the output as a new array.
 */
using System.Security.Cryptography;
using System.IO;

namespace OBMETRO.SmartcardSDK.Crypto
{
    internal static class AES
    {
        internal static byte[] Transform(byte[] data,byte[] key, int keySize, byte[] iv,CipherMode mode,PaddingMode paddingMode, bool encrypting)
        {
#pragma warning disable CA1416
            // KeySize is set before Key because changing KeySize discards any key already set.
            var aes = new AesCryptoServiceProvider
            {
                Mode = mode,
                IV = iv,
                Padding=paddingMode,
                KeySize = keySize,
                Key = key
            };
#pragma warning restore CA1416

            ICryptoTransform cryptoTransform;

            if (encrypting) cryptoTransform = aes.CreateEncryptor();
            else cryptoTransform = aes.CreateDecryptor();

            using (var ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so ms is read only
                // after this using ends.
                using (var cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
                    cryptoStream.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }
    }
}
