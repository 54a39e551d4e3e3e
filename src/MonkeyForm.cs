/*
 * Shows a grid of price cells as a launcher plugin form. Quotes from the controller arrive in
 * ProcessNewQuoteView, which tears the grid down and then builds one MCellControl per cell held by
 * the MCellHandler. Each control is registered with a Row and a Col, the rows and columns are laid
 * out, and the form is resized to fit. A 200 ms timer asks every control to TryRender, and a
 * second timer calls the handler's ProcessWindowChangeState(true) once the form has stayed hidden
 * or minimised for ten seconds. Context-menu actions edit cells, copy and paste background
 * colours, change the font size or change the grid's dimensions, and changes are committed by
 * sending the handler's text through the controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using L2.Business;
using L2.Business.QuoteView;
using L2.CommonControls;
using L2.CommonControls.QuoteView;
using L2.GeneralFunctionLibrary;
using L2.GeneralFunctionLibrary.Launcher;

namespace MonkeySheet
{
  [Obsolete("Replaced with NewForm.")]
  public class MonkeyForm : SnapableForm, IL2DotNetLauncherPlugin2, IQuoteView
  {
    /// <summary>
    /// Created in the constructor with this form as its view, and used for GetQuotes, SendCommit
    /// and Dispose.
    /// </summary>
    private readonly IQuoteViewController _controller;
    private const string NAME = "Quote View";
    private const int MARGIN = 2;
    private readonly MCellHandler _cellHandler = new MCellHandler();
    /// <summary>
    /// Holds one control per cell, keyed by the cell's grid Coords. _rows and _cols are keyed by
    /// the Y and X coordinate, numbered from 1 as SizeRowsAndCols and SizeForm expect.
    /// </summary>
    private readonly Dictionary<Point, MCellControl> _cellControls = new Dictionary<Point, MCellControl>();
    private readonly Dictionary<int, Row> _rows = new Dictionary<int, Row>();
    private readonly Dictionary<int, Col> _cols = new Dictionary<int, Col>();
    private readonly MonkeyMenu _monkeyMenu = new MonkeyMenu();
    private readonly CentralConfigOptionRepository _configSingleton = CentralConfigOptionRepository.Instance;
    private const int PRICE_CHECK_INTERVAL = 200;
    private readonly Timer _priceTimer = new Timer();
    /// <summary>
    /// Milliseconds the form must stay hidden or minimised before the handler is told.
    /// </summary>
    private const int SUSPEND_PRICING_CHECK_INTERVAL = 10000;
    private readonly Timer _suspendPricingTimer = new Timer();

    private readonly MSetRowColumnsDialog _setRowsColsForm = new MSetRowColumnsDialog();
    private readonly MCellEditorForm _editorForm = new MCellEditorForm();
    /// <summary>
    /// Set by Copy for a later Paste, and Color.Empty until Copy has run.
    /// </summary>
    private Color _colToPaste;

    private void SaveConfig()
    {
      // Written with the invariant culture so LoadConfig parses it back the same way in any
      // locale.
      _configSingleton.ChangeOption("MONKEY_FONTAGE", _monkeyMenu.FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    private void LoadConfig()
    {
      string fontage = _configSingleton.GetOption("MONKEY_FONTAGE");

      float fontageAsFloat;
      // A missing or unparsable value leaves the menu's current font size as it is. It is read
      // with the invariant culture it was saved with.
      if (Single.TryParse(fontage, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fontageAsFloat))
      {
        _monkeyMenu.FontSize = fontageAsFloat;
      }
    }

    private void PriceTimerTick(object sender, EventArgs e)
    {
      // A Windows Forms timer ticks on the UI thread, so the controls can be touched here
      // directly.
      foreach (MCellControl cell in _cellControls.Values)
      {
        cell.TryRender();
      }
    }

    public MonkeyForm()
    {
      InitializeComponent();
      _controller = new QuoteViewController<QuoteViewService<QuoteViewCommsSecomStrategy>>(this);
    }

    private void AddInitialSetup()
    {
      if (_cellHandler != null)
      {
        // Starts with a one-by-one grid so a cell shows before any quotes arrive.
        _cellHandler.SetNumberOfRowsAndCols(1, 1);
        foreach (MCell cell in _cellHandler.MapOfCells.Values)
        {
          CreateNewCellControl(cell);
        }
      }

      // Controls are sized and positioned first and added to the form afterwards.
      OnCellAddedOrChanged();
      AddCellControlsToScreen();

      _priceTimer.Start();
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      AddInitialSetup();

      if (_controller != null)
      {
        // Quotes are requested only once instrument definitions have downloaded. Otherwise the
        // request waits for the download-complete event, which Dispose unsubscribes from.
        if (InstrumentDefinitionService.Instance.DownloadComplete)
        {
          _controller.GetQuotes();
        }
        else
        {
          InstrumentDefinitionService.Instance.OnDownloadComplete += Instance_OnDownloadComplete;
        }
      }

      _monkeyMenu.Initialise();
      _monkeyMenu.Opening += MonkeyMenuOpening;
      _monkeyMenu.Closing += MonkeyMenuClosing;
      _monkeyMenu.FontSizeChanged += MonkeyMenuFontSizeChanged;
      _monkeyMenu.ChangeClicked += MonkeyMenuChangeClicked;
      _monkeyMenu.CopyClicked += MonkeyMenuCopyClicked;
      _monkeyMenu.PasteClicked += MonkeyMenuPasteClicked;
      _monkeyMenu.SetNumberOfRowsColsClicked += MonkeyMenuSetNumberOfRowsColsClicked;

      // AddInitialSetup has already started this timer. The interval and the Tick handler set here
      // still take effect before any tick, because ticks are dispatched on this same UI thread
      // after OnLoad returns.
      _priceTimer.Interval = PRICE_CHECK_INTERVAL;
      _priceTimer.Tick += PriceTimerTick;

      _suspendPricingTimer.Interval = SUSPEND_PRICING_CHECK_INTERVAL;
      _suspendPricingTimer.Tick += SuspendPricingTimerTick;

      // The same menu is attached to the form and to every cell control.
      ContextMenuStrip = _monkeyMenu;

      _editorForm.OnCellTypeChanged += editor_OnCellTypeChanged;
      _setRowsColsForm.OnRowsColsChanged += setRowsColsForm_OnRowsColsChanged;
    }

    private void Instance_OnDownloadComplete()
    {
      if (_controller != null)
      {
        _controller.GetQuotes();
      }
    }

    /// <summary>
    /// This may be called off the UI thread, so the dialogs, the timer and the grid are all
    /// handled inside BeginInvoke.
    /// </summary>
    public void ProcessNewQuoteView(IList<Quote> quotes)
    {
      BeginInvoke((MethodInvoker)delegate()
      {
        // Open dialogs are closed because the cells they edit are about to be cleared.
        if (_editorForm.Visible)
          _editorForm.Close();
        if (_setRowsColsForm.Visible)
          _setRowsColsForm.Close();
        // Stopped so that no render pass runs while controls are disposed and rebuilt. It restarts
        // only if the new quotes produce cells.
        _priceTimer.Stop();

        try
        {
          if (_cellHandler != null)
          {
            ClearDown();
            _cellHandler.AddQuotes(quotes);
            if (_cellHandler.MapOfCells.Count > 0)
            {
              // Add the controls for the cells
              foreach (MCell cell in _cellHandler.MapOfCells.Values)
              {
                CreateNewCellControl(cell);
              }
              // Position and size the controls
              OnCellAddedOrChanged();
              AddCellControlsToScreen();
              // Start the price timer so that each cell gets filled daa
              _priceTimer.Start();
            }
          }

          // Do this *after* we've added the controls, for the controls should have a chance to self-size etc
          LoadConfig();
        }
        catch (Exception e)
        {
          // A failure during the rebuild is shown to the user instead of thrown, and the grid is
          // left however far it got.
          MessageBox.Show(string.Format("Error creating Quote View - {0}", e.Message), MCellHandler.CAPTION);
        }
        finally
        {
          // The list passed in is emptied whether or not the rebuild succeeded.
          quotes.Clear();
        }
      });
    }

    private void ClearDown()
    {
      if (_cellHandler != null)
      {
        _cellHandler.ClearDown();
      }

      // Controls are taken off the form before they are disposed, and all three tables are emptied
      // so the next build starts again from row and column 1.
      Controls.Clear();
      foreach (MCellControl cell in _cellControls.Values)
      {
        cell.Dispose();
      }
      _cellControls.Clear();
      _cols.Clear();
      _rows.Clear();
    }

    private void AddCellControlsToScreen()
    {
      // Suspending layout makes the many Add calls cost a single layout pass.
      SuspendLayout();
      foreach (MCellControl cell in _cellControls.Values)
      {
        Controls.Add(cell);
      }
      ResumeLayout();
    }

    private void OnCellAddedOrChanged()
    {
      // Mind that this may have come off a thread
      Invoke((MethodInvoker)delegate()
      {
        SuspendLayout();
        // Sizing has to come first, because PositionControl reads the StartLocation values it
        // sets.
        SizeRowsAndCols();
        foreach (MCellControl cell in _cellControls.Values)
        {
          PositionControl(cell);
        }
        SizeForm();
        ResumeLayout();
      });
    }

    private void RemoveCell(MCell cell)
    {
      if (_cellControls.ContainsKey(cell.Coords))
      {
        // The control leaves its row, its column and the form table before disposal. The Row and
        // Col entries themselves stay, and the rows-and-columns handler trims them.
        _rows[cell.Coords.Y].RemoveCellControl(cell);
        _cols[cell.Coords.X].RemoveCellControl(cell);
        _cellControls[cell.Coords].Dispose();
        _cellControls.Remove(cell.Coords);
      }
    }

    private void CreateNewCellControl(MCell cell)
    {
      // Cells that already have a control are skipped, so running this over every cell after a
      // grid change only adds the new ones.
      if (_cellControls.ContainsKey(cell.Coords) == false)
      {
        // Make a new cell control based on the cell
        MCellControl ctrl = new MCellControl();
        ctrl.ContextMenuStrip = _monkeyMenu;
        ctrl.ToolTip = toolTip1;
        ctrl.Cell = cell;
        // Each column and row is created the first time one of its cells appears.
        if (_cols.ContainsKey(cell.Coords.X) == false)
        {
          _cols.Add(cell.Coords.X, new Col());
        }
        _cols[cell.Coords.X].AddControl(ctrl);
        if (_rows.ContainsKey(cell.Coords.Y) == false)
        {
          _rows.Add(cell.Coords.Y, new Row());
        }
        _rows[cell.Coords.Y].AddControl(ctrl);
        _cellControls.Add(ctrl.Cell.Coords, ctrl);
        // New controls take the menu's current font size so they match the existing cells.
        ctrl.SetTextSize(_monkeyMenu.FontSize);
      }
    }

    private void PositionControl(MCellControl ctrl)
    {
      // X comes from the cell's column and Y from its row, both placed by SizeRowsAndCols.
      ctrl.Location = new Point(_cols[ctrl.Cell.Coords.X].StartLocation, _rows[ctrl.Cell.Coords.Y].StartLocation);
    }

    /// <summary>
    /// There's no real reason to do two passes here, because it will alway need to size things once
    /// (i.e. the first time) so we'll just have to live with the regression that there will only 
    /// ever be one pass now.
    /// </summary>
    private void SizeRowsAndCols()
    {
      // Make the columns start location add up
      for (int x = 1; x <= _cols.Count; x++)
      {
        // Columns are walked by index from 1, each starting MARGIN after the previous EndPoint.
        // E.g. widths 80 and 60 give starts of 2 and 84. Every key from 1 to Count must be
        // present.
        _cols[x].SizeYourself();

        if (x == 1)
        {
          _cols[x].StartLocation = MARGIN;
        }
        else
        {
          _cols[x].StartLocation = MARGIN + _cols[x - 1].EndPoint;
        }
      }

      // Make the rows' start locations add up
      for (int y = 1; y <= _rows.Count; y++)
      {
        // Rows follow the same rule using heights.
        _rows[y].SizeYourself();
        if (y == 1)
        {
          _rows[y].StartLocation = MARGIN;
        }
        else
        {
          _rows[y].StartLocation = MARGIN + _rows[y - 1].EndPoint;
        }
      }
    }

    private void SizeForm()
    {
      // Sums the column widths plus one MARGIN per column. E.g. widths 80 and 60 give 140 + 4 =
      // 144, which matches the last column's EndPoint, so there is no trailing margin. Height is
      // built the same way.
      int width = 0;
      for (int x = 1; x <= _cols.Count; x++)
      {
        width += _cols[x].Length;
      }

      width += MARGIN * _cols.Count;

      int height = 0;
      for (int y = 1; y <= _rows.Count; y++)
      {
        height += _rows[y].Length;
      }
      height += MARGIN * _rows.Count;

      ClientSize = new Size(width, height);
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      // Hiding or minimising only starts the countdown. Any resize while visible cancels it and
      // calls ProcessWindowChangeState(false).
      bool minimised = (Visible == false) || (WindowState == FormWindowState.Minimized);
      if (minimised)
      {
        _suspendPricingTimer.Start();
      }
      else
      {
        _suspendPricingTimer.Stop();
        if (_cellHandler != null)
          _cellHandler.ProcessWindowChangeState(false);
      }
    }

    private void SuspendPricingTimerTick(object sender, EventArgs e)
    {
      // The timer fires once and is stopped, then the state is checked again so that a form
      // restored in the meantime is left alone.
      _suspendPricingTimer.Stop();

      bool minimised = (Visible == false) || (WindowState == FormWindowState.Minimized);
      if (minimised)
      {
        if (_cellHandler != null)
          _cellHandler.ProcessWindowChangeState(true);
      }
    }

    private void setRowsColsForm_OnRowsColsChanged(Point rowsCols)
    {
      // When cells are deleted, their controls are removed and the rows and columns beyond the new
      // counts are dropped.
      List<MCell> cellsToBeDeleted = _cellHandler.SetNumberOfRowsAndCols(rowsCols.X, rowsCols.Y);
      if (cellsToBeDeleted != null)
      {
        foreach (var curCell in cellsToBeDeleted)
        {
          RemoveCell(curCell);
        }

        // Keys run from 1 to Count, so removing key Count drops the highest column until the count
        // matches NumCols.
        while (_cellHandler.NumCols < _cols.Count)
          _cols.Remove(_cols.Count);

        while (_cellHandler.NumRows < _rows.Count)
          _rows.Remove(_rows.Count);
      }

      // Controls are then created for any cells the handler now holds that have none yet.
      foreach (var curCell in _cellHandler.MapOfCells.Values)
      {
        CreateNewCellControl(curCell);
      }
      
      OnCellAddedOrChanged();

      if (_controller != null)
      {
        _controller.SendCommit(_cellHandler.ToString());
      }

      AddCellControlsToScreen();

      _priceTimer.Start();
    }

    private void MonkeyMenuSetNumberOfRowsColsClicked(object sender, EventArgs e)
    {
      // Centres the dialog on the mouse pointer.
      _setRowsColsForm.Location = new Point(MousePosition.X - (_setRowsColsForm.Width / 2), MousePosition.Y - (_setRowsColsForm.Height / 2));
      _setRowsColsForm.SetRowsCols(_cellHandler.NumRows, _cellHandler.NumCols);
      _setRowsColsForm.ShowDialog();
    }

    private void editor_OnCellTypeChanged(MCell newCell)
    {
      if (_cellHandler.CanAddCell(newCell))
      {
        _cellHandler.AddCell(newCell, true);

        // Update the control we've got
        if (_cellControls.ContainsKey(newCell.Coords))
        {
          _cellControls[newCell.Coords].Cell = newCell;
        }

        // For now reset the widths for safety
        _cols[newCell.Coords.X].Length = 0;
        _rows[newCell.Coords.Y].Length = 0;

        // Zeroing the lengths above lets this row and column shrink, since UpdateMaxLength only
        // ever raises them. The whole grid is then resized and repositioned.
        OnCellAddedOrChanged();

        if (_controller != null)
        {
          _controller.SendCommit(_cellHandler.ToString());
        }
      }
    }

    private void MonkeyMenuPasteClicked(object sender, EventArgs e)
    {
      if (_monkeyMenu.CurrentCell != null)
      {
        // The cell's colour and the control's displayed colour are both set before the grid is
        // committed.
        _monkeyMenu.CurrentCell.BgColour = _colToPaste;
        _cellControls[_monkeyMenu.CurrentCell.Coords].BackColor = _colToPaste;

        if (_controller != null)
        {
          _controller.SendCommit(_cellHandler.ToString());
        }
      }
    }

    private void MonkeyMenuCopyClicked(object sender, EventArgs e)
    {
      if (_monkeyMenu.CurrentCell != null)
      {
        _colToPaste = _monkeyMenu.CurrentCell.BgColour;
      }
    }

    private void MonkeyMenuChangeClicked(object sender, EventArgs e)
    {
      // Before instrument definitions have downloaded, the click does nothing.
      if (InstrumentDefinitionService.Instance.DownloadComplete)
      {
        if (_monkeyMenu.CurrentCell != null)
        {
          _editorForm.Location = new Point(MousePosition.X - (_editorForm.Width / 2), MousePosition.Y - (_editorForm.Height / 2));
          _editorForm.CellBeingEdited = _monkeyMenu.CurrentCell;
          _editorForm.ShowDialog();
        }
      }
    }

    private void MonkeyMenuFontSizeChanged(object sender, EventArgs e)
    {
      BeginInvoke((MethodInvoker)delegate()
      {
        SuspendLayout();
        // When the sender is not the menu, font sizes stay as they are but the layout is still
        // reset.
        MonkeyMenu menu = sender as MonkeyMenu;
        // Each cell control control
        foreach (MCellControl cell in _cellControls.Values)
        {
          if (menu != null)
          {
            cell.SetTextSize(menu.FontSize);
          }
        }
        // Reset the lengths of all the stuff
        foreach (KeyValuePair<int, Row> pair in _rows)
        {
          pair.Value.Length = 0;
        }
        foreach (KeyValuePair<int, Col> pair in _cols)
        {
          pair.Value.Length = 0;
        }
        OnCellAddedOrChanged();
        ResumeLayout();
      });
    }

    private ToolTip toolTip1;

    private void MonkeyMenuClosing(object sender, ToolStripDropDownClosingEventArgs e)
    {
      // Symbols are filled on each opening and cleared on closing, so they only ever describe the
      // cell under the mouse.
      _monkeyMenu.Symbols.Clear();
    }

    private void MonkeyMenuOpening(object sender, CancelEventArgs e)
    {
      // This is a trick to get the control that won the battle for the mouse click
      var cell = GetChildAtPoint(PointToClient(MousePosition)) as MCellControl;

      if (cell != null)
      {
        MPriceCell priceCell = cell.Cell as MPriceCell;
        if ((priceCell != null) && (priceCell.Instrument != null))
        {

          // The OTC alternate symbol is preferred when present; otherwise the instrument symbol is
          // shown in upper case. Cells that are not price cells add nothing.
          if ((priceCell.InstrumentOTC != null) && (string.IsNullOrEmpty(priceCell.InstrumentOTC.AltSymbol) == false))
          {
            _monkeyMenu.Symbols.Add(priceCell.InstrumentOTC.AltSymbol);
          }
          else
          {
            _monkeyMenu.Symbols.Add(priceCell.Instrument.Symbol.ToUpper());
          }
        }
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      if (e.Button == MouseButtons.Right)
      {
        // This is a trick to get the control that won the battle for the mouse click
        MCellControl cell = GetChildAtPoint(PointToClient(MousePosition)) as MCellControl;
        // Right-clicking outside any cell clears CurrentCell, so the Copy, Paste and Change
        // handlers find null and do nothing.
        if (cell == null)
        {
          _monkeyMenu.CurrentCell = null;
        }
      }
    }

    #region IL2DotNetLauncherPlugin2 Members

    /// <summary>
    /// Every identity property returns the same fixed name.
    /// </summary>
    string IL2DotNetLauncherPlugin2.PersistantObjectData
    {
      get { return NAME; }
    }

    PluginParameters IL2DotNetLauncherPlugin2.CreatePluginParams(object obj, string additionalParameters)
    {
      return new PluginParameters(NAME);
    }

    void IL2DotNetLauncherPlugin2.UpdateParams(object obj)
    {
    }
    
    public event EventHandler PluginClosed;

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);

      // See if anyone is listening
      if (PluginClosed != null)
      {
        // Cancel (it will be closed later)
        e.Cancel = true;
        // For each thing registered 
        foreach (EventHandler eh in PluginClosed.GetInvocationList())
        {
          // Call each event handler *asynchronously*
          eh.BeginInvoke(this, e, null, eh);
        }
      }
    }

    string IL2DotNetLauncherPlugin.UniqueID
    {
      get { return NAME; }
      set { }
    }

    PluginParameters IL2DotNetLauncherPlugin.PluginParam { set { } }

    string IL2DotNetLauncherPlugin.DataID
    {
      get { return NAME; }
    }

    bool IL2DotNetLauncherPlugin.RestoreLocationAfterShutdown
    {
      // Location is restored after shutdown but size is not, since SizeForm recomputes the size
      // from the grid.
      get { return true; }
    }
    bool IL2DotNetLauncherPlugin.RestoreSizeAfterShutdown
    {
      get { return false; }
    }
    bool IL2DotNetLauncherPlugin.RepositionAllowed
    {
      get { return true; }
    }
    Point IL2DotNetLauncherPlugin.Location
    {
     get { return Location; }
    }
    
    #endregion
    
    protected override void Dispose(bool disposing)
    {
      // The price timer is stopped, the timers, dialogs, menu and handler are released, and the
      // download event is unsubscribed. The font size is saved before the controller is disposed.
      if (disposing)
      {
        _priceTimer.Stop();
        _suspendPricingTimer.Dispose();
        _editorForm.Dispose();
        _setRowsColsForm.Dispose();
        _monkeyMenu.Dispose();
        if (components != null) components.Dispose();
        if (_cellHandler != null) _cellHandler.Dispose();
        InstrumentDefinitionService.Instance.OnDownloadComplete -= Instance_OnDownloadComplete;
        SaveConfig();
        _controller.Dispose();
      }
      base.Dispose(disposing);
    }
    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.SuspendLayout();
        //
        // MonkeyForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
        this.ClientSize = new System.Drawing.Size(210, 69);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimumSize = new System.Drawing.Size(216, 97);
        this.Name = "MonkeyForm";
        this.Text = "Quote View";
        this.ResumeLayout(false);

    }
    #endregion
  }
}
