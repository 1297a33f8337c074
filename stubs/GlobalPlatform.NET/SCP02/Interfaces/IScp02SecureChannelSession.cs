// Stand-in for the SCP02 secure channel session contract of the outside GlobalPlatform library the
// SDK uses.
using Iso7816;

namespace GlobalPlatform.NET.SCP02.Interfaces
{
    public interface IScp02SecureChannelSession
    {
        /// <summary>
        /// The host cryptogram for EXTERNAL AUTHENTICATE.
        /// </summary>
        byte[] HostCryptogram { get; }

        /// <summary>
        /// Wraps the command in place: the first command (EXTERNAL AUTHENTICATE) always gets a C-MAC,
        /// later ones when the security level asks for it.
        /// </summary>
        void SecureApdu(CommandApdu apdu);
    }
}
