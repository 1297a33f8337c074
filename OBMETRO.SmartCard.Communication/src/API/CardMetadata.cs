/*
 * Holds two fixed card manager AIDs as static byte arrays, one for each Java Card generation
 * named.
 */
namespace OBMETRO.SmartCard.Communication.API
{
    public static class CardMetadata
    {
        public static byte[] JavaCard2CardManagerAID = new byte[] { 0xA0, 0x00, 0x00, 0x00, 0x03, 0x00, 0x00, 0x00 };
        public static byte[] JavaCard3CardManagerAID = new byte[] { 0xA0, 0x00, 0x00, 0x01, 0x51, 0x00, 0x00, 0x00 };
    }
}
