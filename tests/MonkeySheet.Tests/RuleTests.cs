/*
 * Unit tests pin down the rules the quote grid rests on, each against a fresh MCellHandler:
 * resizing and cell placement, one price cell per epic, layout text round-trips, price display
 * text, the black-out rule, cell-text parsing errors and the context menu's items. The tests use
 * the Platform helpers. WhenAsked closes a modal message box before a test could block on it. Get
 * reads private menu fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using L2.Business.Pricing.Common;
using L2.Business.QuoteView;
using Xunit;
using static MonkeySheet.Tests.Platform;

namespace MonkeySheet.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the grid's, the price cell's display, cell parsing and the menu.
    /// </summary>
    public class RuleTests : IDisposable
    {
        private readonly MCellHandler _handler = new MCellHandler();

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own handler and a fresh
        /// Platform state: no stored layout or options, no prices, and a new command recorder.
        /// </summary>
        public RuleTests()
        {
            Reset(null);
        }

        public void Dispose()
        {
            // Cells are cleared before the handler itself is disposed.
            _handler.ClearDown();
            _handler.Dispose();
        }

        [Fact]
        public void ResizingSeedsATimeCellFillsGapsAndTrimsColumnsBeforeRows()
        {
            // Growing an empty grid to 3x3 removes nothing, seeds a time cell at (1,1) and fills
            // the other eight places with centred cells.
            Assert.Empty(_handler.SetNumberOfRowsAndCols(3, 3));
            Assert.IsType<MTimeCell>(_handler.MapOfCells[new Point(1, 1)]);
            Assert.Equal(9, _handler.MapOfCells.Count);
            Assert.Equal(ContentAlignment.MiddleCenter, _handler.MapOfCells[new Point(3, 3)].Justification);

            var removed = _handler.SetNumberOfRowsAndCols(2, 2);
            // Shrinking 3x3 to 2x2 removes column 3 top to bottom first, then what is left of row
            // 3, which is five cells, leaving four.
            Assert.Equal(new[] { "3,1", "3,2", "3,3", "1,3", "2,3" }, removed.Select(cell => cell.Coords.X + "," + cell.Coords.Y));
            Assert.Equal(2, _handler.NumCols);
            Assert.Equal(2, _handler.NumRows);
            Assert.Equal(4, _handler.MapOfCells.Count);

            _handler.ClearDown();
            Assert.Empty(_handler.SetNumberOfRowsAndCols(1, 1));
            // Adding a cell outside the grid widens it: (3,2) on a 1x1 grid makes three columns
            // and two rows.
            _handler.AddCell(new MTextCell(new Point(3, 2)), false);
            Assert.Equal(3, _handler.NumCols);
            Assert.Equal(2, _handler.NumRows);
        }

        [Fact]
        public void AnEpicMayOnlyBeReusedByTheCellThatHoldsIt()
        {
            _handler.AddCell(new MPriceCell(new Point(1, 1), "GBPUSD", 2), true);

            // The cell already holding GBPUSD may be replaced by another GBPUSD cell, but no other
            // place may take that epic.
            Assert.True(_handler.CanAddCell(new MPriceCell(new Point(1, 1), "GBPUSD", 3)));
            Assert.False(_handler.CanAddCell(new MPriceCell(new Point(2, 1), "GBPUSD", 2)));
            Assert.True(_handler.CanAddCell(new MPriceCell(new Point(2, 1), "USDJPY", 2)));
            Assert.True(_handler.CanAddCell(new MTextCell(new Point(1, 1))));

            // Arms a timer that closes the box with this caption, which the refused duplicate add
            // below is expected to raise modally.
            WhenAsked(MCellHandler.CAPTION);
            _handler.AddCell(new MPriceCell(new Point(1, 2), "GBPUSD", 2), true);
            _handler.SetNumberOfRowsAndCols(1, 1);
            Assert.Equal(new Point(1, 1), _handler.PricingCells["GBPUSD"].Coords);
        }

        [Fact]
        public void ReplacingAPriceCellFreesItsEpic()
        {
            _handler.AddCell(new MPriceCell(new Point(1, 1), "GBPUSD", 2), true);
            _handler.AddCell(new MTextCell(new Point(1, 1)), true);

            // Overwriting the price cell drops its epic from PricingCells, so another place can
            // use it.
            Assert.Empty(_handler.PricingCells);
            Assert.True(_handler.CanAddCell(new MPriceCell(new Point(2, 1), "GBPUSD", 2)));
        }

        [Fact]
        public void LayoutTextRoundTripsThroughTheCellsOwnParsers()
        {
            _handler.AddQuotes(new List<Quote>
            {
                new Quote("Ti", "X#1#Y#1#Bg#-340667#", true),
                new Quote("Te", "X#2#Y#1#Bg#-8355712#Tx#Heading#Ju#MiddleRight", true),
                new Quote("P", "X#3#Y#1#Bg#-32#Ep#GBPUSD#Fi#2", true)
            });

            var text = _handler.ToString();
            Assert.StartsWith("CDT^", text);
            // The header is stamped with the current user, not with a stored name.
            Assert.Contains("^CU^" + Environment.UserName + "^", text);
            Assert.EndsWith("Ty^Ti^X#1#Y#1#Bg#-340667#^Ty^Te^X#2#Y#1#Bg#-8355712#Tx#Heading#Ju#MiddleRight^Ty^P^X#3#Y#1#Bg#-32#Ep#GBPUSD#Fi#2^", text);
        }

        [Fact]
        public void PriceTextShowsTheMissingSideTrimsOnlyTheAskAndFollowsTheEpic()
        {
            var cell = new MPriceCell(new Point(1, 1), "GBPUSD", 2) { MarketStatus = MarketStatus.Normal };
            cell.Ask = 1.2721;
            // A missing bid shows as "--". The ask is shown with its leading figures trimmed:
            // 1.2721 becomes "2721".
            Assert.Equal("-- / 2721", cell.DisplayText());

            cell.Bid = 1.2718;
            cell.Ask = double.NaN;
            Assert.Equal("1.2718 / --", cell.DisplayText());

            cell.Ask = 151.35;
            cell.NumLeadingFigsToRemove = 8;
            // Trimming changes only the ask; the bid keeps its full "1.2718".
            Assert.Equal("1.2718 / 3500", cell.DisplayText());

            cell.Epic = "UNKNOWN";
            // An epic with no instrument definition shows both sides as "--".
            Assert.Equal("-- / --", cell.DisplayText());
        }

        [Fact]
        public void BlackOutNeedsBothAShutMarketAndAnAdfOtherThanThree()
        {
            var cell = new MPriceCell(new Point(1, 1), "GBPUSD", 2) { BgColour = Color.Yellow, Bid = 1.2718, Ask = 1.2721 };
            Assert.Equal("1.2718 / 2721", cell.DisplayText());

            cell.ADFCOL1 = "5 closed";
            // Only the leading token of the text is kept.
            Assert.Equal("5", cell.ADFCOL1);
            // A shut-market ADF other than 3 blanks the cell.
            Assert.Equal(string.Empty, cell.DisplayText());

            cell.ADFCOL1 = "3 open";
            Assert.Equal("1.2718 / 2721", cell.DisplayText());
            // ADF 3 brings the prices back and leaves the background colour as it was.
            Assert.Equal(Color.Yellow.ToArgb(), cell.BgColour.ToArgb());
        }

        [Fact]
        public void BadCellTextIsRefused()
        {
            // A missing key, a non-numeric value, an unknown justification and a repeated key are
            // each refused with their own exception.
            Assert.Throws<KeyNotFoundException>(() => new MTimeCell("X#1#Y#1#"));
            Assert.Throws<FormatException>(() => new MTimeCell("X#one#Y#1#Bg#0#"));
            Assert.Throws<FormatException>(() => new MPriceCell("X#1#Y#1#Bg#0#Ep#GBPUSD#Fi#two"));
            Assert.Throws<ArgumentException>(() => new MTextCell("X#1#Y#1#Bg#0#Tx#a#Ju#Sideways"));
            Assert.Throws<ArgumentException>(() => new MTimeCell("X#1#X#2#Y#1#Bg#0#"));
        }

        [Fact]
        public void TimeCellOffersResizingOnlyToAFormThatListens()
        {
            var menu = new MonkeyMenu();
            menu.Initialise();
            var resize = Get<System.Windows.Forms.ToolStripMenuItem>(menu, "_menuSetNumberOfRowsCols");
            var change = Get<System.Windows.Forms.ToolStripMenuItem>(menu, "_menuChange");

            menu.CurrentCell = new MTimeCell(new Point(1, 1));
            Assert.False(resize.Available);
            // With no listener on SetNumberOfRowsColsClicked, a time cell offers neither resizing
            // nor Change.
            Assert.False(menu.Items.Contains(change));

            menu.SetNumberOfRowsColsClicked += (sender, e) => { };
            // The cell is reassigned so the menu is rebuilt after the subscription.
            menu.CurrentCell = new MTimeCell(new Point(1, 1));
            Assert.True(resize.Available);

            menu.CurrentCell = new MTextCell(new Point(2, 1));
            // A text cell drops the resize item and offers Change.
            Assert.False(menu.Items.Contains(resize));
            Assert.True(menu.Items.Contains(change));
        }
    }
}
