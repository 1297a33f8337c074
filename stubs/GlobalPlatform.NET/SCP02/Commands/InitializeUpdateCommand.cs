// Stand-in for the GlobalPlatform INITIALIZE UPDATE command builder of the outside library the SDK
// uses: 80 50 keyVersion 00 08 hostChallenge 00, with a fresh random 8-byte host challenge.
using System.Security.Cryptography;
using Iso7816;
using GlobalPlatform.NET.Commands.Abstractions;

namespace GlobalPlatform.NET.SCP02.Commands
{
    public interface IInitializeUpdateKeyVersionPicker
    {
        IInitializeUpdateHostChallengePicker WithKeyVersion(byte keyVersion);
    }

    public interface IInitializeUpdateHostChallengePicker
    {
        /// <summary>
        /// Draws a random host challenge for the command and hands it out for the secure channel setup.
        /// </summary>
        IApduBuilder WithHostChallenge(out byte[] hostChallenge);
    }

    public class InitializeUpdateCommand : CommandBase<InitializeUpdateCommand, IInitializeUpdateKeyVersionPicker>, IInitializeUpdateKeyVersionPicker, IInitializeUpdateHostChallengePicker
    {
        private byte keyVersion;
        private byte[] hostChallenge;

        public IInitializeUpdateHostChallengePicker WithKeyVersion(byte keyVersion)
        {
            this.keyVersion = keyVersion;
            return this;
        }

        public IApduBuilder WithHostChallenge(out byte[] hostChallenge)
        {
            hostChallenge = RandomNumberGenerator.GetBytes(8);
            this.hostChallenge = hostChallenge;
            return this;
        }

        public override CommandApdu AsApdu()
        {
            return new CommandApdu { CLA = 0x80, INS = 0x50, P1 = keyVersion, P2 = 0x00, CommandData = hostChallenge, Le = new byte[] { 0x00 } };
        }
    }
}
