// Stand-in for the PC/SC wrapper library (namespace PCSC) as OBMETRO.SmartCard.Communication and
// OBMETRO.SmartcardSDK call it. There is no PC/SC service here: the context, reader and transmit
// calls go to SimulatedReader, one reader device holding a simulated card loaded from a card file.
using System;

namespace PCSC
{
    /// <summary>Transmission protocol of a connection.</summary>
    public enum SCardProtocol
    {
        Unset = 0,
        T0 = 1,
        T1 = 2,
        Any = T0 | T1
    }

    /// <summary>Scope of a resource manager context.</summary>
    public enum SCardScope
    {
        User = 0,
        Terminal = 1,
        System = 2
    }

    /// <summary>Result of a PC/SC call.</summary>
    public enum SCardError
    {
        Success = 0,
        InvalidHandle,
        InsufficientBuffer,
        UnknownReader,
        NoSmartcard,
        RemovedCard
    }

    /// <summary>How a connection shares the card with other applications.</summary>
    public enum SCardShareMode
    {
        Exclusive = 1,
        Shared = 2
    }

    /// <summary>What happens to the card when a connection ends.</summary>
    public enum SCardReaderDisposition
    {
        Leave = 0,
        Reset = 1
    }

    /// <summary>Makes resource manager contexts.</summary>
    public interface IContextFactory
    {
        ISCardContext Establish(SCardScope scope);
    }

    /// <summary>A resource manager context: lists readers and their state.</summary>
    public interface ISCardContext : IDisposable
    {
        string[] GetReaders();
        SCardReaderState GetReaderStatus(string readerName);
    }

    /// <summary>The factory of contexts over the simulated reader.</summary>
    public class ContextFactory : IContextFactory
    {
        public static IContextFactory Instance { get; } = new ContextFactory();

        public ISCardContext Establish(SCardScope scope)
        {
            return new SCardContext();
        }
    }

    /// <summary>A context over the simulated reader.</summary>
    public class SCardContext : ISCardContext
    {
        private bool _disposed;

        public string[] GetReaders()
        {
            CheckValid();
            return new[] { SimulatedReader.ReaderName };
        }

        public SCardReaderState GetReaderStatus(string readerName)
        {
            CheckValid();
            if (readerName != SimulatedReader.ReaderName)
            {
                throw new InvalidOperationException("Unknown reader " + readerName);
            }
            var card = SimulatedReader.Card;
            return new SCardReaderState { ReaderName = readerName, Atr = card == null ? new byte[0] : card.Atr };
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private void CheckValid()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(SCardContext));
            }
        }
    }

    /// <summary>State of one reader.</summary>
    public class SCardReaderState
    {
        public string ReaderName { get; set; }
        public byte[] Atr { get; set; }
    }

    /// <summary>Protocol control information handed to Transmit.</summary>
    public static class SCardPCI
    {
        public static IntPtr GetPci(SCardProtocol protocol)
        {
            return new IntPtr((int)protocol);
        }
    }

    /// <summary>A connection to the card in a reader.</summary>
    public class SCardReader
    {
        private readonly ISCardContext _context;
        private SimulatedCard _card;

        public SCardReader(ISCardContext context)
        {
            _context = context;
        }

        public string ReaderName { get; private set; }

        public SCardProtocol ActiveProtocol { get; private set; }

        public bool IsConnected { get { return _card != null; } }

        /// <summary>Connects to the card in the named reader with the card's protocol if the caller allows it.</summary>
        public SCardError Connect(string readerName, SCardShareMode mode, SCardProtocol preferredProtocol)
        {
            if (readerName != SimulatedReader.ReaderName)
            {
                return SCardError.UnknownReader;
            }
            var card = SimulatedReader.Card;
            if (card == null)
            {
                return SCardError.NoSmartcard;
            }
            if ((preferredProtocol & card.Protocol) == 0)
            {
                return SCardError.InvalidHandle;
            }
            ReaderName = readerName;
            ActiveProtocol = card.Protocol;
            _card = card;
            return SCardError.Success;
        }

        public SCardError Disconnect(SCardReaderDisposition disposition)
        {
            if (_card == null)
            {
                return SCardError.InvalidHandle;
            }
            if (disposition == SCardReaderDisposition.Reset)
            {
                _card.Reset();
            }
            _card = null;
            ActiveProtocol = SCardProtocol.Unset;
            return SCardError.Success;
        }

        public SCardError Transmit(IntPtr sendPci, byte[] sendBuffer, ref byte[] receiveBuffer)
        {
            return Transmit(sendBuffer, ref receiveBuffer);
        }

        /// <summary>Sends a command APDU and shrinks receiveBuffer to the length of the answer.</summary>
        public SCardError Transmit(byte[] sendBuffer, ref byte[] receiveBuffer)
        {
            if (_card == null)
            {
                return SCardError.InvalidHandle;
            }
            if (!ReferenceEquals(SimulatedReader.Card, _card))
            {
                return SCardError.RemovedCard;
            }
            var answer = _card.Process(sendBuffer);
            if (receiveBuffer == null || answer.Length > receiveBuffer.Length)
            {
                return SCardError.InsufficientBuffer;
            }
            Array.Copy(answer, receiveBuffer, answer.Length);
            Array.Resize(ref receiveBuffer, answer.Length);
            return SCardError.Success;
        }
    }
}
