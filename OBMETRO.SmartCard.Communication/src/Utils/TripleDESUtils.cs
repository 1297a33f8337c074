using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OBMETRO.SmartCard.Communication.Utils
{
    /// <summary>
    /// Utility class for Triple DES encryption and decryption of strings
    /// </summary>
    public static class TripleDESUtils
    {
        /// <summary>
        /// Encrypts a text using Triple DES with supplied key and initialization vector
        /// </summary>
        /// <param name="Data">Text to encrypt</param>
        /// <param name="Key">Triple DES Key</param>
        /// <param name="IV">Triple DES Initialization vector</param>
        /// <returns>Array of encrypted bytes</returns>
        public static byte[] EncryptTextToMemory(string Data, byte[] Key, byte[] IV)
        {
            // Only CryptographicException is caught. A null Data or key, or a key or IV of the
            // wrong length, can throw other exceptions out to the caller.
            try
            {
                // Create a MemoryStream.
                var ms = new MemoryStream();

                // Create a new Triple DES object
                var alg = TripleDES.Create();

                // Create a CryptoStream using the MemoryStream 
                // and the passed key and initialization vector (IV).
                var cs = new CryptoStream(ms,
                   alg.CreateEncryptor(Key, IV),
                   CryptoStreamMode.Write);

                // Convert the passed data to an array of bytes.
                var byteData = new ASCIIEncoding().GetBytes(Data);

                // Write the bytes to the encryption stream
                cs.Write(byteData, 0, byteData.Length);

                // Complete the encryption process.
                cs.FlushFinalBlock();

                // Convert the encrypted stream to an array of bytes.
                var encryptedData = ms.ToArray();

                // Close both streams.
                cs.Close();
                // These streams are closed only on the success path. If an exception is thrown,
                // they are left to the garbage collector.
                ms.Close();

                // Return the encrypted data.
                return encryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                // Null on failure; the message goes only to the console.
                return null;
            }
        }

        /// <summary>
        /// Encrypts an array of bytes using Triple DES with supplied key and initialization vector
        /// </summary>
        /// <param name="Data">Array of bytes to encrypt</param>
        /// <param name="Key">Triple DES Key</param>
        /// <param name="IV">Triple DES Initialization vector</param>
        /// <returns>Array of encrypted bytes</returns>
        public static byte[] EncryptToMemory(byte[] Data, byte[] Key, byte[] IV)
        {
            try
            {
                // Create a MemoryStream.
                var ms = new MemoryStream();

                // Create a new Triple DES object
                var alg = TripleDES.Create();

                // Create a CryptoStream using the MemoryStream 
                // and the passed key and initialization vector (IV).
                var cs = new CryptoStream(ms,
                   alg.CreateEncryptor(Key, IV),
                   CryptoStreamMode.Write);

                // Write the bytes to the encryption stream
                cs.Write(Data, 0, Data.Length);

                // Complete the encryption process.
                cs.FlushFinalBlock();

                // Convert the encrypted stream to an array of bytes.
                var encryptedData = ms.ToArray();

                // Close both streams.
                cs.Close();
                ms.Close();

                // Return the encrypted data.
                return encryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Decrypts a string using Triple DES
        /// </summary>
        /// <param name="Data">Text to decrypt</param>
        /// <param name="Key">Triple DES Key</param>
        /// <param name="IV">Triple DES Initialization vector</param>
        /// <returns>Array of encrypted bytes</returns>
        public static string DecryptTextFromMemory(byte[] Data, byte[] Key, byte[] IV)
        {
            try
            {
                // Create a new MemoryStream 
                var ms = new MemoryStream(Data);

                // Create a new Triple DES object
                var alg = TripleDES.Create();

                // Create a CryptoStream using the MemoryStream 
                // and the passed key and initialization vector (IV).
                var cs = new CryptoStream(ms,
                   alg.CreateDecryptor(Key, IV),
                   CryptoStreamMode.Read);

                // Create buffer to hold the decrypted data.
                var byteData = new byte[Data.Length];

                // Read all the decrypted data out of the crypto stream; count is its length.
                var count = cs.ReadAtLeast(byteData, byteData.Length, false);

                // Convert the decrypted part of the buffer into a string and return it.
                return new ASCIIEncoding().GetString(byteData, 0, count);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }
    }
}
