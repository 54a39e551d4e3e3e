// Stands in for the trading platform's business library (L2.Business): instrument definitions,
// central config options and the signed-in user. Its data are plain text files in the data folder
// (see DataFolder and the README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using L2.Business.Pricing.Common;

namespace L2.Business
{
    /// <summary>
    /// The folder the stand-ins keep their files in: the one named by L2_DATA, else "data" beside
    /// the program.
    /// </summary>
    internal static class DataFolder
    {
        public static string File(string name)
        {
            var folder = Environment.GetEnvironmentVariable("L2_DATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

            return Path.Combine(folder, name);
        }
    }

    /// <summary>
    /// An instrument: its symbol is its epic, and its prices are shown to its decimal places.
    /// </summary>
    public class InstrumentDefinition
    {
        private readonly int _decimalPlaces;

        public InstrumentDefinition(string symbol, string symbolSfx, int decimalPlaces)
        {
            Symbol = symbol;
            SymbolSfx = symbolSfx;
            _decimalPlaces = decimalPlaces;
        }

        public string Symbol { get; private set; }

        public string SymbolSfx { get; private set; }

        public string FormatPriceAsString(double price)
        {
            return price.ToString("F" + _decimalPlaces, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// An over-the-counter instrument, known elsewhere by its alternate symbol.
    /// </summary>
    public class InstrumentDefinitionOTC : InstrumentDefinition
    {
        public InstrumentDefinitionOTC(string symbol, string symbolSfx, int decimalPlaces, string altSymbol)
            : base(symbol, symbolSfx, decimalPlaces)
        {
            AltSymbol = altSymbol;
        }

        public string AltSymbol { get; private set; }
    }

    /// <summary>
    /// Raised when a definition that was asked for before the download finished arrives.
    /// </summary>
    public class InstrumentDefinitionUpdate : IUpdate
    {
        public InstrumentDefinitionUpdate(InstrumentDefinition instrument)
        {
            Instrument = instrument;
        }

        public InstrumentDefinition Instrument { get; private set; }
    }

    /// <summary>
    /// Downloads the instrument definitions (instruments.txt, a line each:
    /// epic,suffix,decimal places[,alternate symbol]) off the UI thread when first used.
    /// </summary>
    public class InstrumentDefinitionService
    {
        private static readonly Lazy<InstrumentDefinitionService> _instance =
            new Lazy<InstrumentDefinitionService>(() => new InstrumentDefinitionService());

        private readonly object _lock = new object();
        private Dictionary<string, InstrumentDefinition> _definitions;
        private Action _onDownloadComplete;

        private InstrumentDefinitionService()
        {
            ThreadPool.QueueUserWorkItem(state => Download());
        }

        public static InstrumentDefinitionService Instance
        {
            get { return _instance.Value; }
        }

        public bool DownloadComplete
        {
            get { lock (_lock) return _definitions != null; }
        }

        /// <summary>
        /// A handler added after the download has finished is called at once, so none is missed.
        /// </summary>
        public event Action OnDownloadComplete
        {
            add
            {
                lock (_lock)
                {
                    if (_definitions == null)
                    {
                        _onDownloadComplete += value;
                        return;
                    }
                }

                value();
            }
            remove { lock (_lock) _onDownloadComplete -= value; }
        }

        internal InstrumentDefinition Find(string epic)
        {
            InstrumentDefinition definition = null;
            lock (_lock)
            {
                if (_definitions != null && epic != null)
                    _definitions.TryGetValue(epic, out definition);
            }

            return definition;
        }

        private void Download()
        {
            var definitions = new Dictionary<string, InstrumentDefinition>();
            foreach (var fields in File.ReadAllLines(DataFolder.File("instruments.txt")).Select(line => line.Split(',')))
            {
                if (fields.Length < 3)
                    continue;

                var decimalPlaces = int.Parse(fields[2], CultureInfo.InvariantCulture);
                definitions[fields[0]] = fields.Length > 3
                    ? new InstrumentDefinitionOTC(fields[0], fields[1], decimalPlaces, fields[3])
                    : new InstrumentDefinition(fields[0], fields[1], decimalPlaces);
            }

            Action handlers;
            lock (_lock)
            {
                _definitions = definitions;
                handlers = _onDownloadComplete;
                _onDownloadComplete = null;
            }

            if (handlers != null)
                handlers();
        }
    }

    /// <summary>
    /// Hands out instrument definitions by epic.
    /// </summary>
    public class InstrumentDefinition_Handler
    {
        public delegate void InstrumentUpdateDelegate(IUpdate update);

        public event InstrumentUpdateDelegate InstrumentUpdateEvent;

        /// <summary>
        /// Returns the epic's definition, or null while it is unknown. Asked before the download
        /// has finished, the definition is raised through InstrumentUpdateEvent once it arrives.
        /// </summary>
        public InstrumentDefinition AddInstrument(string epic)
        {
            var service = InstrumentDefinitionService.Instance;
            if (!service.DownloadComplete)
            {
                service.OnDownloadComplete += () =>
                {
                    var definition = service.Find(epic);
                    var evt = InstrumentUpdateEvent;
                    if (definition != null && evt != null)
                        evt(new InstrumentDefinitionUpdate(definition));
                };
            }

            return service.Find(epic);
        }
    }

    /// <summary>
    /// The central config options, kept in options.txt as name=value lines.
    /// </summary>
    public class CentralConfigOptionRepository
    {
        private static readonly CentralConfigOptionRepository _instance = new CentralConfigOptionRepository();

        private readonly object _lock = new object();

        public static CentralConfigOptionRepository Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Null when the option has never been set.
        /// </summary>
        public string GetOption(string name)
        {
            string value;
            lock (_lock)
                return Read().TryGetValue(name, out value) ? value : null;
        }

        public void ChangeOption(string name, string value)
        {
            lock (_lock)
            {
                var options = Read();
                options[name] = value;
                File.WriteAllLines(DataFolder.File("options.txt"), options.Select(option => option.Key + "=" + option.Value));
            }
        }

        private static Dictionary<string, string> Read()
        {
            var options = new Dictionary<string, string>();
            var path = DataFolder.File("options.txt");
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path).Where(line => line.Contains("=")))
                    options[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            }

            return options;
        }
    }

    /// <summary>
    /// Stands in for the platform's sign-in: the user is the one logged in to this machine.
    /// </summary>
    public static class UserManager
    {
        public static string L2UserName
        {
            get { return Environment.UserName; }
        }
    }
}
