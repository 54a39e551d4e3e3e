// Stands in for the trading platform's quote-view client and server (L2.Business.QuoteView,
// L2.CommonControls.QuoteView): the server's stored layout is layout.txt in the data folder, the
// text that the window commits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using L2.CommonControls.QuoteView;

namespace L2.CommonControls.QuoteView
{
    using L2.Business.QuoteView;

    public interface IQuoteView
    {
        void ProcessNewQuoteView(IList<Quote> quotes);
    }
}

namespace L2.Business.QuoteView
{
    /// <summary>
    /// One stored cell: its type (P, Te or Ti) and the cell's own text.
    /// </summary>
    public class Quote
    {
        public Quote(string quoteType, string quoteValue, bool active)
        {
            QuoteType = quoteType;
            QuoteValue = quoteValue;
            Active = active;
        }

        public string QuoteType { get; private set; }

        public string QuoteValue { get; private set; }

        public bool Active { get; private set; }
    }

    public interface IQuoteViewController : IDisposable
    {
        void GetQuotes();

        void SendCommit(string layout);
    }

    public interface IQuoteViewService
    {
        List<Quote> GetQuotes();

        void SendCommit(string layout);
    }

    /// <summary>
    /// Links a view to the quote-view service.
    /// </summary>
    public class QuoteViewController<TService> : IQuoteViewController where TService : IQuoteViewService, new()
    {
        private readonly IQuoteView _view;
        private readonly TService _service = new TService();
        private volatile bool _disposed;

        public QuoteViewController(IQuoteView view)
        {
            _view = view;
        }

        /// <summary>
        /// Fetches the stored layout off the UI thread and hands its quotes to the view; when
        /// nothing is stored it hands nothing.
        /// </summary>
        public void GetQuotes()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                var quotes = _service.GetQuotes();
                if (quotes.Count > 0 && !_disposed)
                    _view.ProcessNewQuoteView(quotes);
            });
        }

        public void SendCommit(string layout)
        {
            _service.SendCommit(layout);
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }

    /// <summary>
    /// Turns the stored layout into quotes: one for each Ty^type^cell^ group, in the stored order.
    /// </summary>
    public class QuoteViewService<TComms> : IQuoteViewService where TComms : QuoteViewCommsSecomStrategy, new()
    {
        private readonly TComms _comms = new TComms();

        public List<Quote> GetQuotes()
        {
            var quotes = new List<Quote>();
            var layout = _comms.Receive();
            if (layout == null)
                return quotes;

            var fields = layout.Split('^');
            for (int i = 0; i + 2 < fields.Length; i += 2)
            {
                if (fields[i] == "Ty")
                {
                    quotes.Add(new Quote(fields[i + 1], fields[i + 2], true));
                    i++;
                }
            }

            return quotes;
        }

        public void SendCommit(string layout)
        {
            _comms.Send(layout);
        }
    }

    /// <summary>
    /// The link to the quote-view server, which keeps the layout in layout.txt.
    /// </summary>
    public class QuoteViewCommsSecomStrategy
    {
        /// <summary>
        /// Null when nothing is stored.
        /// </summary>
        public string Receive()
        {
            var path = DataFolder.File("layout.txt");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void Send(string layout)
        {
            File.WriteAllText(DataFolder.File("layout.txt"), layout);
        }
    }
}
