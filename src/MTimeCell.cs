namespace MonkeySheet
{
    using System;
    using System.Drawing;

    /// <summary>
    /// The time cell
    /// </summary>
    public class MTimeCell : MCell
    {
        /// <summary>
        /// Fixed background for time cells, set in both constructors.
        /// </summary>
        private readonly Color _defaultTimeColour = Color.FromArgb(-340667);
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so Stale is set on the same thread
        /// that draws the cells.
        /// </summary>
        private readonly System.Windows.Forms.Timer _clockTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Initialises a new instance of the <see cref="MTimeCell"/> class.
        /// </summary>
        /// <param name="values">
        /// The values from which to make the cell
        /// </param>
        public MTimeCell(String values)
            : base(values)
        {
            // One-second ticks match the seconds shown by the long time format.
            this._clockTimer.Interval = 1000;
            this._clockTimer.Tick += this.ClockTimerTick;
            this._clockTimer.Start();

            this.BgColour = this._defaultTimeColour;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MTimeCell"/> class.
        /// </summary>
        /// <param name="coords">
        /// The coordinates of the cell
        /// </param>
        public MTimeCell(Point coords)
            : base(coords)
        {
            this._clockTimer.Interval = 1000;
            this._clockTimer.Tick += this.ClockTimerTick;
            this._clockTimer.Start();

            this.BgColour = this._defaultTimeColour;
        }

        /// <summary>
        /// Triggers an update of this cell when the clock ticks over
        /// </summary>
        /// <param name="sender">
        /// The timer
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private void ClockTimerTick(object sender, EventArgs e)
        {
            // Only marks the cell for redraw; the time itself is read fresh in DisplayText.
            this.Stale = true;
        }

        /// <summary>
        /// Gets The name of this cell
        /// </summary>
        public static string NameStatic
        {
            get
            {
                return "Ti";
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
        /// <returns>
        /// The display text for this cell
        /// </returns>
        public override string DisplayText()
        {
            // Uses local time and the current culture's long time pattern.
            return DateTime.Now.ToLongTimeString();
        }     
    }
}
