/*
 * Shows a parameter's bitmap choice as an image in a SourceGrid cell. The IParameter sits in Tag,
 * and its Variable_Bitmap maps external indices (the parameter value) to internal indices (image
 * list positions) and back. Setting either index swaps the visual model's image and fits the row
 * height to that image, but only InternalIndex writes the parameter.
 */
using SourceGrid2;
using SourceGrid2.Cells.Real;
using SourceGrid2.VisualModels;
using SourceGrid2.Cells;
using System.Collections;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPTypes;
using MELMENEX.pp.ProductData;
using System.Drawing;

namespace MELMENEX.rcp.Controls
{
  /// <summary>
  /// Summary for ParameterBitmapCell.
  /// </summary>
  public class ParameterBitmapCell : Cell
  {
    private ArrayList imageList;
    public ParameterBitmapCell(ArrayList imageList)
    {
      this.imageList = imageList;
    }

    /// <summary>
    /// Gets or sets the cell's value.
    /// </summary>
    public override object Value
    {
      get
      {
        return base.Value;
      }
      set
      {
        base.Value = value;
      }
    }

    /// <summary>
    /// Does nothing, so values written through the grid leave both the cell and the parameter
    /// unchanged; the parameter is written through InternalIndex.
    /// </summary>
    public override void SetValue(SourceGrid2.Position position, object cellValue)
    {
    }

    int externalIndex;
    /// <summary>
    /// Set by ExternalIndex and read by StartEdit to preselect the combo box item.
    /// </summary>
    int internalIndex;
    private int GetInternalIndex(int externalIndex)
    {
      IParameter p = (IParameter)Tag;
      int selectedIndex = ((Variable_Bitmap)p.Variable).GetInternalIndex(externalIndex);
      return selectedIndex;
    }

    private int GetExternalIndex(int internalIndex)
    {
      IParameter p = (IParameter)Tag;
      int externalIndex = ((Variable_Bitmap)p.Variable).GetExternalIndex(internalIndex);
      return externalIndex;
    }

    public int ExternalIndex
    {
      set
      {
        // Updates the display only; unlike InternalIndex, this setter never writes the parameter.
        this.externalIndex = value;
        internalIndex = this.GetInternalIndex(value);
        SourceGrid2.VisualModels.Common model = (SourceGrid2.VisualModels.Common)this.VisualModel;
        model.Image = this.GetImage(internalIndex);
        if (this.Row > -1)
        {
          this.Grid.Rows[this.Row].Height = this.Height;
        }
        this.EndEdit(false);
      }
    }

    /// <summary>
    /// Pixel height of the visual model's current image, used as the row height.
    /// </summary>
    public int Height
    {
      get
      {
        SourceGrid2.VisualModels.Common model = (SourceGrid2.VisualModels.Common)this.VisualModel;
        GraphicsUnit unit = GraphicsUnit.Pixel;
        int h = (int)model.Image.GetBounds(ref unit).Height;
        return h;
      }
    }


    public int InternalIndex
    {
      set
      {
        Grid grid = (Grid)this.Grid;
        int externalIndex = this.GetExternalIndex(value);

        SourceGrid2.VisualModels.Common model = (SourceGrid2.VisualModels.Common)this.VisualModel;
        model.Image = this.GetImage(value);
        IParameter p = (IParameter)Tag;
        // Reselecting the current value writes nothing and leaves reference counts alone.
        if (p.Value != externalIndex)
        {
          if (((Parameter)p).SubType == ParameterSubType.Bitmap)
          {
            // For Bitmap sub-type parameters, a reference count also moves from the current image
            // value to the one for the new index, before the value is replaced.
            InnerProject.RCPUserBitmaps.RemoveReference((ushort)((Parameter)p).ImageValue);
            InnerProject.RCPUserBitmaps.AddReference((ushort)((Parameter)p).GetImageValue((long)externalIndex));
            p.Value = externalIndex;
          }
          else
          {
            p.Value = externalIndex;
          }
        }
        this.EndEdit(false);
        if (this.Row > -1)
        {
          // Row > -1 skips cells not yet placed in a row; the width recalculation needs the grid
          // to be a GridTree.
          this.Grid.Rows[this.Row].Height = this.Height;
          ((GridTree)this.Grid).CalculateEditorColumnWidth();
        }
        grid.SetFocusCell(null);
      }
    }

    public override void StartEdit(SourceGrid2.Position p_Position, object p_NewStartEditValue)
    {
      BitmapComboBox cb = (BitmapComboBox)((EditorParameterBitmap)this.DataModel).GetEditorComboBox((Grid)this.Grid);
      cb.SelectedItem = internalIndex;
      base.StartEdit(p_Position, p_NewStartEditValue);
      cb.ShowListBox();
    }

    /// <summary>
    /// Starts the base edit without this class's combo preselection; ParameterUserBitmapCell calls
    /// it after doing its own.
    /// </summary>
    public void StartBaseEdit(SourceGrid2.Position p_Position, object p_NewStartEditValue)
    {
      base.StartEdit(p_Position, p_NewStartEditValue);
    }

    public virtual System.Drawing.Image GetImage(int index)
    {
      return (Image)imageList[index];
    }

    public virtual ArrayList ImageList
    {
      get
      {
        return imageList;
      }
    }
  }
}
