// Stand-in for the secure channel entry point of the outside GlobalPlatform library the SDK
// uses: SecureChannel.Setup.Scp02()... starts the setup of an SCP02 session.
using GlobalPlatform.NET.SCP02;

namespace GlobalPlatform.NET
{
    public static class SecureChannel
    {
        public static SecureChannelSetup Setup => new SecureChannelSetup();
    }

    public class SecureChannelSetup
    {
        public Scp02SecureChannelSetup Scp02()
        {
            return new Scp02SecureChannelSetup();
        }
    }
}
