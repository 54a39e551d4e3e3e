using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace MonkeySheet
{
  /// <summary>
  /// Base grid cell, serialised as '#'-separated key#value pairs; subclasses add their own fields
  /// after these.
  /// </summary>
  public abstract class MCell
  {
    public static readonly char SEPERATOR = '#';
    private const ContentAlignment DEFAULT_ALIGNMENT = ContentAlignment.MiddleCenter;

    public abstract string DisplayText();

    public Point ScreenCoords { get; set; }

    public event EventHandler<ColChangeEvent> ColChange;
    
    readonly Color _defaultColour = Color.Gray;

    private ContentAlignment _justification;

    private readonly object _staleLock = new object();
    private bool _stale = true;

    /// <summary>
    /// Set an MCell from a string.  Perhap in future we'll have different classes of 
    /// MCell for different things, for now only one sort though
    /// </summary>
    /// <param name="values"></param>
    protected MCell(string values)
    {
      // e.g. x#1#y#1#bgcolour#-16777216#size#10#type#MPriceCell#Symbol#BAC.>US#DisplayString#%bidl.%bido - %askl.%asko#
      // e.g. x#1#y#1#bgcolour#-16777216#type#MPriceCell#ID#       1                           
      //   x#1#y#1#bgcolour#-1 #    size#10 MPriceCell        Symbol#GOOG.>US        Company#GOOG          LastField#25.050      Currency#USD          Bid#25.050            Ask#25.100            PricingState#PriceLevel
      Dictionary<string, string> fidValues = GetFidsFromMessage(values);
      // The x, y and bgcolour keys must be present; a missing key throws KeyNotFoundException and
      // a non-numeric value throws FormatException.
      Coords = new Point(Convert.ToInt32(fidValues[MCellHandler.TAG_X]), Convert.ToInt32(fidValues[MCellHandler.TAG_Y]));

      // The colour is stored as a signed ARGB integer, so -16777216 is opaque black.
      BgColour = Color.FromArgb(Convert.ToInt32(fidValues[MCellHandler.TAG_BG_COLOUR]));
      _justification = ContentAlignment.MiddleCenter;
    }

    protected void RaiseColChangeEvent(Color theCol)
    {
      // Threadsafe version of null check
      EventHandler<ColChangeEvent> localEv = ColChange;

      // Check to see if there are any subscribers before rasing event
      if (localEv != null)
      {
        localEv(this, new ColChangeEvent(theCol));
      }
    }

    public ContentAlignment Justification
    {
      get { return _justification; }
      set { _justification = value; }
    }

    /// <summary>
    /// Construct from coords, bg colour set to default color grey
    /// </summary>
    /// <param name="coords"></param>
    protected MCell(Point coords)
    {
      Coords = coords;
      _bgColour = _defaultColour;
      _justification = DEFAULT_ALIGNMENT;
    }

    protected Dictionary<string, string> GetFidsFromMessage(string values)
    {
      string[] splitOne = values.Split(SEPERATOR);

      Dictionary<string, string> fidValues = new Dictionary<string, string>();

      // Stops at Length - 1, so the empty piece after the trailing '#' and any key with no value
      // are skipped. A key that appears twice makes Add throw.
      for (int i = 0; i < (splitOne.Length - 1); i += 2)
      {
        string key = splitOne[i];
        string val = splitOne[i + 1];

        fidValues.Add(key, val);
      }
      return fidValues;
    }

    public static string NameStatic
    {
      get { return "MCell"; }
    }

    public virtual string Name()
    {
      return NameStatic;
    }

    /// <summary>
    /// Only the setter takes the lock; a read can still see a value that is just being changed.
    /// </summary>
    public bool Stale
    {
      get
      {
        return _stale;
      }
      set
      {
        lock (_staleLock)
        {
          _stale = value;
        }
      }
    }

    private Color _bgColour;
    public Color BgColour
    {
      get { return _bgColour; }
      set { _bgColour = value; }
    }

    private Point _coords;
    /// <summary>
    /// Gets or sets the coords.
    /// </summary>
    public Point Coords
    {
      get { return _coords; }
      set { _coords = value; }
    }

    /// <summary>
    /// Writes the same key#value# layout that GetFidsFromMessage reads, e.g.
    /// x#1#y#2#bgcolour#-8355712#.
    /// </summary>
    public override string ToString()
    {
      StringBuilder ret = new StringBuilder();
      ret.AppendFormat("{0}{1}{2}{3}", MCellHandler.TAG_X, SEPERATOR, _coords.X.ToString(CultureInfo.InvariantCulture), SEPERATOR);
      ret.AppendFormat("{0}{1}{2}{3}", MCellHandler.TAG_Y, SEPERATOR, _coords.Y.ToString(CultureInfo.InvariantCulture), SEPERATOR);
      ret.AppendFormat("{0}{1}{2}{3}", MCellHandler.TAG_BG_COLOUR, SEPERATOR, BgColour.ToArgb(), SEPERATOR);
      return ret.ToString();
    }
  }

  public class ColChangeEvent : EventArgs
  {
    readonly Color _backColor = Color.Black;
    public ColChangeEvent(Color backColor)
    {
      _backColor = backColor;
    }

    public Color BackColor
    {
      get { return _backColor; }
    }
  }
}
