namespace MonkeySheet
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Text;

    using L2.Business;
    using L2.Business.Pricing.Common;
    using L2.GeneralFunctionLibrary;

    /// <summary>
    /// MPriceCell
    /// </summary>
    public class MPriceCell : MCell
    {
        private const string BLANK_TOKEN = "--";
        private double _ask = double.NaN;
        private double _bid = double.NaN;
        private string _epic;
        private InstrumentDefinitionOTC _instrumentOtc;
        private InstrumentDefinition _instrument;
        private int _numLeadingFigsToRemove;
        /// <summary>
        /// Starts as Undefined, which is not Normal, so a new cell shows blank until a Normal
        /// status or an ADFCOL1 of "3" arrives.
        /// </summary>
        private MarketStatus _marketStatus = MarketStatus.Undefined;
        private Color _prevCol = Color.Empty;
        private readonly Color _inactiveMarketColor = Color.Black;
        private MarketStatusState _displayState = MarketStatusState.NotSet;
        /// <summary>
        /// Defaults to "3", the value that keeps prices showing even when the market status is not
        /// Normal.
        /// </summary>
        private string _adfCol1 = "3";
       
        /// <summary>
        /// displaystates for the text in the cell
        /// </summary>
        private enum MarketStatusState
        {
            NotSet = 0,
            NormalDisplay = 1,
            BlackedOut = 2
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MPriceCell"/> class.
        /// </summary>
        /// <param name="values">
        /// The values from which to make the cell
        /// </param>
        public MPriceCell(string values)
            : base(values)
        {
            // A missing epic or figure-count tag throws from the dictionary lookup before the
            // parse is reached.
            Dictionary<string, string> fids = this.GetFidsFromMessage(values);
            this.Epic = fids[MCellHandler.TAG_EPIC];
            // A non-numeric figure count fails the whole construction rather than falling back to
            // zero.
            if (!int.TryParse(fids[MCellHandler.TAG_NUM_SIGS_FIGS], out this._numLeadingFigsToRemove))
            {
                throw new FormatException("parsing NumLeadingFigsToRemove");
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MPriceCell"/> class.
        /// </summary>
        /// <param name="coords">
        /// The coordinates of the cell
        /// </param>
        /// <param name="epic">
        /// The epic of the cell
        /// </param>
        /// <param name="numFigs">
        /// The number of leading figs to remove when formatting
        /// </param>
        public MPriceCell(Point coords, string epic, int numFigs)
          : base(coords)
        {
            this.Epic = epic;
            this._numLeadingFigsToRemove = numFigs;
        }

        /// <summary>
        /// The name static of this cell
        /// </summary>
        public static string NameStatic
        {
            get
            {
                return "P";
            }
        }

        /// <summary>
        /// string tag name of this cell
        /// </summary>
        /// <returns>
        /// the name of this cell type
        /// </returns>
        public override string Name()
        {
            return NameStatic;
        }

        /// <summary>
        /// Get the text to display for this cell
        /// </summary>
        /// <remarks>
        /// The display logic has three states
        ///  - market open or normal ADF state -> formatted bid / ask prices
        ///  - market not open and ADF state not normal -> empty text with the background set to the inactive market colour
        ///  - back from the inactive state -> the previous background colour is restored
        /// </remarks>
        /// <returns>
        /// The display text for this cell
        /// </returns>
        public override string DisplayText()
        {
            // Here when the market is not open and the adf state is not normal
            if ((this._marketStatus != MarketStatus.Normal && this._adfCol1 != "3"))
            {
                // only entered when the cell has not yet been blacked out
                if (this._displayState == MarketStatusState.NotSet || this._displayState == MarketStatusState.NormalDisplay)
                {
                    // store prev color and then change the color
                    this._prevCol = this.BgColour;
                    this.BgColour = this._inactiveMarketColor;
                    this.RaiseColChangeEvent(this._inactiveMarketColor);

                    // set the repository field value
                    this._displayState = MarketStatusState.BlackedOut;
                }

                // Blank text is returned before any price check, so stale bid/ask values are never
                // shown while blacked out.
                return string.Empty;
            }
            else
            {
                // restore the previous color if it was changed
                if (this._displayState == MarketStatusState.BlackedOut)
                {
                    // change the color using the prev color value
                    this.BgColour = this._prevCol;
                    this.RaiseColChangeEvent(this.BgColour);

                    // change the repository field value
                    this._displayState = MarketStatusState.NormalDisplay;
                }
            }

            // Both sides missing, or no instrument yet, gives "-- / --"; one missing side shows
            // the token on that side only.
            if ((double.IsNaN(this._ask) && double.IsNaN(this._bid)) || this.Instrument == null)
            {
                return string.Format("{0} / {1}", BLANK_TOKEN, BLANK_TOKEN);
            }

            string defBuy = BLANK_TOKEN;

            if (!double.IsNaN(this._ask))
            {
                try
                {
                    defBuy = this.Instrument.FormatPriceAsString(this._ask);

                    // Trims leading figures from the ask only; the bid is always shown in full.
                    // Example: "1.2345" with 2 to remove gives "2345".
                    if (defBuy.Length > this._numLeadingFigsToRemove)
                    {
                        defBuy = defBuy.Remove(0, this._numLeadingFigsToRemove);
                    }
                    else
                    {
                        // When the formatted ask is not longer than the figure count, falls back
                        // to the digits after the decimal point, e.g. "1.23" with 4 to remove
                        // gives "23".
                        int loc = defBuy.IndexOf(".");
                        if (loc > 0 && loc != defBuy.Length)
                        {
                            defBuy = defBuy.Substring(loc + 1, defBuy.Length - loc - 1);
                        }
                    }
                }
                catch
                {
                    // Any failure while trimming shows the full formatted ask instead of the
                    // token.
                    defBuy = this.Instrument.FormatPriceAsString(this._ask);
                }
            }

            return string.Format(
                "{0} / {1}",
                double.IsNaN(this._bid) ? BLANK_TOKEN : this.Instrument.FormatPriceAsString(this._bid), defBuy);
        }

        /// <summary>
        /// The controlling ask for this cell
        /// </summary>
        public double Ask
        {
            get
            {
                return this._ask;
            }

            set
            {
                // Marks the cell stale only on a real change; NaN never equals itself, so setting
                // NaN over NaN still marks it stale.
                if (value != this._ask)
                {
                    this._ask = value;
                    this.Stale = true;
                }
            }
        }

        /// <summary>
        /// The controlling bid for this cell
        /// </summary>
        public double Bid
        {
            get
            {
                return this._bid;
            }

            set
            {
                if (value != this._bid)
                {
                    this._bid = value;
                    this.Stale = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the epic for this cell
        /// </summary>
        public string Epic
        {
            get
            {
                return this._epic;
            }

            set
            {
                this._epic = value;
                // A new handler is made on each set, and the update subscription is made only when
                // no instrument came back, so a later update can fill it in. The last epic's
                // instrument is dropped first, as it is not this one's.
                this._instrument = this._instrumentOtc = null;
                InstrumentDefinition_Handler instHandler = new InstrumentDefinition_Handler();
                this.Instrument = instHandler.AddInstrument(value);
                if (this._instrument == null)
                {
                    instHandler.InstrumentUpdateEvent += new InstrumentDefinition_Handler.InstrumentUpdateDelegate(this.instHandler_InstrumentUpdateEvent);
                }
            }
        }

        /// <summary>
        /// Gets the OTC instrument definition, if the instrument is one
        /// </summary>
        public InstrumentDefinitionOTC InstrumentOTC
        {
            get { return this._instrumentOtc; }
        }

        /// <summary>
        /// Gets or sets the instrument for which to display prices for
        /// </summary>
        /// <remarks>
        /// Cannot set to null
        /// </remarks> 
        public InstrumentDefinition Instrument
        {
            get
            {
                return this._instrument;
            }

            set
            {
                // A null instrument is ignored so the last known instrument stays in place.
                if (value != null)
                {
                    this._instrument = value;
                    // Null when the instrument is not the OTC kind.
                    this._instrumentOtc = this._instrument as InstrumentDefinitionOTC;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of leading figures to remove from the ask price
        /// </summary>
        public int NumLeadingFigsToRemove
        {
            get { return this._numLeadingFigsToRemove; }
            set { this._numLeadingFigsToRemove = value; }
        }

        /// <summary>
        /// Gets or sets the market status for this epic
        /// </summary>
        public MarketStatus MarketStatus
        {
            get
            {
                return this._marketStatus;
            }

            set
            {
                if (this._marketStatus != value)
                {
                    this._marketStatus = value;
                    this.Stale = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ADFCOL1 for this epic
        /// </summary>
        /// <remarks>
        /// Only the first space separated part of the incoming value is kept.
        /// </remarks>
        public string ADFCOL1
        {
            get
            {
                return this._adfCol1;
            }

            set
            {
                // Null or empty input leaves the current value unchanged; otherwise only the text
                // before the first space is compared and kept, e.g. "3 extra" keeps "3".
                if (!string.IsNullOrEmpty(value))
                {
                    string[] splits = value.Split(' ');
                    string newVal = splits[0];
                    if (this._adfCol1 != newVal)
                    {
                        this._adfCol1 = newVal;
                        this.Stale = true;
                    }
                }
            }
        }

        /// <summary>
        /// Event hook for when new instrument updates come in
        /// </summary>
        /// <param name="update">
        /// the update
        /// </param>
        private void instHandler_InstrumentUpdateEvent(IUpdate update)
        {
            InstrumentDefinitionUpdate instUp = update as InstrumentDefinitionUpdate;
            if (instUp != null)
            {
                this.Instrument = instUp.Instrument;
            }
        }

        /// <summary>
        /// empty prices
        /// </summary>
        public void ClearDown()
        {
            // NaN is the "no price" marker that DisplayText shows as the blank token.
            this.Ask = double.NaN;
            this.Bid = double.NaN;
        }

        /// <summary>
        /// To string method
        /// </summary>
        /// <returns>
        /// A string representation of this cell
        /// </returns>
        public override string ToString()
        {
            // A blackout is only how the cell is shown: while it lasts, the cell's own colour
            // from before it is what is written.
            Color shown = this.BgColour;
            this.BgColour = this._displayState == MarketStatusState.BlackedOut ? this._prevCol : shown;
            StringBuilder s = new StringBuilder(base.ToString());
            this.BgColour = shown;
            // Written as tag, separator, value pairs that the string constructor reads back
            // through GetFidsFromMessage.
            s.AppendFormat("{0}{1}{2}{3}", MCellHandler.TAG_EPIC, SEPERATOR, this.Epic, SEPERATOR);
            // Invariant culture keeps the count parseable by int.TryParse when read back.
            s.AppendFormat("{0}{1}{2}", MCellHandler.TAG_NUM_SIGS_FIGS, SEPERATOR, this.NumLeadingFigsToRemove.ToString(CultureInfo.InvariantCulture));
            return s.ToString();
        }        
    }
}
