// Stand-in for the PC/SC wrapper's card monitor (namespace PCSC.Monitoring). It watches the
// simulated reader: SimulatedReader.Insert and Remove raise CardInserted and CardRemoved on every
// monitor that is started on that reader.
using System;

namespace PCSC.Monitoring
{
    public delegate void CardInsertedEvent(object sender, CardStatusEventArgs e);

    public delegate void CardRemovedEvent(object sender, CardStatusEventArgs e);

    /// <summary>Card event of one reader.</summary>
    public class CardStatusEventArgs : EventArgs
    {
        public CardStatusEventArgs(string readerName, byte[] atr)
        {
            ReaderName = readerName;
            Atr = atr;
        }

        public string ReaderName { get; private set; }
        public byte[] Atr { get; private set; }
    }

    /// <summary>Watches readers and reports cards put in or taken out after Start.</summary>
    public class SCardMonitor
    {
        private readonly IContextFactory _contextFactory;
        private readonly SCardScope _scope;
        private string[] _readerNames = new string[0];

        public SCardMonitor(IContextFactory contextFactory, SCardScope scope)
        {
            _contextFactory = contextFactory;
            _scope = scope;
        }

        public event CardInsertedEvent CardInserted;
        public event CardRemovedEvent CardRemoved;

        public bool Monitoring { get; private set; }

        public void Start(string[] readerNames)
        {
            _readerNames = readerNames ?? new string[0];
            Monitoring = true;
            SimulatedReader.Attach(this);
        }

        public void Cancel()
        {
            SimulatedReader.Detach(this);
            Monitoring = false;
        }

        internal void OnCardInserted(string readerName, byte[] atr)
        {
            if (Array.IndexOf(_readerNames, readerName) >= 0)
            {
                CardInserted?.Invoke(this, new CardStatusEventArgs(readerName, atr));
            }
        }

        internal void OnCardRemoved(string readerName)
        {
            if (Array.IndexOf(_readerNames, readerName) >= 0)
            {
                CardRemoved?.Invoke(this, new CardStatusEventArgs(readerName, new byte[0]));
            }
        }
    }
}
