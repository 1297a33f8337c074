/*
 * Encrypts and decrypts with RijndaelManaged under a 32-byte key and 16-byte IV held in static
 * fields, so every instance shares them and output of one instance decrypts in another. Strings go
 * UTF-8, cipher, Base64; Decrypt(string) runs the reverse.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CalleTec.Model
{
    public class SimpleCrypto
    {
        #region Backing Fields

        private ICryptoTransform EncryptorTransform, DecryptorTransform;
        private UTF8Encoding UTFEncoder;
        private static byte[] key = new byte[32];
        private static byte[] vector = new byte[16];
        #endregion

        // Constructor    
        public SimpleCrypto()
        {
            // RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding; the 16-byte
            // vector fits that block.
            RijndaelManaged RMCrypto = new RijndaelManaged();
            EncryptorTransform = RMCrypto.CreateEncryptor(key, vector);
            DecryptorTransform = RMCrypto.CreateDecryptor(key, vector);
            UTFEncoder = new System.Text.UTF8Encoding();
        }

        // Encrypt a string    
        public string Encrypt(string unencrypted)
        {
            return System.Convert.ToBase64String(Encrypt(UTFEncoder.GetBytes(unencrypted)));
        }

        // Decrypt a string    
        public string Decrypt(string encrypted)
        {
            // Non-Base64 text throws FormatException before any decryption.
            return UTFEncoder.GetString(Decrypt(System.Convert.FromBase64String(encrypted)));
        }

        // Encrypt bytes    
        public byte[] Encrypt(byte[] buffer)
        {
            return Transform(buffer, EncryptorTransform);
        }

        // Decrypt bytes    
        public byte[] Decrypt(byte[] buffer)
        {
            return Transform(buffer, DecryptorTransform);
        }

        // processes the transformation    
        protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
        {
            // Disposing the CryptoStream flushes the final padded block into the MemoryStream, and
            // ToArray still works on a closed MemoryStream, so the result is read after the using
            // block.
            MemoryStream stream = new MemoryStream();
            using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
            {
                cs.Write(buffer, 0, buffer.Length);
            }
            return stream.ToArray();
        }
    }
}
