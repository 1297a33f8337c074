// Stand-in for the SCP02 cryptography of the outside GlobalPlatform library the SDK uses,
// written on .NET's TripleDES and DES: session key derivation, cryptograms (full 3DES CBC-MAC),
// C-MAC (retail MAC) and ICV encryption, all with ISO 9797-1 method 2 padding.
using System;
using System.Linq;
using System.Security.Cryptography;

namespace GlobalPlatform.NET.Crypto
{
    internal static class Scp02Cryptography
    {
        /// <summary>
        /// Session key: 3DES-CBC, zero IV, of 01 | type | sequence counter (2) | 00 x12 under the static key.
        /// </summary>
        internal static byte[] DeriveSessionKey(byte[] staticKey, byte type, byte[] sequenceCounter)
        {
            var derivationData = new byte[16];
            derivationData[0] = 0x01;
            derivationData[1] = type;
            derivationData[2] = sequenceCounter[0];
            derivationData[3] = sequenceCounter[1];
            using (var tdes = TripleDES.Create())
            {
                tdes.Key = ThreeKeyForm(staticKey);
                return tdes.EncryptCbc(derivationData, new byte[8], PaddingMode.None);
            }
        }

        /// <summary>
        /// Card and host cryptograms: last block of 3DES-CBC, zero IV, over the padded data.
        /// </summary>
        internal static byte[] FullTripleDesMac(byte[] key, byte[] data)
        {
            using (var tdes = TripleDES.Create())
            {
                tdes.Key = ThreeKeyForm(key);
                return tdes.EncryptCbc(Pad(data), new byte[8], PaddingMode.None).Skip(data.Length / 8 * 8).ToArray();
            }
        }

        /// <summary>
        /// Retail MAC (ISO 9797-1 algorithm 3): single DES-CBC with the key's first half from the
        /// ICV over every block but the last, then 3DES of the last block.
        /// </summary>
        internal static byte[] RetailMac(byte[] key, byte[] icv, byte[] data)
        {
            byte[] padded = Pad(data);
            byte[] chain = icv;
            if (padded.Length > 8)
            {
                using (var des = DES.Create())
                {
                    des.Key = key.Take(8).ToArray();
                    chain = des.EncryptCbc(padded.Take(padded.Length - 8).ToArray(), icv, PaddingMode.None).Skip(padded.Length - 16).ToArray();
                }
            }
            byte[] last = padded.Skip(padded.Length - 8).Select((b, i) => (byte)(b ^ chain[i])).ToArray();
            using (var tdes = TripleDES.Create())
            {
                tdes.Key = ThreeKeyForm(key);
                return tdes.EncryptEcb(last, PaddingMode.None);
            }
        }

        /// <summary>
        /// ICV for the next C-MAC (option 15): the last C-MAC encrypted by single DES with the key's first half.
        /// </summary>
        internal static byte[] EncryptIcv(byte[] key, byte[] mac)
        {
            using (var des = DES.Create())
            {
                des.Key = key.Take(8).ToArray();
                return des.EncryptEcb(mac, PaddingMode.None);
            }
        }

        /// <summary>
        /// A 16-byte (two-key) 3DES key as K1 K2 K1: the same cipher, in the 24-byte form that
        /// OpenSSL 3 accepts (it refuses 16-byte keys on Linux).
        /// </summary>
        private static byte[] ThreeKeyForm(byte[] key)
        {
            return key.Length == 16 ? key.Concat(key.Take(8)).ToArray() : key;
        }

        /// <summary>
        /// ISO 9797-1 method 2: 80 then zeros up to a multiple of 8 bytes.
        /// </summary>
        private static byte[] Pad(byte[] data)
        {
            var padded = new byte[(data.Length / 8 + 1) * 8];
            Buffer.BlockCopy(data, 0, padded, 0, data.Length);
            padded[data.Length] = 0x80;
            return padded;
        }
    }
}
