/*
 * Shows one spreadsheet cell as a docked label inside a user control. Setting Cell subscribes to
 * that cell's colour changes and takes its background and text alignment. TryRender copies the
 * cell's display text into the label only while the cell is flagged stale, then clears the flag,
 * so callers drive redraws by calling it repeatedly. HeightToAimFor and WidthToAimFor let a
 * container size the control from the current font and measured text. Mouse handlers work with
 * price cells and the context menu, and ToolTip must be set before the mouse enters or leaves the
 * label.
 */
using System;
using System.Windows.Forms;
using L2.GeneralFunctionLibrary;

namespace MonkeySheet
{
    public sealed partial class MCellControl : UserControl
    {
        private const int CELL_WIDTH = 150;
        private const int CELL_HEIGHT = 30;
        private const float DEFAULT_TEXT_SIZE = 8.25f;

        private MCell _cell;
        private ToolTip _toolTip;

        public MCellControl()
        {
            InitializeComponent();
            DoubleBuffered = true;
            label1.Font = new System.Drawing.Font("Arial", DEFAULT_TEXT_SIZE, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            label1.ForeColor = System.Drawing.Color.Black;
        }

        public MCell Cell
        {
            get { return _cell; }
            // The new value is dereferenced right after assignment, so null throws; any cell that
            // is not a text cell gets centred text.
            set
            {
                // The last cell's colour changes are no longer this control's.
                if (_cell != null) _cell.ColChange -= CellColChange;
                _cell = value;
                _cell.ColChange += CellColChange;
                BackColor = _cell.BgColour;
                if (_cell is MTextCell) label1.TextAlign=(_cell as MTextCell).Justification;
                else label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            }
        }

        private void CellColChange(object sender, ColChangeEvent e)
        {
            // Invoke runs the colour change on the control's own thread, whatever thread raised
            // the event; a null event changes nothing.
            if (e != null) Invoke((MethodInvoker)(() => { BackColor = e.BackColor; }));
        }

        public void SetTextSize(float size)
        {
            // Only the default size is regular; every other size is bold. The last font is this
            // control's own, so it is released.
            var oldFont = label1.Font;
            label1.Font = new System.Drawing.Font("Arial", size, size == DEFAULT_TEXT_SIZE ? System.Drawing.FontStyle.Regular : System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
            oldFont.Dispose();
        }

        public bool Stale{get{ return _cell.Stale; }}

        public int HeightToAimFor
        {
            get
            {
                // Any size other than the default, which SetTextSize makes bold, asks for 55
                // pixels instead of 30.
                return label1.Font.Size == DEFAULT_TEXT_SIZE ? CELL_HEIGHT : 55;
            }
        }

        public int WidthToAimFor
        {
            get
            {
                var xDispCell = _cell as MPriceCell;

                // Text and time cells get their measured width plus 20%: 100.3 rounds up to 101,
                // plus 20 gives 121.
                if ((_cell is MTextCell) || (_cell is MTimeCell))
                {
                    using (var xGraphics = CreateGraphics())
                    {
                        var xSize = xGraphics.MeasureString(_cell.DisplayText(), label1.Font);
                        var xWidth=(int) Math.Ceiling(xSize.Width);
                        return xWidth + (int) (xWidth*0.2);
                    }
                }

                // A price cell is measured only once both Ask and Bid are positive, with 40%
                // padding (101 gives 141); every other case keeps the fixed 150.
                if(xDispCell != null && xDispCell.Ask > 0 && xDispCell.Bid > 0)
                {
                    using(var xGraphics=CreateGraphics())
                     {
                        var xSize=xGraphics.MeasureString(_cell.DisplayText(), label1.Font);
                        var xWidth=(int) Math.Ceiling(xSize.Width);
                        return xWidth + (int) (xWidth*0.4);
                    }
                }
                return CELL_WIDTH;
            }
        }

        public ToolTip ToolTip{ set
        {
            _toolTip = value;
            // The tooltip shows 100 milliseconds after the pointer settles.
            _toolTip.InitialDelay = 100;
        } }

        public void  TryRender()
        {
            // Before the handle exists the stale flag stays set, so the text is written on a later
            // call; Invoke waits for the label update before the flag is cleared.
            if (_cell.Stale && IsHandleCreated)
            {
                label1.Invoke((MethodInvoker)(() =>
                    {
                        label1.Text = _cell.DisplayText();
                     }));
                _cell.Stale = false;
            }
        }

        void Label1DoubleClick(object sender, System.EventArgs e)
        {
            var xCommands = L2.GeneralFunctionLibrary.L2Application.Commands;
           // Only price cells react, and only when a command registry is present.
           if (xCommands != null) if (_cell is MPriceCell) xCommands.Action("L2Screen", (_cell as MPriceCell).Epic);
        }

        void Label1MouseEnter(object sender, System.EventArgs e)
        {
            var xPriceCell = _cell as MPriceCell;
            if (xPriceCell != null) _toolTip.SetToolTip(label1, xPriceCell.Epic);
        }

        void Label1MouseLeave(object sender, System.EventArgs e)
        {
            // This clears every tooltip held by the ToolTip object, not only this label's.
            _toolTip.RemoveAll();
        }

        private void Label1MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var xMenu = ContextMenuStrip as MonkeyMenu;
                if (xMenu != null)
                {
                    // Records which cell was right-clicked so the menu acts on it; menus that are
                    // not MonkeyMenu are left alone.
                    xMenu.CurrentCell = _cell;
                }
            }
        }
    }
}
