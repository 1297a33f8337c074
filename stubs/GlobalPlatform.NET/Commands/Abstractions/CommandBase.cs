// Stand-in for the command-builder base of the outside GlobalPlatform command library the SDK
// uses: CommandBase<TCommand, TBuilder>.Build starts a new command at its first builder step.
using Iso7816;

namespace GlobalPlatform.NET.Commands.Abstractions
{
    /// <summary>
    /// Base of every command builder; the command class is itself every step of its builder.
    /// </summary>
    public abstract class CommandBase<TCommand, TBuilder> : IApduBuilder
        where TCommand : CommandBase<TCommand, TBuilder>, TBuilder, new()
    {
        public static TBuilder Build => new TCommand();

        public abstract CommandApdu AsApdu();
    }

    /// <summary>
    /// Last step of every builder: the finished command APDU.
    /// </summary>
    public interface IApduBuilder
    {
        CommandApdu AsApdu();
    }
}
