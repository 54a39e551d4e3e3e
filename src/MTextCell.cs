namespace MonkeySheet
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;

    /// <summary>
    /// text cell
    /// </summary>
    public class MTextCell : MCell
    {
        /// <summary>
        /// The default text for a text cell
        /// </summary>
        public static readonly string DEFAULT_TEXT = "Awaiting data"; 
        
        private string _text;

        /// <summary>
        /// Initialises a new instance of the <see cref="MTextCell"/> class.
        /// </summary>
        /// <param name="values">
        /// The values from which to make the cell
        /// </param>
        public MTextCell(string values)
            : base(values)
        {
            // Throws if the text or justification tag is missing.
            Dictionary<string, string> dict = this.GetFidsFromMessage(values);
            this.Text = dict[MCellHandler.TAG_TEXT];
            // Justification must be a ContentAlignment member name, as ToString writes it; any
            // other value throws.
            this.Justification = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), dict[MCellHandler.TAG_JUSTIFICATION]);
        }
        
        /// <summary>
        /// Initialises a new instance of the <see cref="MTextCell"/> class.
        /// </summary>
        /// <param name="coord">
        /// The coordinates of the cell
        /// </param>
        public MTextCell(Point coord)
            : base(coord)
        {
            // Only the coordinate constructor sets the placeholder text; the values constructor
            // takes the text from the message.
            this._text = DEFAULT_TEXT;
        }

        /// <summary>
        /// Gets The name static of this cell
        /// </summary>
        public static string NameStatic
        {
            get
            {
                return "Te";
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
            return this.Text;
        }

        /// <summary>
        /// Gets or sets Text.
        /// </summary>
        public string Text
        {
            get
            {
                return this._text;
            }

            set
            {
                this._text = value;
            }
        }

        #region Overrides of Object

        /// <summary>
        /// To string method
        /// </summary>
        /// <returns>
        /// A string representation of this cell
        /// </returns>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder(base.ToString());
            // The text is written as-is, so text containing the separator would not read back as
            // the same fields.
            s.AppendFormat("{0}{1}{2}{3}", MCellHandler.TAG_TEXT, SEPERATOR, this._text, SEPERATOR);
            s.AppendFormat("{0}{1}{2}", MCellHandler.TAG_JUSTIFICATION, SEPERATOR, this.Justification);
            return s.ToString();
        }

        #endregion
    }
}
