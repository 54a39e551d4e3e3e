/*
 * Shows a fixed grid of six columns by sixteen rows of quote cells in a custom-painted window
 * hosted as a launcher plugin. The controller feeds quotes to ProcessNewQuoteView, which builds
 * cells on the UI thread, computes their pixel positions and sizes the form. Recolouring or
 * editing a cell commits the cell handler's text back to the controller. A background worker
 * invalidates stale cells every 200 ms, a one-second timer paints them, and a sizing timer makes
 * paints remeasure text for about ten seconds after each layout change. A font change rebuilds
 * column widths, positions and form size together, in that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using L2.Business;
using L2.Business.QuoteView;
using L2.CommonControls;
using L2.CommonControls.QuoteView;
using L2.GeneralFunctionLibrary;
using L2.GeneralFunctionLibrary.Launcher;
using MonkeySheet.Properties;

namespace MonkeySheet
{
    /// <summary>
    /// Implements both launcher plugin interfaces and IQuoteView; the controller built in the
    /// constructor receives this form as its view.
    /// </summary>
    public class NewForm : SnapableForm, IL2DotNetLauncherPlugin2, IL2DotNetLauncherPlugin, IQuoteView
    {
        /// <summary>
        /// Milliseconds the form must stay hidden or minimised before SuspendPricingTimerTick calls
        /// ProcessWindowChangeState(true); 10000 is ten seconds.
        /// </summary>
        private const int SUSPEND_PRICING_CHECK_INTERVAL = 10000;
        /// <summary>
        /// Returned as the unique ID, data ID, persistent data and parameter name, so every
        /// instance of this form reports the same identity.
        /// </summary>
        public string NAME { get { return "QV2"; } }
        /// <summary>
        /// Pixel widths of the six columns, one array per font size. SetCellDimensions points
        /// _columnsArray at one of them, and layout, hit-testing and painting index it by cell
        /// column minus one. The normal widths sum to 880, so SetFormSize gives a client width of
        /// 885 after adding five one-pixel gaps.
        /// </summary>
        readonly int[] _columnsArrayNormal = new[] {120, 170, 180, 120, 120, 170};
        readonly int[] _columnsArrayMedium = new[] {140, 180, 180, 180, 140, 180};
        readonly int[] _columnsArrayLarge = new[] {140, 180, 200, 180, 140, 180};
        readonly int[] _columnsArrayXL = new[] { 155, 190, 260, 190, 150, 190 };
        readonly int[] _columnsArrayMax = new[] { 200, 240, 350, 240, 180, 240 };
        int[] _columnsArray;
        /// <summary>
        /// Grid dimensions; _cellTextOffsets is allocated from them, so cell coordinates must stay
        /// within columns 1 to 6 and rows 1 to 16.
        /// </summary>
        readonly int NumCols = 6;
        readonly int NumRows = 16;
        /// <summary>
        /// Calls Update every second, so regions invalidated by the price checker are painted at
        /// least once a second through a synchronous paint.
        /// </summary>
        readonly Timer _paintTimer = new Timer();

        /// <summary>
        /// Ticks every 250 ms after a layout change and keeps setting _cellTextNeedsSizing, so text
        /// offsets are remeasured while cell text changes during the first prices.
        /// </summary>
        readonly Timer _initialSizingTimer = new Timer();

        readonly MCellHandler _cellHandler = new MCellHandler();
        readonly MonkeyMenu _monkeyMenu = new MonkeyMenu();
        float _fontSize = MonkeyMenu.FontSizeNormal;
        /// <summary>
        /// _cellTextNeedsSizing makes the next OnPaint remeasure every cell's text offset;
        /// _fontSizeChanged tells _priceCheckerWorker_Disposed that a layout rebuild is pending.
        /// </summary>
        bool _cellTextNeedsSizing;
        bool _fontSizeChanged;
        readonly CentralConfigOptionRepository _configSingleton = CentralConfigOptionRepository.Instance;
        /// <summary>
        /// Row height in pixels for every font size; rows are laid out CellHeight plus one pixel
        /// apart, so with 30, row n starts at (n - 1) * 31.
        /// </summary>
        int CellHeight = 30;
        /// <summary>
        /// Vertical text offset inside a cell, chosen per font size by SetCellDimensions.
        /// _cellTextOffsets holds each cell's horizontal offset, indexed [column - 1, row - 1] and
        /// filled by OnPaint.
        /// </summary>
        int _cellTextOffsetY;
        int[,] _cellTextOffsets;
        System.ComponentModel.BackgroundWorker _priceCheckerWorker;
        SolidBrush _blackBrush = new SolidBrush(Color.Black);
        StringFormat _drawFormat = new StringFormat();
        /// <summary>
        /// Acts as a one-shot delay: started when the form goes hidden or minimised, and its tick
        /// suspends pricing only if the form is still off screen.
        /// </summary>
        readonly System.Windows.Forms.Timer _suspendPricingTimer = new System.Windows.Forms.Timer();
        readonly IQuoteViewController _controller;
        readonly MCellEditorForm _editorForm = new MCellEditorForm();
        /// <summary>
        /// Background colour held by Copy for Paste; before any copy it is default(Color), which is
        /// Color.Empty.
        /// </summary>
        Color _colToPaste;
        private System.ComponentModel.IContainer components = null;

        #region IL2DotNetLauncherPlugin2 implementation

        /// <summary>
        /// Identity members return NAME and the shown setters ignore their values, so the host
        /// cannot rename the plugin.
        /// </summary>
        string IL2DotNetLauncherPlugin2.PersistantObjectData
        {
            get { return NAME; }
        }

        /// <summary>
        /// Both arguments are ignored; the parameters carry only NAME.
        /// </summary>
        PluginParameters IL2DotNetLauncherPlugin2.CreatePluginParams(object obj, string additionalParameters)
        {
            return new PluginParameters(NAME);
        }

        void IL2DotNetLauncherPlugin2.UpdateParams(object obj)
        {
            
        }

        public event EventHandler PluginClosed;

        #endregion

        #region IL2DotNetLauncherPlugin Members

        string IL2DotNetLauncherPlugin.UniqueID
        {
            get { return NAME; }
            set { }
        }


        PluginParameters IL2DotNetLauncherPlugin.PluginParam
        {
            set { }
        }


        string IL2DotNetLauncherPlugin.DataID
        {
            get { return NAME; }
        }


        bool IL2DotNetLauncherPlugin.RestoreLocationAfterShutdown
        {
            get { return true; }
        }


        /// <summary>
        /// Size need not be restored, since SetFormSize recomputes the client size from the column
        /// widths whenever cells are laid out.
        /// </summary>
        bool IL2DotNetLauncherPlugin.RestoreSizeAfterShutdown
        {
            get { return false; }
        }


        System.Drawing.Point IL2DotNetLauncherPlugin.Location
        {
            get { return Location; }
        }


        bool IL2DotNetLauncherPlugin.RepositionAllowed
        {
            get { return true; }
        }
        #endregion

        public NewForm()
        {
            InitializeComponent();

            // ResizeRedraw and DoubleBuffered repaint the whole client area on resize without
            // flicker; the black back colour shows through the one-pixel gaps between cells as
            // grid lines.
            ResizeRedraw = true;
            DoubleBuffered = true;
            BackColor = Color.Black;

            // Normal widths give SetFormSize in OnLoad a layout before any quotes arrive.
            _columnsArray = _columnsArrayNormal;
            _cellTextOffsets = new int[NumCols, NumRows];

            // The controller receives this form as its IQuoteView; OnLoad asks it for quotes once
            // instrument definitions are downloaded.
            _controller = new QuoteViewController<QuoteViewService<QuoteViewCommsSecomStrategy>>(this);

        }

        /// <summary>
        /// Called from Dispose, so the font size chosen in this session is what LoadConfig restores
        /// when the next quote view is built.
        /// </summary>
        void SaveConfig()
        {
            _configSingleton.ChangeOption("MONKEY_FONTAGE", _monkeyMenu.FontSize.ToString(CultureInfo.InvariantCulture));
        }

        void LoadConfig()
        {
            const string fontOptionName = "MONKEY_FONTAGE";
            string optionValue = _configSingleton.GetOption(fontOptionName);
            float fontValue;
            // A missing or unparsable option leaves the menu's current font size unchanged. It is
            // read with the invariant culture it was saved with.
            if (float.TryParse(optionValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fontValue))
            {
                _monkeyMenu.FontSize = fontValue;
            }

        }

        #region QuoteView

        /// <summary>
        /// Once MapOfCells holds any cell, later calls return at once and leave the caller's list
        /// untouched.
        /// </summary>
        public void ProcessNewQuoteView(IList<Quote> quotes)
        {
            if (_cellHandler.MapOfCells.Count > 0) return;

            // The quotes may arrive off the UI thread, so closing the editor, building the grid
            // and sizing the form are marshalled onto the form's thread.
            BeginInvoke(new MethodInvoker(
                () =>
                {
                    if (_editorForm.Visible) _editorForm.Close();

                    try
                    {
                        _cellHandler.AddQuotes(quotes);
                        // Restores the saved font size to the menu; the layout below is computed
                        // from _fontSize, which MonkeyMenuFontSizeChanged copies from the menu.
                        LoadConfig();

                        if (_cellHandler.MapOfCells.Count > 0)
                        {
                            // Order matters: SetCellDimensions picks _columnsArray, which
                            // CreateCellToScreenCoords and SetFormSize both read. Setting
                            // _cellTextNeedsSizing makes the first paint measure every cell's
                            // text.
                            SetCellDimensions((decimal)_fontSize);
                            CreateCellToScreenCoords(_cellHandler.MapOfCells);
                            SetFormSize();
                            _cellTextNeedsSizing = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while building is shown in a message box instead of escaping
                        // the UI-thread callback.
                        MessageBox.Show(String.Format("Error creating Quote View - {0}", e.Message), MCellHandler.CAPTION);
                    }
                    finally
                    {
                        // The caller's list is emptied whether the build succeeded or not.
                        quotes.Clear();
                    }
                }
            ));
        }

        #endregion

        /// <summary>
        /// Gives each cell its top-left pixel position, with one-pixel gaps between columns and
        /// rows. The running X carries the previous cell's left edge, so the map must enumerate
        /// each row's cells in column order from column 1, which resets X to 0. With normal widths,
        /// cell (3, 2) lands at X = 121 + 170 + 1 = 292.
        /// </summary>
        void CreateCellToScreenCoords(Dictionary<Point, MCell> map)
        {
            var runningX = 0;
            foreach (var cell in map)
            {
                var sx = cell.Key.X - 1;
                var sy = cell.Key.Y - 1;
                if (sx == 0)
                {
                    // Y = (row - 1) * (CellHeight + 1), so with CellHeight 30, row 2 starts at 31
                    // and row 3 at 2 + 2 * 30 = 62.
                    sy += sy*CellHeight;
                }
                else
                {
                    sx = runningX + _columnsArray[Math.Max(0, cell.Key.X - 2)] + 1;
                    sy += sy*CellHeight;
                }
                runningX = sx;

                cell.Value.ScreenCoords = new Point(sx, sy);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            _monkeyMenu.Initialise();
            _monkeyMenu.Opening += MonkeyMenuOpening;
            _monkeyMenu.FontSizeChanged += MonkeyMenuFontSizeChanged;
            _monkeyMenu.ChangeClicked += MonkeyMenuChangeClicked;
            _monkeyMenu.CopyClicked += MonkeyMenuCopyClicked;
            _monkeyMenu.PasteClicked += MonkeyMenuPasteClicked;

            // Right-clicks open the menu, and MonkeyMenuOpening then picks the cell under the
            // mouse.
            ContextMenuStrip = _monkeyMenu;

            _editorForm.OnCellTypeChanged += editor_OnCellTypeChanged;

            // Sizes the empty form from the normal widths; ProcessNewQuoteView resizes it once
            // cells exist.
            SetFormSize();
            
            StartPriceCheckWorker();
            
            _paintTimer.Interval = 1000;
            // Update paints only regions already invalidated, mostly stale cells marked by the
            // price checker.
            _paintTimer.Tick += (sender, args) => Update();
            _paintTimer.Start();
            
            _initialSizingTimer.Interval = 250;
            _initialSizingTimer.Tick += (sender, args) =>
            {
                // The post-increment compares the old count, so the timer stops on the tick where
                // the count was 41, the 42nd tick, about 10.5 seconds after StartCellSizingTimer.
                // That last tick still sets the flag.
                if (_numInitialPricesTimerTicks++ > 40)
                {
                    _initialSizingTimer.Stop();
                    _initialSizingTimer.Dispose();
                }

                _cellTextNeedsSizing = true;
            };

            StartCellSizingTimer();
            
            _suspendPricingTimer.Interval = SUSPEND_PRICING_CHECK_INTERVAL;
            _suspendPricingTimer.Tick += SuspendPricingTimerTick;

            // Quotes are requested only once instrument definitions are downloaded, either now or
            // from the completion event; Dispose removes that subscription.
            if (InstrumentDefinitionService.Instance.DownloadComplete) _controller.GetQuotes();
            else InstrumentDefinitionService.Instance.OnDownloadComplete += Instance_OnDownloadComplete;
        }

        int _numInitialPricesTimerTicks = 0;

        /// <summary>
        /// Resets the count so each grid change gets a full run of about ten seconds of
        /// remeasuring.
        /// </summary>
        void StartCellSizingTimer()
        {
            _numInitialPricesTimerTicks = 0;
            _initialSizingTimer.Start();
        }

        void SetFormSize()
        {
            // Height is NumRows rows of CellHeight plus NumRows - 1 gaps, 30 * 16 + 15 = 495 at
            // every font size, since only the column widths change.
            ClientSize = new Size(_columnsArray.Sum() + NumCols - 1, CellHeight*NumRows + NumRows - 1);
            Invalidate();
        }

        void StartPriceCheckWorker()
        {
            // Each call creates a fresh worker and replaces the field; the previous worker's loop
            // sees its sender is no longer _priceCheckerWorker and exits.
            _priceCheckerWorker = new System.ComponentModel.BackgroundWorker();
            _priceCheckerWorker.DoWork += PriceCheckerWorker;
            _priceCheckerWorker.RunWorkerAsync(DateTime.Now + new TimeSpan(0, 0, 5));
        }

        /// <summary>
        /// When checking price on another thread has finished...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _priceCheckerWorker_Disposed(object sender, EventArgs e)
        {
            // Nothing is marshalled once the form is being disposed, because BeginInvoke needs a
            // live window handle.
            if (Disposing || IsDisposed)
                return;

            //...do this on the main thread to avoid any dead locks.
            BeginInvoke(new MethodInvoker(() =>
            {
                if (_fontSizeChanged)
                {
                    // Clearing the flag first makes the rebuild and the new worker happen once per
                    // font change, even if this handler runs again.
                    _fontSizeChanged = false;
                    SetCellDimensions((decimal)_fontSize);
                    CreateCellToScreenCoords(_cellHandler.MapOfCells);
                    SetFormSize();
                    // Without a new worker, stale cells would no longer be invalidated.
                    StartPriceCheckWorker();
                    _cellTextNeedsSizing = true;
                }

            }));
        }

        void Instance_OnDownloadComplete()
        {
            // Requests quotes when the definitions download finishes after the form has loaded.
            _controller.GetQuotes();
        }

        void MonkeyMenuFontSizeChanged(object sender, EventArgs e)
        {
            // The layout is rebuilt through the worker Disposed path, so the current worker stops
            // and a new one starts with the new column widths.
            _fontSize = _monkeyMenu.FontSize;
            _fontSizeChanged = true;
            // Once the BackgroundWorker is disposed, the Disposed handler rebuilds the layout for
            // the new font and starts a fresh worker. It is called here, because not every
            // runtime's BackgroundWorker raises Disposed (Mono's does not).
            _priceCheckerWorker.Dispose();
            _priceCheckerWorker_Disposed(_priceCheckerWorker, EventArgs.Empty);
        }

        void MonkeyMenuPasteClicked(object sender, EventArgs e)
        {
            if (_monkeyMenu.CurrentCell != null)
            {
                // Applies the copied colour to the right-clicked cell, then commits the whole cell
                // handler's text so the change reaches the controller.
                _monkeyMenu.CurrentCell.BgColour = _colToPaste;
                if (_controller != null)
                {
                    _controller.SendCommit(_cellHandler.ToString());
                }
            }
        }

        void MonkeyMenuCopyClicked(object sender, EventArgs e)
        {
            if (_monkeyMenu.CurrentCell != null)
            {
                _colToPaste = _monkeyMenu.CurrentCell.BgColour;
            }
        }

        void MonkeyMenuChangeClicked(object sender, EventArgs e)
        {
            // Opens only once instrument definitions exist and a cell was right-clicked. The modal
            // editor is centred on the mouse, and a content change returns through
            // editor_OnCellTypeChanged.
            if (InstrumentDefinitionService.Instance.DownloadComplete && _monkeyMenu.CurrentCell != null)
            {
                _editorForm.Location = new Point(MousePosition.X - _editorForm.Width/2, MousePosition.Y - _editorForm.Height/2);
                _editorForm.CellBeingEdited = _monkeyMenu.CurrentCell;
                _editorForm.ShowDialog();
            }
        }

        void SetCellDimensions(decimal fontSize)
        {
            // Compares exactly with the menu's named sizes converted to decimal; any size matching
            // none of them, including one loaded from config, falls back to normal widths with
            // text offset 7.
            if (fontSize == (decimal)MonkeyMenu.FontSizeMax)
            {
                _columnsArray = _columnsArrayMax;
                _cellTextOffsetY = 1;
            }
            else if (fontSize == (decimal)MonkeyMenu.FontSizeXL)
            {
                _columnsArray = _columnsArrayXL;
                _cellTextOffsetY = 2;
            }
            else if (fontSize == (decimal)MonkeyMenu.FontSizeLarge)
            {
                _columnsArray = _columnsArrayLarge;
                _cellTextOffsetY = 5;
            }
            else if (fontSize == (decimal)MonkeyMenu.FontSizeMedium)
            {
                _columnsArray = _columnsArrayMedium;
                _cellTextOffsetY = 6;
            }
            else
            {
                _cellTextOffsetY = 7;
                _columnsArray = _columnsArrayNormal;
            }
        }

        /// <summary>
        /// Returns the first cell in map order whose rectangle contains the point, or null. Bounds
        /// are inclusive, with the bottom at row * (CellHeight + 1); with normal widths, point
        /// (130, 40) falls in column 2 (X 121 to 291) and row 2 (Y 31 to 62).
        /// </summary>
        MCell GetCellAtScreenCoords(Point p)
        {
            foreach (var cell in _cellHandler.MapOfCells)
            {
                if (p.X >= cell.Value.ScreenCoords.X && p.X <= cell.Value.ScreenCoords.X + _columnsArray[cell.Value.Coords.X - 1] &&
                    p.Y >= cell.Value.ScreenCoords.Y && p.Y <= cell.Value.Coords.Y * CellHeight + cell.Value.Coords.Y)
                {
                    return cell.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the cell under the mouse as the menu's CurrentCell for Change, Copy and Paste, and
        /// lists its symbol: the OTC alternate symbol when present, otherwise the instrument symbol
        /// in upper case. Over no cell, Symbols and CurrentCell keep their previous values.
        /// </summary>
        void MonkeyMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var cell = GetCellAtScreenCoords(PointToClient(MousePosition));

            if (cell != null)
            {
                var pc = cell as MPriceCell;

                _monkeyMenu.Symbols.Clear();
                if (pc != null && pc.Instrument != null)
                {                
                    if (pc.InstrumentOTC != null && !string.IsNullOrEmpty(pc.InstrumentOTC.AltSymbol))
                    {
                        _monkeyMenu.Symbols.Add(pc.InstrumentOTC.AltSymbol); 
                    }
                    else
                    {
                        _monkeyMenu.Symbols.Add(pc.Instrument.Symbol.ToUpper());
                    }
                }
                _monkeyMenu.CurrentCell = cell;
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            var launcher = L2Application.Commands;
            // Uses the current mouse position rather than the event location; only price cells
            // start the L2Screen launcher action, with the cell's Epic.
            var cell = GetCellAtScreenCoords(PointToClient(MousePosition));
            if (launcher != null && cell is MPriceCell)
            {

                launcher.Action("L2Screen", ((MPriceCell)cell).Epic);
            }
        }

        /// <summary>
        /// Runs on a background thread. Every 200 ms it has the UI thread, which owns the map of
        /// cells and the window, invalidate the rectangle of each stale cell, and it exits once
        /// the form is disposed or a font change has put a new worker in its place.
        /// </summary>
        private void PriceCheckerWorker(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            while (true)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    foreach (var cell in _cellHandler.MapOfCells)
                    {
                        if (cell.Value.Stale) Invalidate(new Rectangle(cell.Value.ScreenCoords, new Size(_columnsArray[cell.Value.Coords.X - 1], CellHeight)));
                    }
                }));

                // The exit check follows the sleep, so a replaced or disposed worker may post one
                // more invalidation pass before it stops.
                System.Threading.Thread.Sleep(200);
                if (IsDisposed || sender != _priceCheckerWorker) return;
            }
        }

        /// <summary>
        /// Paints every cell with an Arial font of _fontSize that is created and disposed per
        /// paint. The loop covers all cells even when the paint is clipped to a few invalidated
        /// ones, so a sizing pass updates every offset before the flag is cleared.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var f = new Font("Arial", _fontSize);

            foreach (var cell in _cellHandler.MapOfCells)
            {
                var b = new SolidBrush(cell.Value.BgColour);

                e.Graphics.FillRectangle(b, new Rectangle(cell.Value.ScreenCoords,
                                                   new Size(_columnsArray[cell.Value.Coords.X - 1], CellHeight)));

                if (_cellTextNeedsSizing)
                {
                    var text = cell.Value.DisplayText();
                    var size = e.Graphics.MeasureString(text, f);

                    // Offsets keep at least 2 pixels from the left edge. For a 170-pixel column
                    // and text measuring 50.4, right justification gives 170 - 50.4 - 2 = 117.6
                    // and centring gives 59.8; the int cast truncates these to 117 and 59.
                    decimal offsetX = 2;
                    if (cell.Value.Justification == ContentAlignment.MiddleLeft)
                    {
                        //left justified is the default initial offset
                    }
                    else if (cell.Value.Justification == ContentAlignment.MiddleRight)
                    {
                        offsetX = Math.Max(_columnsArray[cell.Value.Coords.X - 1] - (decimal)size.Width - 2, 2);
                    }
                    else
                    {
                        offsetX = Math.Max((_columnsArray[cell.Value.Coords.X - 1] - (decimal)size.Width)/2, 2);
                    }

                    _cellTextOffsets[cell.Value.Coords.X - 1, cell.Value.Coords.Y - 1] = (int)offsetX;
                }

                // Reads the offset cached by the last sizing pass, with indexes clamped at 0.
                var x = Math.Max(0, cell.Value.Coords.X - 1);
                var y = Math.Max(0, cell.Value.Coords.Y - 1);
                e.Graphics.DrawString(cell.Value.DisplayText(), f, _blackBrush, cell.Value.ScreenCoords.X + _cellTextOffsets[x, y],
                    cell.Value.ScreenCoords.Y + _cellTextOffsetY, _drawFormat);

                b.Dispose();
            }

            _cellTextNeedsSizing = false;
            f.Dispose();

        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            // With subscribers, the close is cancelled and each handler is invoked asynchronously
            // on the thread pool so the host shuts the plugin down; with none, the form closes
            // normally.
            if (PluginClosed != null)
            {
                //Tell our container to shut us down
                e.Cancel = true;
                foreach (EventHandler handler in PluginClosed.GetInvocationList())
                    handler.BeginInvoke(this, e, null, handler);
            }
        }

        void NewForm_Resize(object sender, EventArgs e)
        {
            // we need to turn off pricing when minnimized or the whole
            // window is not visisble.
            var off = !Visible || WindowState == FormWindowState.Minimized;
            // Going off screen only starts the delay timer; coming back stops it and calls
            // ProcessWindowChangeState(false), so a form restored within ten seconds never reaches
            // ProcessWindowChangeState(true).
            if (off)
            {
                _suspendPricingTimer.Start();
            }
            else
            {
                _suspendPricingTimer.Stop();
                if (_cellHandler != null) _cellHandler.ProcessWindowChangeState(false);
            }
        }

        void SuspendPricingTimerTick(object sender, EventArgs e)
        {
            _suspendPricingTimer.Stop();

            // we need to turn off pricing when minnimized or the whole
            // window is not visisble.
            var off = !Visible || WindowState == FormWindowState.Minimized;
            // Rechecked so pricing is suspended only if the form is still hidden or minimised when
            // the delay ends.
            if (off)
            {
                if (_cellHandler != null) _cellHandler.ProcessWindowChangeState(true);
            }
        }

        /// <summary>
        /// Accepted cells are added on the UI thread with layout suspended; the sizing timer
        /// restarts so the new text is measured, and the handler's text is committed to the
        /// controller.
        /// </summary>
        void editor_OnCellTypeChanged(MCell newCell)
        {
            if (_cellHandler.CanAddCell(newCell))
            {
                BeginInvoke(new MethodInvoker(
                    () =>
                    {
                        SuspendLayout();
                        _cellHandler.AddCell(newCell, true);
                        StartCellSizingTimer();
                        ResumeLayout();

                        if (_controller != null)
                        {
                            _controller.SendCommit(_cellHandler.ToString());
                        }
                    }
                ));
            }
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_cellHandler != null)
                {
                    // Cells are cleared down before the handler itself is disposed.
                    _cellHandler.ClearDown();
                    _cellHandler.Dispose();
                }

                _paintTimer.Stop();
                _paintTimer.Dispose();

                // The worker's loop exits after its next sleep, once base.Dispose has made
                // IsDisposed true.
                if (_priceCheckerWorker != null) _priceCheckerWorker.Dispose();

                if (_initialSizingTimer != null)
                {
                    _initialSizingTimer.Stop();
                    _initialSizingTimer.Dispose();
                }
                if (_suspendPricingTimer != null)
                {
                    _suspendPricingTimer.Stop();
                    _suspendPricingTimer.Dispose();
                }
                if (_editorForm != null) _editorForm.Dispose();
                // Unsubscribing keeps the singleton service from holding and calling back into
                // this disposed form.
                InstrumentDefinitionService.Instance.OnDownloadComplete -= Instance_OnDownloadComplete;

                // Saves the font size on disposal, so LoadConfig restores it in a later session.
                SaveConfig();

                _controller.Dispose();

                _blackBrush.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(282, 253);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Quote View";
            this.Text = "Quote View";
            this.Resize += new System.EventHandler(this.NewForm_Resize);
            this.ResumeLayout(false);

        }

        #endregion

               

    }
}
