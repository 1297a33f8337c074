/*
 * Encodes an RSA public key as a DER SubjectPublicKeyInfo built from TLV pieces.
 */
using System.Linq;
using System.Security.Cryptography;

namespace OBMETRO.SmartcardSDK.Crypto.Extensions
{
    /// <summary>
    /// RSA Stuff
    /// </summary>
    public static class RSACryptoServiceProviderExtensions
    {

        public static byte[] ExportX509(this RSA rsa)
        {
            var parameters = rsa.ExportParameters(false);

            // A leading zero byte keeps the INTEGER positive when the modulus's top bit is set.
            var modulus = TLV.Build(TLV.IntegerTag, new byte[] { 0 }.Concat(parameters.Modulus).ToList());
            var exponent = TLV.Build(TLV.IntegerTag, parameters.Exponent);
            var rsaAlgorithmIdentifier = new byte[] { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };

            // The BIT STRING's first byte 0x00 states that no bits are unused.
            return TLV.Build(TLV.SequenceTag, rsaAlgorithmIdentifier, TLV.Build(TLV.BitStringTag, new byte[] { 0x00 }, TLV.Build(TLV.SequenceTag, modulus, exponent))).ToArray();
        }
    }
}
