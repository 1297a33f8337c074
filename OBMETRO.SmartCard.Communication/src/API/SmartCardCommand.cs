/*
 * Bundles one command's ID, type and message, the encoded and hex forms of the command and its
 * reply, the APDU object, and a transaction ID.
 */
namespace OBMETRO.SmartCard.Communication.API
{
    public class SmartCardCommand
    {
        public string CommandID;
        public string CommandType;
        public string Message;
        public string CommandEncoded;
        public string CommandHex;
        public string ReturnCommandEncoded;
        public string ReturnCommandHex;

        public ApduCommandData APDU;
        public string TransactionID;
    }
}
