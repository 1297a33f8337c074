/*
 * Bundles the SDK's symmetric and RSA helpers: AES-256 in CBC mode with PKCS7 padding over bytes
 * or UTF-8 strings carried as Base64, RSA key pair creation, SHA-1 PKCS#1 v1.5 signatures and
 * PKCS#1 v1.5 encryption. RSA keys move between calls as JSON of RSAParametersSerializable, and
 * signing, verifying by JSON and RSA encryption and decryption read the key back through
 * ImportFromRSAKeyJson on each call. Public keys are also handed out as Base64 of ExportX509's DER
 * encoding. One shared random generator feeds GetRandomString.
 */
using OBMETRO.SmartcardSDK.Crypto.Extensions;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OBMETRO.SmartcardSDK.Crypto
{
    internal class CryptoHelper
    {
        #region Transform foo's
        /// <summary>
        /// Created once and reused by every GetRandomBytes call.
        /// </summary>
        private static RandomNumberGenerator random = RandomNumberGenerator.Create();
        /// <summary>
        /// The caller supplies the IV; AES-CBC needs it to be 16 bytes, and the same key and IV
        /// must be passed to Decrypt.
        /// </summary>
        public static byte[] Encrypt(byte[] SessionKey, byte[] IV, byte[] data)
        {
            return AES.Transform(data, SessionKey, 256, IV, CipherMode.CBC, PaddingMode.PKCS7, true);
        }

        public static byte[] Decrypt(byte[] SessionKey, byte[] IV, byte[] data)
        {
            return AES.Transform(data, SessionKey, 256, IV, CipherMode.CBC, PaddingMode.PKCS7, false);
        }
        #endregion

        /// <summary>
        /// Output is Base64 text, the form DecryptAndDecode and DecodeAndDecrypt accept.
        /// </summary>
        public static string EncryptAndEncode(byte[] SessionKey, byte[] IV, string cleartext)
        {
            byte[] data = Encoding.UTF8.GetBytes(cleartext);
            return Convert.ToBase64String(Encrypt(SessionKey, IV, data));
        }

        public static string DecryptAndDecode(byte[] SessionKey, byte[] IV, string encrypted)
        {
            byte[] data = Convert.FromBase64String(encrypted);
            var plaintext = Decrypt(SessionKey, IV, data);
            return Encoding.UTF8.GetString(plaintext,0,plaintext.Length);
        }

        /// <summary>
        /// Performs the same steps as DecryptAndDecode: Base64 decode, AES decrypt, then UTF-8
        /// decode.
        /// </summary>
        public static string DecodeAndDecrypt(byte[] SessionKey, byte[] IV, string encrypted)
        {
            byte[] data = Convert.FromBase64String(encrypted);
            var plaintext = Decrypt(SessionKey, IV, data);
            return Encoding.UTF8.GetString(plaintext, 0, plaintext.Length);
        }

        /// <summary>
        /// publicKey comes out as Base64 DER from ExportX509, while privateKey is JSON holding
        /// every parameter, private ones included, so it must stay secret.
        /// </summary>
        public static void GenerateRSAKeyPair(int Strength, out string publicKey, out string privateKey)
        {
            using (var rsa = new RSACryptoServiceProvider(Strength))
            {
                rsa.KeySize = Strength;
                var keypair = rsa.ExportX509();
                publicKey = Convert.ToBase64String(keypair.ToArray());
                privateKey = ExportRSAKeysToJson(rsa);
            }
        }

        /// <summary>
        /// The JSON must include the private parameters, because a public-only key cannot sign.
        /// </summary>
        public static byte[] SignData(byte[] BytesToSign, string PrivateKeyJson)
        {
            using(RSA rsa = ImportFromRSAKeyJson(PrivateKeyJson))
            {
                return rsa.SignData(BytesToSign, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
        }

        public static bool VerifySignature(byte[] BytesToVerify, byte[] Signature, string PublicKeyJson)
        {
            using (RSA rsa = ImportFromRSAKeyJson(PublicKeyJson))
            {
                return VerifySignature(BytesToVerify, Signature, rsa);
            }
        }

        /// <summary>
        /// Modulus and Exponent are raw big-endian bytes, as RSAParameters expects.
        /// </summary>
        public static bool VerifySignature(byte[] BytesToVerify, byte[] Signature, byte[] Modulus, byte[] Exponent)
        {
            var parameters = new RSAParameters() { Exponent = Exponent, Modulus = Modulus };
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportParameters(parameters);
                return VerifySignature(BytesToVerify, Signature, rsa);
            }
        }


        /// <summary>
        /// Both other verify overloads end here, so every check uses SHA-1 with PKCS#1 v1.5 padding
        /// and must match SignData.
        /// </summary>
        public static bool VerifySignature(byte[] BytesToVerify, byte[] Signature, RSA RSAPublicKey)
        {
            return RSAPublicKey.VerifyData(BytesToVerify, Signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }

        static string ExportRSAKeysToJson(RSA rsa)
        {
            RSAParameters rsaParameters = rsa.ExportParameters(true);
            return Newtonsoft.Json.JsonConvert.SerializeObject(new RSAParametersSerializable(rsaParameters));
        }

        /// <summary>
        /// Parses JSON written by ExportRSAKeysToJson; callers in this class dispose the returned
        /// key through using.
        /// </summary>
        static RSA ImportFromRSAKeyJson(string rsaKeysJson)
        {
            RSAParameters parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<RSAParametersSerializable>(rsaKeysJson).RSAParameters;
            var rsa = RSA.Create();
            rsa.ImportParameters(parameters);

            return rsa;
        }

        /// <summary>
        /// Turns a key JSON into the same Base64 DER public key form that GenerateRSAKeyPair
        /// returns.
        /// </summary>
        public static string GetRSAPublicKey(string rsaKeysJson)
        {
            RSAParameters parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<RSAParametersSerializable>(rsaKeysJson).RSAParameters;
            var rsa = RSA.Create();
            rsa.ImportParameters(parameters);

            return Convert.ToBase64String(rsa.ExportX509().ToArray());
        }

        /// <summary>
        /// Encryption uses only the public part of the key; with PKCS#1 v1.5 the input may be at
        /// most the modulus length minus 11 bytes, for example 245 bytes with a 2048-bit key.
        /// </summary>
        public static byte[] RSAEncryptData(byte[] data, string PrivateKeyJson)
        {
            using (RSA rsa = ImportFromRSAKeyJson(PrivateKeyJson))
            {
                return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }

        public static byte[] RSADecryptData(byte[] data, string PrivateKeyJson)
        {
            using (RSA rsa = ImportFromRSAKeyJson(PrivateKeyJson))
            {
                return rsa.Decrypt(data, RSAEncryptionPadding.Pkcs1);
            }
        }

        /// <summary>
        /// Each character comes from one random byte taken modulo the charset length, so byte 200
        /// with a charset of 62 characters would pick position 14; length 0 gives an empty string.
        /// </summary>
        public static string GetRandomString(int length)
        {
            const string charset = Obfuscation.SmartDeviceId.Charset_Cryptographfy_CryptoHelper_ALoB712D8f87d21klk99WEEED_ASDn81klJSSKSS_ASD90A79D;
            var randomBytes = GetRandomBytes(length);
            var chars = new char[length];
            for (int i = 0; i < chars.Length; i++)
            {
                int pos = randomBytes[i] % charset.Length;
                chars[i] = charset[pos];
            }

            return new string(chars);
        }

        static byte[] GetRandomBytes(int length)
        {
            var bytes = new byte[length];
            random.GetBytes(bytes);
            return bytes;
        }
    }
}
