// Stand-in for the ResponseApduStatus enum of the outside ISO 7816 APDU package the SDK
// uses: the status words it checks, valued as the status word (SW1 * 256 + SW2).
namespace Iso7816.Reference
{
    public enum ResponseApduStatus : ushort
    {
        /// <summary>90 00</summary>
        Success = 0x9000,
        /// <summary>62 82: end of file or record reached before Le bytes were read</summary>
        WarningEofReached = 0x6282,
        /// <summary>61 xx: xx more response bytes are waiting</summary>
        WarningBytesRemaining = 0x6100,
    }
}
