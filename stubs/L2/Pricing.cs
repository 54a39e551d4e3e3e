// Stands in for the trading platform's level-1 price feed (L2.Business.Pricing): the prices come
// from prices.txt in the data folder, a line each: symbol,bid,ask,market status,ADFCOL1. The file
// may be changed while a window runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace L2.Business.Pricing.Common
{
    public interface IUpdate
    {
    }

    public enum MarketStatus
    {
        Undefined,
        Normal
    }
}

namespace L2.Business.Pricing.L1
{
    using L2.Business.Pricing.Common;

    /// <summary>
    /// The top of the book for a symbol.
    /// </summary>
    public class L1Price
    {
        public double BestBid { get; set; }

        public double BestAsk { get; set; }

        public MarketStatus MarketStatus { get; set; }

        public string ADFCOL1 { get; set; }
    }

    public class PriceUpdateL1
    {
        public string Symbol { get; set; }

        public L1Price L1 { get; set; }
    }

    /// <summary>
    /// Reads the prices file on its own thread and calls back with an update for each symbol it
    /// has interest in whose line is new or has changed: none for other symbols, none after
    /// RemoveInterest and none after Dispose.
    /// </summary>
    public class PriceHandlerL1 : IDisposable
    {
        private const int POLL_INTERVAL = 250;

        private readonly Action<List<PriceUpdateL1>> _callback;
        private readonly object _lock = new object();
        private readonly HashSet<string> _interest = new HashSet<string>();
        private readonly Dictionary<string, string> _lastSent = new Dictionary<string, string>();
        private readonly Timer _timer;
        private bool _disposed;

        public PriceHandlerL1(Action<List<PriceUpdateL1>> callback)
        {
            _callback = callback;
            _timer = new Timer(state => Poll(), null, 0, POLL_INTERVAL);
        }

        public void AddInterest(string symbol, string suffix)
        {
            lock (_lock)
            {
                _interest.Add(symbol);
                // A new subscriber is sent the current price, even one sent before.
                _lastSent.Remove(symbol);
            }
        }

        public void RemoveInterest(string symbol)
        {
            lock (_lock)
                _interest.Remove(symbol);
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                _timer.Dispose();
            }
        }

        private void Poll()
        {
            string[] lines;
            try
            {
                // Opened so that it can still be written while it is read: a line read half
                // written is skipped, or read again whole on a later tick, as it has changed.
                using (var reader = new StreamReader(new FileStream(DataFolder.File("prices.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    lines = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (IOException)
            {
                // No prices file: try again on the next tick.
                return;
            }

            // The lock is held over the callback, so an update never follows RemoveInterest or Dispose.
            lock (_lock)
            {
                var updates = new List<PriceUpdateL1>();
                foreach (var line in lines)
                {
                    var fields = line.Split(',');
                    double bid, ask;
                    MarketStatus status;
                    string sent;
                    if (fields.Length < 5 || _disposed || !_interest.Contains(fields[0]) ||
                        (_lastSent.TryGetValue(fields[0], out sent) && sent == line) ||
                        !double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out bid) ||
                        !double.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out ask) ||
                        !Enum.TryParse(fields[3], out status))
                        continue;

                    _lastSent[fields[0]] = line;
                    updates.Add(new PriceUpdateL1
                    {
                        Symbol = fields[0],
                        L1 = new L1Price { BestBid = bid, BestAsk = ask, MarketStatus = status, ADFCOL1 = fields[4] }
                    });
                }

                if (updates.Count > 0)
                    _callback(updates);
            }
        }
    }
}
