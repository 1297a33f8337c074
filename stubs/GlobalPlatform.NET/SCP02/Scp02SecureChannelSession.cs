// Stand-in for the SCP02 secure channel session of the outside GlobalPlatform library the SDK
// uses: adds the C-MAC (option 15) to the commands sent in the session.
using System.Linq;
using Iso7816;
using GlobalPlatform.NET.Crypto;
using GlobalPlatform.NET.SCP02.Interfaces;
using GlobalPlatform.NET.SCP02.Reference;

namespace GlobalPlatform.NET.SCP02
{
    internal class Scp02SecureChannelSession : IScp02SecureChannelSession
    {
        private readonly SecurityLevel securityLevel;
        private readonly byte[] sessionMacKey;
        private byte[] lastMac;

        internal Scp02SecureChannelSession(SecurityLevel securityLevel, byte[] sessionMacKey, byte[] hostCryptogram)
        {
            this.securityLevel = securityLevel;
            this.sessionMacKey = sessionMacKey;
            HostCryptogram = hostCryptogram;
        }

        public byte[] HostCryptogram { get; }

        /// <summary>
        /// C-MAC on the modified APDU: CLA |= 04 and Lc + 8 go into the MAC, which is a retail MAC
        /// with the C-MAC session key over header, Lc and data; the ICV is zero for the first command
        /// (EXTERNAL AUTHENTICATE) and the previous C-MAC encrypted with the key's first half after it.
        /// The MAC is appended to the data; Le stays.
        /// </summary>
        public void SecureApdu(CommandApdu apdu)
        {
            if (lastMac != null && !securityLevel.HasFlag(SecurityLevel.CMac))
            {
                return;
            }
            byte[] icv = lastMac == null ? new byte[8] : Scp02Cryptography.EncryptIcv(sessionMacKey, lastMac);
            byte[] data = apdu.CommandData ?? new byte[0];
            apdu.CLA |= 0x04;
            byte[] macInput = new byte[] { apdu.CLA, apdu.INS, apdu.P1, apdu.P2, (byte)(data.Length + 8) }.Concat(data).ToArray();
            lastMac = Scp02Cryptography.RetailMac(sessionMacKey, icv, macInput);
            apdu.CommandData = data.Concat(lastMac).ToArray();
        }
    }
}
