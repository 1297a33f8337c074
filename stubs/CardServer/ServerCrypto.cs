// Stands in for the cryptography of the card management service (MS) and the QR card-data service
// (Dalradex): the registration one-time code, encryption to an app instance's public key, the
// schemes' AES keys and RSA-SHA1 signatures, written from what the SDK checks.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace CardServer
{
    public static class ServerCrypto
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Six-digit one-time code over 5-second steps: HMAC-SHA1 keyed with the API key over the
        /// big-endian step counter followed by the ASCII modifier, dynamically truncated.
        /// </summary>
        public static int Totp(byte[] key, DateTime timeUtc, string modifier)
        {
            var counter = (timeUtc - Epoch).Ticks / TimeSpan.FromSeconds(5).Ticks;
            var message = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(counter));
            if (!string.IsNullOrEmpty(modifier))
            {
                var extra = Encoding.ASCII.GetBytes(modifier);
                Array.Resize(ref message, 8 + extra.Length);
                extra.CopyTo(message, 8);
            }
            using (var hmac = new HMACSHA1(key))
            {
                var hash = hmac.ComputeHash(message);
                int start = hash[hash.Length - 1] & 0xF;
                int value = ((hash[start] & 0x7f) << 24) | (hash[start + 1] << 16) | (hash[start + 2] << 8) | hash[start + 3];
                return value % 1000000;
            }
        }

        /// <summary>Encrypts data to a Base64 SubjectPublicKeyInfo public key (PKCS#1 v1.5).</summary>
        public static byte[] EncryptToPublicKey(string publicKeyBase64, byte[] data)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyBase64), out _);
                return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }

        /// <summary>True when the text is a Base64 SubjectPublicKeyInfo RSA key.</summary>
        public static bool IsRsaPublicKey(string publicKeyBase64)
        {
            try
            {
                using (var rsa = RSA.Create())
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyBase64), out _);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>RSA-SHA1 PKCS#1 signature with a Base64 PKCS#8 private key.</summary>
        public static byte[] Sign(string privateKeyBase64, byte[] data)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKeyBase64), out _);
                return rsa.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>Modulus and exponent of a Base64 PKCS#8 private key's public half.</summary>
        public static RSAParameters PublicParameters(string privateKeyBase64)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKeyBase64), out _);
                return rsa.ExportParameters(false);
            }
        }

        /// <summary>AES-256-CBC with PKCS#7 padding, Base64 of the cipher text.</summary>
        public static string AesEncrypt(byte[] key, byte[] iv, string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv, PaddingMode.PKCS7));
            }
        }
    }
}
