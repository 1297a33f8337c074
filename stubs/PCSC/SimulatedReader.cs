// Stand-in for a PC/SC card reader device: one reader holding at most one simulated card, put in
// with Insert(card file) and taken out with Remove(). The card file named by the environment
// variable SIMULATED_CARD_FILE (or cards/card.json next to this assembly) is the default card.
using System;
using System.Collections.Generic;
using System.IO;
using PCSC.Monitoring;

namespace PCSC
{
    /// <summary>The simulated reader and the card in it.</summary>
    public static class SimulatedReader
    {
        /// <summary>Name of the one simulated reader.</summary>
        public const string ReaderName = "Simulated PC/SC Reader 0";

        /// <summary>Environment variable naming the default card file.</summary>
        public const string CardFileVariable = "SIMULATED_CARD_FILE";

        private static readonly object _lock = new object();
        private static readonly List<SCardMonitor> _monitors = new List<SCardMonitor>();

        /// <summary>The card in the reader, or null.</summary>
        public static SimulatedCard Card { get; private set; }

        /// <summary>The card file used when Insert is called without a path.</summary>
        public static string DefaultCardFile
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(CardFileVariable);
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "cards", "card.json") : path;
            }
        }

        /// <summary>
        /// Puts the card of the card file in the reader (taking out any card already there) and
        /// raises CardInserted on the started monitors.
        /// </summary>
        public static SimulatedCard Insert(string cardFile = null)
        {
            var card = SimulatedCard.Load(cardFile ?? DefaultCardFile);
            if (Card != null)
            {
                Remove();
            }
            Card = card;
            foreach (var monitor in Monitors())
            {
                monitor.OnCardInserted(ReaderName, card.Atr);
            }
            return card;
        }

        /// <summary>Takes the card out of the reader and raises CardRemoved on the started monitors.</summary>
        public static void Remove()
        {
            if (Card == null)
            {
                return;
            }
            Card = null;
            foreach (var monitor in Monitors())
            {
                monitor.OnCardRemoved(ReaderName);
            }
        }

        internal static void Attach(SCardMonitor monitor)
        {
            lock (_lock)
            {
                if (!_monitors.Contains(monitor))
                {
                    _monitors.Add(monitor);
                }
            }
        }

        internal static void Detach(SCardMonitor monitor)
        {
            lock (_lock)
            {
                _monitors.Remove(monitor);
            }
        }

        private static SCardMonitor[] Monitors()
        {
            lock (_lock)
            {
                return _monitors.ToArray();
            }
        }
    }
}
