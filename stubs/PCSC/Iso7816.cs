// Stand-in for the PC/SC wrapper's APDU classes (namespace PCSC.Iso7816) as
// OBMETRO.SmartCard.Communication calls them:
// short command APDUs of case 2 and 4 and the answers to them.
using System;

namespace PCSC.Iso7816
{
    /// <summary>ISO 7816-4 command case.</summary>
    public enum IsoCase
    {
        Case2Short = 2,
        Case4Short = 4
    }

    /// <summary>A short command APDU built from its fields.</summary>
    public class CommandApdu
    {
        public CommandApdu(IsoCase isoCase, SCardProtocol protocol)
        {
            Case = isoCase;
            Protocol = protocol;
        }

        public IsoCase Case { get; private set; }
        public SCardProtocol Protocol { get; private set; }
        public byte CLA { get; set; }
        public byte INS { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        /// <summary>Expected answer length; 0 asks for up to 256 bytes.</summary>
        public int Le { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// Case 2: header, Le. Case 4: header, Lc, data, Le (no Le on T=0, where the answer comes
        /// through GET RESPONSE).
        /// </summary>
        public byte[] ToArray()
        {
            var data = Data ?? new byte[0];
            if (Case == IsoCase.Case2Short)
            {
                return new byte[] { CLA, INS, P1, P2, (byte)Le };
            }
            if (data.Length == 0 || data.Length > 255)
            {
                throw new InvalidOperationException("Case 4 short APDU needs 1 to 255 data bytes");
            }
            var withLe = Protocol != SCardProtocol.T0;
            var apdu = new byte[5 + data.Length + (withLe ? 1 : 0)];
            apdu[0] = CLA;
            apdu[1] = INS;
            apdu[2] = P1;
            apdu[3] = P2;
            apdu[4] = (byte)data.Length;
            Array.Copy(data, 0, apdu, 5, data.Length);
            if (withLe)
            {
                apdu[apdu.Length - 1] = (byte)Le;
            }
            return apdu;
        }
    }

    /// <summary>An answer APDU: data followed by SW1 SW2.</summary>
    public class ResponseApdu
    {
        public ResponseApdu(byte[] response, IsoCase isoCase, SCardProtocol protocol)
        {
            FullApdu = response ?? new byte[0];
            Case = isoCase;
            Protocol = protocol;
        }

        public byte[] FullApdu { get; private set; }
        public IsoCase Case { get; private set; }
        public SCardProtocol Protocol { get; private set; }

        public bool IsValid { get { return FullApdu.Length >= 2; } }
        public byte SW1 { get { return FullApdu[FullApdu.Length - 2]; } }
        public byte SW2 { get { return FullApdu[FullApdu.Length - 1]; } }
        public int StatusWord { get { return (SW1 << 8) | SW2; } }
        public bool HasData { get { return FullApdu.Length > 2; } }
        public int DataSize { get { return HasData ? FullApdu.Length - 2 : 0; } }

        /// <summary>The data without the status word; null when the answer is only a status word.</summary>
        public byte[] GetData()
        {
            if (!HasData)
            {
                return null;
            }
            var data = new byte[FullApdu.Length - 2];
            Array.Copy(FullApdu, data, data.Length);
            return data;
        }
    }
}
