// Stand-in for the GlobalPlatform SELECT command builder of the outside library the SDK uses:
// SELECT by AID, first or only occurrence: 00 A4 04 00 Lc AID 00; the issuer security domain is
// selected by the same command with no AID: 00 A4 04 00 00.
using Iso7816;
using GlobalPlatform.NET.Commands.Abstractions;

namespace GlobalPlatform.NET.Commands
{
    public interface ISelectCommandScopePicker
    {
        ISelectCommandApplicationPicker SelectFirstOrOnlyOccurrence();
        IApduBuilder SelectIssuerSecurityDomain();
    }

    public interface ISelectCommandApplicationPicker
    {
        IApduBuilder Of(byte[] aid);
    }

    public class SelectCommand : CommandBase<SelectCommand, ISelectCommandScopePicker>, ISelectCommandScopePicker, ISelectCommandApplicationPicker
    {
        private byte[] aid = new byte[0];

        public ISelectCommandApplicationPicker SelectFirstOrOnlyOccurrence()
        {
            return this;
        }

        public IApduBuilder SelectIssuerSecurityDomain()
        {
            aid = new byte[0];
            return this;
        }

        public IApduBuilder Of(byte[] aid)
        {
            this.aid = aid;
            return this;
        }

        public override CommandApdu AsApdu()
        {
            return new CommandApdu { CLA = 0x00, INS = 0xA4, P1 = 0x04, P2 = 0x00, CommandData = aid, Le = new byte[] { 0x00 } };
        }
    }
}
