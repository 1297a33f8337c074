// Stand-in for a physical smart card: placeholder answering every APDU with 6D00 until the
// card simulation is written.
using System;
using System.IO;

namespace PCSC
{
    public class SimulatedCard
    {
        public byte[] Atr { get; private set; } = new byte[0];
        public SCardProtocol Protocol { get; private set; } = SCardProtocol.T1;

        public static SimulatedCard Load(string path)
        {
            File.ReadAllText(path);
            return new SimulatedCard();
        }

        public void Reset()
        {
        }

        public byte[] Process(byte[] apdu)
        {
            return new byte[] { 0x6D, 0x00 };
        }
    }
}
