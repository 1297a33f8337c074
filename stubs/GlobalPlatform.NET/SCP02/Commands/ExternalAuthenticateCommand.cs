// Stand-in for the GlobalPlatform EXTERNAL AUTHENTICATE command builder of the outside library the
// SDK uses: 84 82 securityLevel 00 08 hostCryptogram; the secure channel session then adds
// the C-MAC (Lc 10).
using Iso7816;
using GlobalPlatform.NET.Commands.Abstractions;
using GlobalPlatform.NET.SCP02.Reference;

namespace GlobalPlatform.NET.SCP02.Commands
{
    public interface ISecurityLevelPicker
    {
        IHostCryptogramPicker WithSecurityLevel(SecurityLevel securityLevel);
    }

    public interface IHostCryptogramPicker
    {
        IApduBuilder UsingHostCryptogram(byte[] hostCryptogram);
    }

    public class ExternalAuthenticateCommand : CommandBase<ExternalAuthenticateCommand, ISecurityLevelPicker>, ISecurityLevelPicker, IHostCryptogramPicker
    {
        private SecurityLevel securityLevel;
        private byte[] hostCryptogram;

        public IHostCryptogramPicker WithSecurityLevel(SecurityLevel securityLevel)
        {
            this.securityLevel = securityLevel;
            return this;
        }

        public IApduBuilder UsingHostCryptogram(byte[] hostCryptogram)
        {
            this.hostCryptogram = hostCryptogram;
            return this;
        }

        public override CommandApdu AsApdu()
        {
            return new CommandApdu { CLA = 0x84, INS = 0x82, P1 = (byte)securityLevel, P2 = 0x00, CommandData = hostCryptogram };
        }
    }
}
