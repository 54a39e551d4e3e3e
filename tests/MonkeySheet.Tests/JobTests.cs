using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using L2.Business;
using L2.Business.QuoteView;
using L2.GeneralFunctionLibrary.Launcher;
using Xunit;
using static MonkeySheet.Tests.Platform;

namespace MonkeySheet.Tests
{
    /// <summary>
    /// One test a job, each through the windows as the host starts them.
    /// </summary>
    public class JobTests
    {
        private static readonly string Grid = Ti(1, 1) + P(2, 1, "GBPUSD") + Te(1, 2, "Brent") + P(2, 2, "BRENT");

        private static NewForm OpenNewForm()
        {
            var form = new NewForm();
            form.Show();
            Assert.True(WaitFor(() => Cells(form).Count == 4), "the stored layout was not drawn");
            return form;
        }

        private static Dictionary<Point, MCell> Cells(Form form)
        {
            return Get<MCellHandler>(form, "_cellHandler").MapOfCells;
        }

        private static MonkeyMenu Menu(Form form)
        {
            return Get<MonkeyMenu>(form, "_monkeyMenu");
        }

        private static ToolStripMenuItem Item(MonkeyMenu menu, string field)
        {
            return Get<ToolStripMenuItem>(menu, field);
        }

        [Fact]
        public void NewFormLaysOutTheStoredLayoutOnceTheInstrumentsAreIn()
        {
            Reset(Grid);
            using (var form = OpenNewForm())
            {
                Assert.Equal(new Point(121, 0), Cells(form)[new Point(2, 1)].ScreenCoords);
                Assert.Equal(new Point(0, 31), Cells(form)[new Point(1, 2)].ScreenCoords);
                Assert.Equal(new Size(885, 495), form.ClientSize);
            }
        }

        [Fact]
        public void PriceCellsShowTheFeedAndBlackOutWhileTheMarketIsShutButSaveTheirOwnColour()
        {
            Reset(null, "GBPUSD,1.27184,1.27213,Normal,3");
            var handler = new MCellHandler();
            try
            {
                handler.AddQuotes(new List<Quote>
                {
                    new Quote("P", "X#1#Y#1#Bg#-32#Ep#GBPUSD#Fi#2", true),
                    new Quote("P", "X#2#Y#1#Bg#-32#Ep#UK100#Fi#2", true),
                    new Quote("P", "X#3#Y#1#Bg#-32#Ep#UNKNOWN#Fi#2", true)
                });
                var cell = handler.PricingCells["GBPUSD"];
                Assert.True(WaitFor(() => cell.DisplayText() == "1.2718 / 2721"));
                Assert.Equal("-- / --", handler.PricingCells["UK100"].DisplayText());
                Assert.Equal("-- / --", handler.PricingCells["UNKNOWN"].DisplayText());

                Prices("GBPUSD,1.27184,1.27213,Undefined,5");
                Assert.True(WaitFor(() => cell.DisplayText() == string.Empty));
                Assert.Contains("Ty^P^X#1#Y#1#Bg#-32#Ep#GBPUSD#Fi#2^", handler.ToString());
                Assert.Equal(Color.Black.ToArgb(), cell.BgColour.ToArgb());

                Prices("GBPUSD,1.27184,1.27213,Normal,5");
                Assert.True(WaitFor(() => cell.DisplayText() == "1.2718 / 2721"));
                Assert.Equal(-32, cell.BgColour.ToArgb());
            }
            finally
            {
                handler.ClearDown();
                handler.Dispose();
            }
        }

        [Fact]
        public void CellSetupReplacesTheCellAndCommitsButRefusesAnEpicInUse()
        {
            Reset(Grid);
            using (var form = OpenNewForm())
            {
                var editor = Get<MCellEditorForm>(form, "_editorForm");
                Action<Point, string, string, string> edit = (coords, type, second, third) =>
                {
                    Menu(form).CurrentCell = Cells(form)[coords];
                    WhenShown(editor, () =>
                    {
                        // With no type the cell is saved as the editor shows it.
                        if (type != null)
                        {
                            Get<ComboBox>(editor, "comboBoxCellType").SelectedItem = type;
                            Get<TextBox>(editor, "textBoxSecondParam").Text = second;
                            Get<ComboBox>(editor, "comboBoxThirdParam").SelectedItem = third;
                        }
                        Click(Get<Control>(editor, "saveButton"));
                    });
                    Item(Menu(form), "_menuChange").PerformClick();
                    Pump(100);
                };

                edit(new Point(1, 2), "Text Cell", "Oil", "Right");
                var text = (MTextCell)Cells(form)[new Point(1, 2)];
                Assert.Equal("Oil", text.Text);
                Assert.Equal(ContentAlignment.MiddleRight, text.Justification);
                Assert.Contains("Ty^Te^X#1#Y#2#Bg#-2302756#Tx#Oil#Ju#MiddleRight^", Stored("layout.txt"));

                edit(new Point(2, 2), "Price Cell", "USDJPY", "3 digits");
                edit(new Point(2, 1), null, null, null);
                Assert.Contains("Ty^P^X#2#Y#2#Bg#-32#Ep#USDJPY#Fi#3^", Stored("layout.txt"));
                Assert.Contains("Ty^P^X#2#Y#1#Bg#-32#Ep#GBPUSD#Fi#2^", Stored("layout.txt"));

                var committed = Stored("layout.txt");
                edit(new Point(1, 2), "Price Cell", "GBPUSD", "2 digits");
                Assert.IsType<MTextCell>(Cells(form)[new Point(1, 2)]);
                Assert.Equal(committed, Stored("layout.txt"));
            }
        }

        [Fact]
        public void CopiedCellColourIsPastedAndCommitted()
        {
            Reset(Grid);
            using (var form = OpenNewForm())
            {
                var menu = Menu(form);
                menu.CurrentCell = Cells(form)[new Point(1, 1)];
                Item(menu, "_menuCopy").PerformClick();
                menu.CurrentCell = Cells(form)[new Point(1, 2)];
                Item(menu, "_menuPaste").PerformClick();

                Assert.Equal(-340667, Cells(form)[new Point(1, 2)].BgColour.ToArgb());
                Assert.Contains("X#1#Y#2#Bg#-340667#Tx#Brent", Stored("layout.txt"));
            }
        }

        [Fact]
        public void FontSizeLaysTheGridOutAgainAndIsReadAtTheNextStart()
        {
            Reset(Grid);
            using (var form = OpenNewForm())
            {
                var fontSize = Item(Menu(form), "_menuFontSize");
                var worker = Get<System.ComponentModel.BackgroundWorker>(form, "_priceCheckerWorker");
                fontSize.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Large").PerformClick();
                Assert.True(WaitFor(() => form.ClientSize.Width == 1025));
                Assert.Equal(new Point(141, 0), Cells(form)[new Point(2, 1)].ScreenCoords);
                Assert.True(WaitFor(() => !worker.IsBusy), "the last price checker still runs");
            }

            Assert.Contains("MONKEY_FONTAGE=12", Stored("options.txt"));
            using (var form = OpenNewForm())
            {
                Assert.True(WaitFor(() => form.ClientSize.Width == 1025));
                Assert.Equal(12f, Menu(form).FontSize);
            }
        }

        [Fact]
        public void PriceCellOpensItsL2ScreenOnDoubleClickAndFromTheMenu()
        {
            Reset(Grid);
            using (var form = OpenNewForm())
            {
                Cursor.Position = form.PointToScreen(new Point(130, 40));
                Call(form, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 130, 40, 0));
                Assert.Equal(new[] { "L2Screen BRENT" }, Commands);

                var menu = Menu(form);
                menu.Show(form, new Point(130, 40));
                Assert.True(WaitFor(() => menu.Visible));
                menu.Items.Cast<ToolStripItem>().Single(item => item.Text == "L2").PerformClick();
                Assert.Equal(new[] { "L2Screen BRENT", "L2Screen BRENT.OTC" }, Commands);
            }
        }

        [Fact]
        public void HiddenWindowSuspendsPricingAfterTenSecondsAndResumesWhenShown()
        {
            Reset(Grid, "GBPUSD,1.27184,1.27213,Normal,3");
            using (var form = OpenNewForm())
            {
                var cell = (MPriceCell)Cells(form)[new Point(2, 1)];
                Assert.True(WaitFor(() => cell.DisplayText() == "1.2718 / 2721"));

                form.Hide();
                Call(form, "OnResize", EventArgs.Empty);
                var suspendTimer = Get<System.Windows.Forms.Timer>(form, "_suspendPricingTimer");
                Assert.True(suspendTimer.Enabled);
                Assert.Equal(10000, suspendTimer.Interval);
                Call(form, "SuspendPricingTimerTick", suspendTimer, EventArgs.Empty);
                Assert.Equal("-- / --", cell.DisplayText());
                Pump(600);
                Assert.Equal("-- / --", cell.DisplayText());

                form.Show();
                Call(form, "OnResize", EventArgs.Empty);
                Assert.True(WaitFor(() => cell.DisplayText() == "1.2718 / 2721"));
            }
        }

        [Fact]
        public void ClosingAsksTheHostAndDisposingSavesTheOptionsAndStopsPricing()
        {
            Reset(Grid, "GBPUSD,1.27184,1.27213,Normal,3");
            var form = OpenNewForm();
            var cell = (MPriceCell)Cells(form)[new Point(2, 1)];
            Assert.True(WaitFor(() => cell.Bid == 1.27184));
            var closed = new ManualResetEvent(false);
            ((IL2DotNetLauncherPlugin2)form).PluginClosed += (sender, e) => closed.Set();

            form.Close();
            Assert.True(closed.WaitOne(5000));
            Assert.False(form.IsDisposed);

            form.Dispose();
            Assert.Equal("MONKEY_FONTAGE=8.25", Stored("options.txt").Trim());
            Prices("GBPUSD,1.3,1.31,Normal,3");
            Thread.Sleep(700);
            Assert.Equal(1.27184, cell.Bid);
        }

        [Fact]
        public void MonkeyFormStartsWithItsTimeCellThenDrawsTheStoredLayoutAndFontSize()
        {
            Reset(null);
#pragma warning disable 618
            using (var form = new MonkeyForm())
            {
                form.Show();
                Pump(500);
                Assert.IsType<MTimeCell>(Cells(form).Values.Single());
                Assert.Single(form.Controls.OfType<MCellControl>());
            }

            Reset(Ti(1, 1) + Te(2, 1, "A much wider heading") + Te(1, 2, "Oil") + P(2, 2, "BRENT"));
            CentralConfigOptionRepository.Instance.ChangeOption("MONKEY_FONTAGE", "9.5");
            using (var form = new MonkeyForm())
#pragma warning restore 618
            {
                // A decimal comma in the regional settings still reads the saved size right.
                var culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    form.Show();
                    Assert.True(WaitFor(() => form.Controls.Count == 4));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }

                Assert.Equal(9.5f, Menu(form).FontSize);
                var controls = form.Controls.OfType<MCellControl>().ToDictionary(control => control.Cell.Coords);
                Assert.Equal(controls[new Point(2, 1)].Bounds.X, controls[new Point(2, 2)].Bounds.X);
                Assert.Equal(controls[new Point(2, 1)].Width, controls[new Point(2, 2)].Width);
                Assert.True(controls[new Point(2, 1)].Width > controls[new Point(1, 1)].Width);
                Assert.Equal(controls[new Point(1, 2)].Top, controls[new Point(2, 2)].Top);
                Assert.Equal(controls[new Point(1, 1)].Bottom + 2, controls[new Point(1, 2)].Top);
            }
        }

        [Fact]
        public void MonkeyFormGrowsAndShrinksItsGridFromTheTimeCellAndCommitsIt()
        {
            Reset(Ti(1, 1) + Te(2, 1, "A") + Te(1, 2, "B") + Te(2, 2, "C"));
#pragma warning disable 618
            using (var form = new MonkeyForm())
#pragma warning restore 618
            {
                form.Show();
                Assert.True(WaitFor(() => form.Controls.Count == 4));
                var dialog = Get<MSetRowColumnsDialog>(form, "_setRowsColsForm");
                var saveEnabled = new List<bool>();
                Action<string, string> resize = (cols, rows) =>
                {
                    Menu(form).CurrentCell = Cells(form)[new Point(1, 1)];
                    var item = Item(Menu(form), "_menuSetNumberOfRowsCols");
                    Assert.True(item.Available);
                    WhenShown(dialog, () =>
                    {
                        Get<TextBox>(dialog, "txCols").Text = "30";
                        saveEnabled.Add(Get<Control>(dialog, "saveButton").Enabled);
                        Get<TextBox>(dialog, "txCols").Text = cols;
                        Get<TextBox>(dialog, "txRows").Text = rows;
                        saveEnabled.Add(Get<Control>(dialog, "saveButton").Enabled);
                        Click(Get<Control>(dialog, "saveButton"));
                    });
                    item.PerformClick();
                };

                resize("3", "4");
                Assert.Equal(12, form.Controls.Count);
                Assert.Equal(12, Stored("layout.txt").Split(new[] { "Ty^" }, StringSplitOptions.None).Length - 1);
                Assert.Equal(ContentAlignment.MiddleCenter, ((MTextCell)Cells(form)[new Point(3, 4)]).Justification);

                resize("2", "3");
                Assert.Equal(6, form.Controls.Count);
                Assert.Equal(new[] { false, true, false, true }, saveEnabled);
                Assert.DoesNotContain("X#3#", Stored("layout.txt"));
            }
        }
    }
}
