/*
 * Groups the controls of one grid row or column, keyed by cell coordinates, and sizes them
 * together. A Row makes every control as tall as its tallest and a Col as wide as its widest.
 * Length only ever grows inside UpdateMaxLength, so callers zero it first when it should be able
 * to shrink. StartLocation is set from outside, and EndPoint feeds the placement of the next row
 * or column.
 */
using System.Collections.Generic;
using System.Drawing;

namespace MonkeySheet
{

  internal abstract class RowOrCol
  {
    /// <summary>
    /// Keyed by the cell's Coords, so adding a second control with the same coordinates throws from
    /// Dictionary.Add.
    /// </summary>
    protected Dictionary<Point, MCellControl> _controls = new Dictionary<Point, MCellControl>();
    private int _startLocation;
    private int _length;

    public abstract void AddControl(MCellControl ctrl);

    protected abstract void UpdateMaxLength();

    public abstract void SizeYourself();

    /// <summary>
    /// E.g. a start of 2 and a length of 80 give 82.
    /// </summary>
    public int EndPoint
    {
      get { return _startLocation + _length; }
    }

    public int StartLocation
    {
      get { return _startLocation; }
      set { _startLocation = value; }
    }

    public int Length
    {
      get { return _length; }
      set { _length = value; }
    }

    public void RemoveCellControl(MCell cell)
    {
      _controls.Remove(cell.Coords);
    }
  }

  internal class Row : RowOrCol
  {
    public override void AddControl(MCellControl ctrl)
    {
      // Unlike Col.AddControl, this raises Length as each control arrives; a Col only picks up
      // widths in UpdateMaxLength.
      _controls.Add(ctrl.Cell.Coords, ctrl);

      if (ctrl.HeightToAimFor > Length)
        Length = ctrl.HeightToAimFor;
    }

    protected override void UpdateMaxLength()
    {
      // See of we've got a new max height
      foreach (MCellControl control in _controls.Values)
      {
        if (control.HeightToAimFor > Length)
          Length = control.HeightToAimFor;
      }
    }

    public override void SizeYourself()
    {
      // The maximum is refreshed first so that every control receives the final height.
      UpdateMaxLength();
      // Make all of the MCellControl s the same height
      foreach (MCellControl control in _controls.Values)
      {
        control.Height = Length;
      }
    }
  }

  internal class Col : RowOrCol
  {

    public override void AddControl(MCellControl ctrl)
    {
      _controls.Add(ctrl.Cell.Coords, ctrl);
    }

    protected override void UpdateMaxLength()
    {
      // See of we've got a new max width
      foreach (MCellControl control in _controls.Values)
      {
        if (control.WidthToAimFor > Length)
          Length = control.WidthToAimFor;
      }
    }

    public override void SizeYourself()
    {
      UpdateMaxLength();
      // Make all of the MCellControl s the same width
      foreach (MCellControl control in _controls.Values)
      {
        control.Width = Length;
      }
    }
  }
}
