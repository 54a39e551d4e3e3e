/*
 * Keeps a spreadsheet-like grid of cells keyed by 1-based (column, row) points, and a context menu
 * for that grid. Price cells are also indexed by epic, so each epic has at most one live cell. The
 * price handler's callback writes bid, ask and status into those cells. Adding, replacing,
 * removing, resizing, suspending and clearing all keep the two maps and the pricing subscriptions
 * in step. The menu changes its items to suit the current cell's type and raises events for cell
 * edits, colour copy and paste, grid resizing and font size changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using L2.Business;
using L2.Business.Pricing.L1;
using L2.Business.QuoteView;
using L2.CommonControls;

namespace MonkeySheet
{
    /// <summary>
    /// Owns the grid. X is the column and Y the row, both starting at 1. The row and column counts
    /// are the highest X and Y added so far. Only ClearDown and the shrinking step of
    /// SetNumberOfRowsAndCols lower them.
    /// </summary>
    public class MCellHandler
    {
        /// <summary>
        /// Every cell in the grid, keyed by its Coords. Price cells are stored here too, even one
        /// refused for a duplicate epic.
        /// </summary>
        private readonly Dictionary<Point, MCell> _mapOfCells;
        private int _numRows;
        private int _numCols;

        /// <summary>
        /// Created with PriceCb as its callback, so every update for a subscribed symbol reaches
        /// this class through that method.
        /// </summary>
        private readonly PriceHandlerL1 _priceHandler;

        public MCellHandler()
        {
            _mapOfCells = new Dictionary<Point, MCell>();
            _pricingCells = new Dictionary<string, MPriceCell>();

            _priceHandler = new PriceHandlerL1(PriceCb);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Changes made through it skip the counts and the
        /// pricing bookkeeping.
        /// </summary>
        public Dictionary<Point, MCell> MapOfCells
        {
            get { return _mapOfCells; }
        }

        public Dictionary<string, MPriceCell> PricingCells
        {
            get { return _pricingCells; }
        }

        /// <summary>
        /// Only disposes the price handler. The maps and counts are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (_priceHandler != null)
                _priceHandler.Dispose();
        }

        /// <summary>
        /// Price cells keyed by Epic. It holds only cells that AddCell accepted, and PriceCb and
        /// the suspend and clear methods walk it.
        /// </summary>
        private readonly Dictionary<string, MPriceCell> _pricingCells;

        /// <summary>
        /// Quote types "P", "Te" and "Ti" become price, text and time cells. Any other type is
        /// skipped without notice. Active is passed as activeNow, so only active price quotes
        /// subscribe straight away.
        /// </summary>
        public void AddQuotes(IEnumerable<Quote> list)
        {
            foreach (var quote in list)
            {
                switch(quote.QuoteType)
                {
                case "P":
                    {
                        var pCell = new MPriceCell(quote.QuoteValue);
                        AddCell(pCell, quote.Active);
                        break;
                    }

                case "Te":
                    {
                        var tCell = new MTextCell(quote.QuoteValue);
                        AddCell(tCell, quote.Active);
                        break;
                    }

                case "Ti":
                    {
                        var tiCell = new MTimeCell(quote.QuoteValue);
                        AddCell(tiCell, quote.Active);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Columns are given before rows. Example: a 3 x 2 grid asked for 2 columns and 3 rows
        /// loses (3,1) and (3,2). No row is removed, because 3 is not below 2. The fill loop then
        /// adds (1,3) and (2,3), and AddCell raises the row count to 3. Only the removed cells are
        /// returned, not the added ones.
        /// </summary>
        public List<MCell> SetNumberOfRowsAndCols(int numColsToAspireTo, int numRowsToAspireTo)
        {
            // An empty grid gets an active time cell at (1,1) first, so the counts start at 1 x 1.
            if(_mapOfCells.Count < 1)
                AddCell(new MTimeCell(new Point(1, 1)), true);

            var removedCells = new List<MCell>();

            if(numColsToAspireTo < _numCols)
            {
                // Columns go from the right edge inward, and each column goes over its full
                // current height. The indexer assumes every position within the counts holds a
                // cell.
                for(int i = _numCols; i > numColsToAspireTo; i--)
                {
                    for(int j = 1; j <= _numRows; j ++)
                    {
                        // The cell is recorded before RemoveCell drops it, so the caller still
                        // gets the removed instance.
                        removedCells.Add(_mapOfCells[new Point(i, j)]);
                        RemoveCell(_mapOfCells[new Point(i, j)]);
                    }

                    // The count is lowered here because RemoveCell leaves the counts alone.
                    _numCols--;
                }
            }

            if(numRowsToAspireTo < _numRows)
            {
                // This runs after the column step, so the count has already shrunk and removed
                // columns are not visited again.
                for(int j = _numRows; j > numRowsToAspireTo; j --)
                {
                    for(int i = 1; i <= _numCols; i ++)
                    {
                        removedCells.Add(_mapOfCells[new Point(i, j)]);
                        RemoveCell(_mapOfCells[new Point(i, j)]);
                    }

                    _numRows--;
                }
            }

            // Gaps inside the requested size are filled with inactive text cells. Existing cells,
            // including ones just kept, are not touched.
            for(int j = 1; j <= numRowsToAspireTo; j++)
                for(int i = 1; i <= numColsToAspireTo; i++)
                    if(!_mapOfCells.ContainsKey(new Point(i, j)))
                    {
                        var tCell = new MTextCell(new Point(i, j));
                        AddCell(tCell, false);
                    }

            return removedCells;
        }

        /// <summary>
        /// Non-price cells always pass. A price cell passes if its epic is free, or if the cell now
        /// at its coordinates is a price cell with the same epic, because AddCell would free that
        /// epic first. Example: an epic held at (2,3) can be placed at (2,3) again but not at
        /// (4,1).
        /// </summary>
        public bool CanAddCell(MCell cell)
        {
            var cellToCheck = cell as MPriceCell;

            if (cellToCheck != null)
            {
                if (_pricingCells.ContainsKey(cellToCheck.Epic))
                {
                    if (_mapOfCells.ContainsKey(cellToCheck.Coords))
                    {
                        var potentialConflict = _mapOfCells[cellToCheck.Coords] as MPriceCell;

                        if (potentialConflict != null && potentialConflict.Epic == cellToCheck.Epic)
                            return true;
                    }

                    return false;
                }
            }

            return true;
        }

        public int NumRows
        {
            get { return _numRows; }
        }

        public int NumCols
        {
            get { return _numCols; }
        }

        /// <summary>
        /// Does not change the row or column counts. Callers that shrink the grid adjust them.
        /// Failures are shown in a message box and not rethrown.
        /// </summary>
        private void RemoveCell(MCell cell)
        {
            try
            {
                // Pricing is dropped before the cell leaves the pricing map, because the
                // instrument is read from the cell being removed. A cell refused for a duplicate
                // epic holds no pricing, so the other cell's is left alone.
                if (cell is MPriceCell && _pricingCells.ContainsValue((MPriceCell)cell))
                {
                    var pCell = cell as MPriceCell;

                    UnsubscribeToPricing(pCell.Instrument);

                    _pricingCells.Remove(pCell.Epic);
                }

                // Removal is by coordinates, so whatever cell occupies this point leaves the map.
                _mapOfCells.Remove(cell.Coords);
            }
            catch (Exception x)
            {
                MessageBox.Show(string.Format("Error removing cell: {0}", x.Message), CAPTION);
            }
        }

        /// <summary>
        /// Any cell already at these coordinates is replaced. If it is a price cell that holds its
        /// epic, it is unsubscribed and its epic freed first, so the epic can be used again.
        /// </summary>
        public void AddCell(MCell cell, bool activeNow)
        {
            try
            {
                // The replaced cell must leave first, because Dictionary.Add throws on an existing
                // key.
                if (_mapOfCells.ContainsKey(cell.Coords))
                {
                    var existingCell = _mapOfCells[cell.Coords];

                    if(existingCell is MPriceCell && _pricingCells.ContainsValue((MPriceCell)existingCell))
                    {
                        var existingpCell = existingCell as MPriceCell;

                        UnsubscribeToPricing(existingpCell.Instrument);

                        _pricingCells.Remove(existingpCell.Epic);
                    }

                    _mapOfCells.Remove(existingCell.Coords);
                }

                // Update col & row counts...
                if (cell.Coords.X > _numCols) _numCols = cell.Coords.X;
                // Each count grows to reach the cell, so cells may arrive in any order.
                if (cell.Coords.Y > _numRows) _numRows = cell.Coords.Y;

                // The cell is put in the map before the epic check, which is why a refused
                // duplicate still shows in the grid.
                _mapOfCells.Add(cell.Coords, cell);

                if (cell is MPriceCell)
                {
                    var pCell = cell as MPriceCell;

                    // An epic may belong to only one price cell. A duplicate raises an error,
                    // which the catch below shows in a message box. The cell stays in the map,
                    // so the grid has no gap, but it holds no pricing.
                    if (_pricingCells.ContainsKey(pCell.Epic))
                        throw new Exception("epic already exists");

                    _pricingCells.Add(pCell.Epic, pCell);

                    // An inactive price cell is registered but not subscribed. A later resume from
                    // ProcessWindowChangeState subscribes it along with the rest.
                    if (activeNow)
                        SubscribeToPricing(pCell.Instrument);
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(string.Format("Error adding cell: {0}", x.Message), CAPTION);
            }
        }

        /// <summary>
        /// Called by the price handler with batches of updates. Each update is looked up by its
        /// symbol in the map keyed by epic, so a subscribed symbol must equal the cell's epic.
        /// Updates with no L1 data, or for a symbol that no cell holds, are skipped.
        /// </summary>
        private void PriceCb(List<PriceUpdateL1> prices)
        {
            foreach(var price in prices)
            {
                if (price.L1 != null && _pricingCells.ContainsKey(price.Symbol))
                {
                    // The four fields are copied from the same L1 snapshot onto the cell that
                    // holds the epic.
                    _pricingCells[price.Symbol].Ask = price.L1.BestAsk;
                    _pricingCells[price.Symbol].Bid = price.L1.BestBid;
                    _pricingCells[price.Symbol].MarketStatus = price.L1.MarketStatus;
                    _pricingCells[price.Symbol].ADFCOL1 = price.L1.ADFCOL1;
                }
            }
        }

        /// <summary>
        /// A null instrument is ignored. Removal uses only Symbol, while subscribing also passes
        /// SymbolSfx.
        /// </summary>
        private void UnsubscribeToPricing(InstrumentDefinition instr)
        {
            if(instr != null)
                _priceHandler.RemoveInterest(instr.Symbol);
        }

        private void SubscribeToPricing(InstrumentDefinition instr)
        {
            if(instr != null)
                _priceHandler.AddInterest(instr.Symbol, instr.SymbolSfx);
        }

        /// <summary>
        /// Starts false, the running state, so the first call that does anything is a suspend.
        /// </summary>
        private bool _suspended;

        /// <summary>
        /// Acts only when the state flips, so repeated calls with the same value do nothing.
        /// Suspending unsubscribes each registered cell and calls its ClearDown. Resuming
        /// subscribes every registered cell, including ones added with activeNow false.
        /// </summary>
        public void ProcessWindowChangeState(bool suspend)
        {
            if(_suspended != suspend)
            {
                foreach(var pCell in _pricingCells.Values)
                {
                    if (suspend)
                    {
                        UnsubscribeToPricing(pCell.Instrument);
                        pCell.ClearDown();
                    }
                    else
                       SubscribeToPricing(pCell.Instrument);
                }

                _suspended = suspend;
            }
        }

        /// <summary>
        /// Every instrument is unsubscribed before the maps are emptied. Once the maps are cleared,
        /// the instruments can no longer be reached. The grid is then 0 x 0.
        /// </summary>
        public void ClearDown()
        {
            foreach (var pCell in _pricingCells.Values)
            {
                UnsubscribeToPricing(pCell.Instrument);
            }

            _pricingCells.Clear();
            _mapOfCells.Clear();
            _numRows = _numCols = 0;
        }

        /// <summary>
        /// CAPTION titles this class's message boxes. SEPERATOR sits between each tag and its value
        /// in the text form, and the TAG_ strings name those fields.
        /// </summary>
        public static readonly string CAPTION = "L2";
        public static readonly char SEPERATOR = '^';
        public static readonly string TAG_TYPE = "Ty";
        public static readonly string TAG_CREATION_DATETIME = "CDT";
        public static readonly string TAG_CREATION_USER = "CU";
        public static readonly string TAG_TEXT = "Tx";
        public static readonly string TAG_X = "X";
        public static readonly string TAG_Y = "Y";
        public static readonly string TAG_BG_COLOUR = "Bg";
        public static readonly string TAG_EPIC = "Ep";
        public static readonly string TAG_JUSTIFICATION = "Ju";
        public static readonly string TAG_NUM_SIGS_FIGS = "Fi";

        /// <summary>
        /// Builds "CDT^date time^CU^user^", then "Ty^name^text^" for each cell, where text is the
        /// cell's own formatting. Cells follow the dictionary's enumeration order. The date and
        /// time use the current culture's short formats.
        /// </summary>
        public string ToString()
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendFormat("{0}{1}{2}{3}", TAG_CREATION_DATETIME, SEPERATOR, DateTime.Now.ToShortDateString()+
                                                                           " "+DateTime.Now.ToShortTimeString(), SEPERATOR);
            sb.AppendFormat("{0}{1}{2}{3}", TAG_CREATION_USER, SEPERATOR, UserManager.L2UserName, SEPERATOR);

            foreach (var cell in _mapOfCells.Values)
            {
                sb.AppendFormat("{0}{1}{2}{3}", TAG_TYPE, SEPERATOR, cell.Name(), SEPERATOR);
                sb.AppendFormat("{0}{1}", cell, SEPERATOR);
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Context menu for the grid, built on L2ContextMenu. The constructor creates the items,
    /// Initialise adds them after the base L2 items, and setting CurrentCell changes which items
    /// appear.
    /// </summary>
    internal class MonkeyMenu : L2ContextMenu
    {
        #region event handlers

        /// <summary>
        /// Each event keeps its handlers in a private delegate field like this one. The add and
        /// remove accessors swap in the combined delegate, and the click handlers read it.
        /// </summary>
        private EventHandler _fontSizeChangedEvent;

        /// <summary>
        /// Not added to Items by the constructor or Initialise. ConfigureItemsBasedOnCell adds it
        /// only while a time cell is current.
        /// </summary>
        private readonly ToolStripMenuItem _menuSetNumberOfRowsCols;

        #endregion

        public event EventHandler FontSizeChanged
        {
            add { System.Threading.Interlocked.Exchange(ref _fontSizeChangedEvent, (EventHandler)Delegate.Combine(_fontSizeChangedEvent, value)); }
            remove { System.Threading.Interlocked.Exchange(ref _fontSizeChangedEvent, (EventHandler)Delegate.Remove(_fontSizeChangedEvent, value)); }
        }

        private EventHandler _changeClickedEvent;

        public event EventHandler ChangeClicked
        {
            add { System.Threading.Interlocked.Exchange(ref _changeClickedEvent, (EventHandler)Delegate.Combine(_changeClickedEvent, value)); }
            remove { System.Threading.Interlocked.Exchange(ref _changeClickedEvent, (EventHandler)Delegate.Remove(_changeClickedEvent, value)); }
        }

        private EventHandler _pasteClickedEvent;

        public event EventHandler PasteClicked
        {
            add { System.Threading.Interlocked.Exchange(ref _pasteClickedEvent, (EventHandler)Delegate.Combine(_pasteClickedEvent, value)); }
            remove { System.Threading.Interlocked.Exchange(ref _pasteClickedEvent, (EventHandler)Delegate.Remove(_pasteClickedEvent, value)); }
        }

        private EventHandler _copyClickedEvent;

        public event EventHandler CopyClicked
        {
            add { System.Threading.Interlocked.Exchange(ref _copyClickedEvent, (EventHandler)Delegate.Combine(_copyClickedEvent, value)); }
            remove { System.Threading.Interlocked.Exchange(ref _copyClickedEvent, (EventHandler)Delegate.Remove(_copyClickedEvent, value)); }
        }

        private EventHandler _setNumberOfRowsColsClicked;

        public event EventHandler SetNumberOfRowsColsClicked
        {
            add { System.Threading.Interlocked.Exchange(ref _setNumberOfRowsColsClicked, (EventHandler)Delegate.Combine(_setNumberOfRowsColsClicked, value)); }
            remove { System.Threading.Interlocked.Exchange(ref _setNumberOfRowsColsClicked, (EventHandler)Delegate.Remove(_setNumberOfRowsColsClicked, value)); }
        }

        // ReSharper disable InconsistentNaming
        public static readonly float FontSizeNormal = 8.25f;
        public static readonly float FontSizeMedium = 10f;
        public static readonly float FontSizeLarge = 12f;
        public static readonly float FontSizeXL = 16f;
        public static readonly float FontSizeMax = 22f;
        // ReSharper restore InconsistentNaming

        private float _fontSize = FontSizeNormal;
        /// <summary>
        /// Parent of the five size items. Each item has CheckOnClick set, and the CheckedChanged
        /// handlers keep only one checked at a time.
        /// </summary>
        private readonly ToolStripMenuItem _menuFontSize;
        private readonly ToolStripMenuItem _menuFontSizeXxLarge;
        private readonly ToolStripMenuItem _menuFontSizeXLarge;
        private readonly ToolStripMenuItem _menuFontSizeLarge;
        private readonly ToolStripMenuItem _menuFontSizeMedium;
        private readonly ToolStripMenuItem _menuFontSizeNormal;
        private readonly ToolStripSeparator _menuSeparator1;
        private readonly ToolStripSeparator _menuSeparator2;

        private readonly ToolStripMenuItem _menuChange;
        private readonly ToolStripMenuItem _menuPaste;
        private readonly ToolStripMenuItem _menuCopy;

        /// <summary>
        /// Backing field for CurrentCell. It may be null, which is treated like a non-time,
        /// non-price cell.
        /// </summary>
        private MCell _currentCell;
        public MCell CurrentCell
        {
            get
            {
                return _currentCell;
            }
            set
            {
                // The menu is rebuilt on every assignment, even when the same cell is set again.
                _currentCell = value;

                ConfigureItemsBasedOnCell();
            }
        }

        /// <summary>
        /// A time cell gets the resize item and loses the edit item. Any other cell, or null, gets
        /// the edit item and loses the resize item. The base class's L2 items are enabled only for
        /// a price cell.
        /// </summary>
        private void ConfigureItemsBasedOnCell()
        {
            if (_currentCell is MTimeCell)
            {
                if(!Items.Contains(_menuSetNumberOfRowsCols))
                {
                    Items.Add(_menuSetNumberOfRowsCols);
                }

                // Shown only to a form that listens, as NewForm's fixed grid is never resized.
                _menuSetNumberOfRowsCols.Visible = _setNumberOfRowsColsClicked != null;

                if(Items.Contains(_menuChange)) 
                {
                    Items.Remove(_menuChange);
                }

                EnableOrDisableL2Items(false);
            }
            else
            {
                if(!Items.Contains(_menuChange))
                {
                    // Items.Add appends, so after a time cell has been current, the edit item
                    // comes back at the end, below copy and paste.
                    Items.Add(_menuChange);
                }

                Items.Remove(_menuSetNumberOfRowsCols);

                if(_currentCell is MPriceCell)
                {
                    EnableOrDisableL2Items(true);
                }
                else
                {
                    EnableOrDisableL2Items(false);
                }
            }
        }

        /// <summary>
        /// Builds and wires the items but does not add them to Items. That is left to Initialise
        /// and ConfigureItemsBasedOnCell.
        /// </summary>
        public MonkeyMenu()
        {
            _menuSeparator1 = new ToolStripSeparator();
            _menuSeparator2 = new ToolStripSeparator();

            _menuSetNumberOfRowsCols = new ToolStripMenuItem("Set number of rows and columns");
            _menuSetNumberOfRowsCols.Click += MenuSetNumberOfRowsColsClick;

            _menuFontSize = new ToolStripMenuItem("Font Size");

            _menuFontSizeXxLarge = new ToolStripMenuItem("Maximum");
            // Each Tag is its FontSize constant, read back through float.Parse. Parsing follows the
            // current culture, so a decimal tag such as 8.25 depends on the culture's decimal
            // separator.
            _menuFontSizeXxLarge.Tag = FontSizeMax;
            _menuFontSizeXxLarge.CheckOnClick = true;
            _menuFontSizeXxLarge.CheckedChanged += MenuFontSizeXxLargeCheckedChanged;

            _menuFontSizeXLarge = new ToolStripMenuItem("Extra Large");
            _menuFontSizeXLarge.Tag = FontSizeXL;
            _menuFontSizeXLarge.CheckOnClick = true;
            _menuFontSizeXLarge.CheckedChanged += MenuFontSizeXLargeCheckedChanged;

            _menuFontSizeLarge = new ToolStripMenuItem("Large");
            _menuFontSizeLarge.Tag = FontSizeLarge;
            _menuFontSizeLarge.CheckOnClick = true;
            _menuFontSizeLarge.CheckedChanged += MenuFontSizeLargeCheckedChanged;

            _menuFontSizeMedium = new ToolStripMenuItem("Medium");
            _menuFontSizeMedium.Tag = FontSizeMedium;
            _menuFontSizeMedium.CheckOnClick = true;
            _menuFontSizeMedium.CheckedChanged += MenuFontSizeMediumCheckedChanged;

            _menuFontSizeNormal = new ToolStripMenuItem("Normal");
            _menuFontSizeNormal.Tag = FontSizeNormal;
            _menuFontSizeNormal.CheckOnClick = true;
            _menuFontSizeNormal.CheckedChanged += MenuFontSizeNormalCheckedChanged;

            _menuFontSize.DropDownItems.AddRange(new ToolStripItem[] {_menuFontSizeXxLarge,
                _menuFontSizeXLarge, _menuFontSizeLarge, _menuFontSizeMedium, _menuFontSizeNormal});
            // Matches the starting _fontSize. Its CheckedChanged handler clears the others, which
            // are already unchecked.
            _menuFontSizeNormal.Checked = true;

            _menuChange = new ToolStripMenuItem("Edit cell type");
            _menuChange.Click += MenuChangeClick;

            _menuPaste = new ToolStripMenuItem("Paste cell colour");
            _menuPaste.Click += MenuPasteClick;

            _menuCopy = new ToolStripMenuItem("Copy cell colour");
            _menuCopy.Click += MenuCopyClick;

            // Must run after every item it touches has been created above.
            CheckPermissions();
        }

        private void CheckPermissions()
        {
            // These are set unconditionally. The resize item starts hidden until
            // ConfigureItemsBasedOnCell decides.
            _menuChange.Visible = _menuCopy.Visible = _menuPaste.Visible = _menuSeparator2.Visible = true;
            _menuSetNumberOfRowsCols.Visible = false;
        }

        private void MenuSetNumberOfRowsColsClick(object sender, EventArgs e)
        {
            // The delegate is copied to a local so the null check and the call use the same value.
            // The other click handlers do the same.
            var evt = _setNumberOfRowsColsClicked;

            if (evt != null)
                evt(this, new EventArgs());
        }

        private void MenuCopyClick(object sender, EventArgs e)
        {
            var evt = _copyClickedEvent;

            if(evt != null)
                evt(this, new EventArgs());
        }

        private void MenuPasteClick(object sender, EventArgs e)
        {
            var evt = _pasteClickedEvent;

            if(evt != null)
                evt(this, new EventArgs());
        }

        private void MenuChangeClick(object sender, EventArgs e)
        {
            var evt = _changeClickedEvent;

            if(evt != null)
            {
                evt(this, new EventArgs());
            }
        }

        /// <summary>
        /// When one size item becomes checked, the others are cleared. Their own handlers then run
        /// with Checked false and do nothing, so there is no loop. The four handlers below follow
        /// the same rule.
        /// </summary>
        private void MenuFontSizeNormalCheckedChanged(object sender, EventArgs e)
        {
            if(_menuFontSizeNormal.Checked)
            {
                _menuFontSizeXxLarge.Checked = _menuFontSizeXLarge.Checked =
                    _menuFontSizeLarge.Checked = _menuFontSizeMedium.Checked = false;
            }
        }

        private void MenuFontSizeMediumCheckedChanged(object sender, EventArgs e)
        {
            if (_menuFontSizeMedium.Checked)
            {
                _menuFontSizeXxLarge.Checked = _menuFontSizeXLarge.Checked =
                    _menuFontSizeLarge.Checked = _menuFontSizeNormal.Checked = false;
            }
        }

        private void MenuFontSizeLargeCheckedChanged(object sender, EventArgs e)
        {
            if (_menuFontSizeLarge.Checked)
            {
                _menuFontSizeXxLarge.Checked = _menuFontSizeXLarge.Checked =
                    _menuFontSizeMedium.Checked = _menuFontSizeNormal.Checked = false;
            }
        }

        private void MenuFontSizeXLargeCheckedChanged(object sender, EventArgs e)
        {
            if (_menuFontSizeXLarge.Checked)
            {
                _menuFontSizeXxLarge.Checked = _menuFontSizeLarge.Checked =
                    _menuFontSizeMedium.Checked = _menuFontSizeNormal.Checked = false;
            }
        }

        private void MenuFontSizeXxLargeCheckedChanged(object sender, EventArgs e)
        {
            if (_menuFontSizeXxLarge.Checked)
            {
                _menuFontSizeXLarge.Checked = _menuFontSizeLarge.Checked =
                    _menuFontSizeMedium.Checked = _menuFontSizeNormal.Checked = false;
            }
        }

        /// <summary>
        /// Call once after construction. AddL2Items from the base class goes first, so the font and
        /// cell items come after the L2 items.
        /// </summary>
        public void Initialise()
        {
            AddL2Items();

            Items.AddRange(new ToolStripItem[] { _menuSeparator1, _menuFontSize, 
                _menuSeparator2, _menuChange, _menuCopy, _menuPaste });

            foreach (var item in _menuFontSize.DropDownItems)
            {
                ((ToolStripMenuItem)item).ImageScaling = ToolStripItemImageScaling.None;
            }

            // Only menu items are changed, so the separators are skipped by the type test.
            foreach (var item in Items)
            {
                if (item is ToolStripMenuItem)
                {
                    ((ToolStripMenuItem)item).ImageScaling = ToolStripItemImageScaling.None;
                }
            }

            // Submenu clicks are where a user's choice of size reaches _fontSize and the
            // FontSizeChanged event.
            _menuFontSize.DropDownItemClicked += FontSizeDropDownItemClicked;
        }

        private void FontSizeDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Example: clicking "Large" parses 12 from its tag. That differs from 8.25, so
            // _fontSize becomes 12 and listeners are told. Clicking the size already in use raises
            // nothing.
            var newSize = float.Parse(e.ClickedItem.Tag.ToString());

            if(_fontSize != newSize)
            {
                _fontSize = newSize;
                var evt = _fontSizeChangedEvent;

                if(evt != null)
                {
                    evt(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Setting a new size raises FontSizeChanged before the matching item is checked.
        /// </summary>
        public float FontSize
        {
            get { return _fontSize; }

            set
            {
                // The tolerance is relative: from 8.25 it is 0.0000825. Setting 8.25 again does
                // nothing, and setting 10 goes ahead.
                if(Math.Abs(_fontSize - value) > Math.Abs(_fontSize * 0.00001))
                {
                    _fontSize = value;
                    var evt = _fontSizeChangedEvent;

                    // The matching menu item is checked whether or not someone is subscribed. A
                    // value that matches no item leaves the checkmarks unchanged.
                    if(evt != null)
                    {
                        evt(this, new EventArgs());
                    }

                    // The tags are compared exactly. Checking an item runs its CheckedChanged
                    // handler, which clears the others. Click is not raised, so
                    // FontSizeDropDownItemClicked does not run again.
                    if (float.Parse(_menuFontSizeXxLarge.Tag.ToString()) == value)
                        _menuFontSizeXxLarge.Checked = true;
                    else if (float.Parse(_menuFontSizeXLarge.Tag.ToString()) == value)
                        _menuFontSizeXLarge.Checked = true;
                    else if (float.Parse(_menuFontSizeLarge.Tag.ToString()) == value)
                        _menuFontSizeLarge.Checked = true;
                    else if (float.Parse(_menuFontSizeMedium.Tag.ToString()) == value)
                        _menuFontSizeMedium.Checked = true;
                    else if (float.Parse(_menuFontSizeNormal.Tag.ToString()) == value)
                        _menuFontSizeNormal.Checked = true;
                }
            }
        }
    }
}
