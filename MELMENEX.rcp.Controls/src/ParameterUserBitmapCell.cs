/*
 * Bitmap cell whose images come from the project's user bitmap store instead of a fixed list.
 * StartEdit preselects the combo box from the parameter's symbol value, sizes the row and opens
 * the list. SetValue takes an int combo position and passes it to SetParameterValue, which maps it
 * to a symbol id, updates the image, moves the store's reference count and writes the parameter.
 * EndEdit clears the grid focus once per outermost call.
 */
using System;
using SourceGrid2;
using SourceGrid2.Cells.Real;
using SourceGrid2.VisualModels;
using SourceGrid2.Cells;
using System.Collections;
using MELMENEX.pp.ProductData;
using MELMENEX.pp.BLogic;
using System.Drawing;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPTypes;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Summary for ParameterUserBitmapCell.
	/// </summary>
	public class ParameterUserBitmapCell : ParameterBitmapCell
	{
        /// <summary>
        /// Set while the outermost EndEdit runs; a nested call, such as one from SetParameterValue
        /// during an outer EndEdit, only runs the base EndEdit, so focus is cleared once.
        /// </summary>
        private bool isEndEdit = false;

        /// <summary>
        /// Passes no image list; ImageList and GetImage read the user bitmap store instead.
        /// </summary>
        public ParameterUserBitmapCell()
            : base(null)
        {
        }

        public override void SetValue(SourceGrid2.Position position, object cellValue)
        {
            IParameter p = (IParameter)this.Tag;
            // Only int positions for a cell placed in a row are applied; Convert.ToUInt16 throws
            // OverflowException for a negative position.
            if (cellValue != null && this.Row > -1 && cellValue is int)
            {
                SetParameterValue(Convert.ToUInt16(cellValue));
            }
        }

        public override void StartEdit(SourceGrid2.Position p_Position, object p_NewStartEditValue)
        {
            EditorParameterUserBitmap editorModel = (EditorParameterUserBitmap)this.DataModel;
            editorModel.ImageList = this.ImageList;
            BitmapComboBox cb = (BitmapComboBox)editorModel.GetEditorComboBox((Grid)this.Grid);
            cb.SelectedItem = this.SymbolIndexToArrayIndex();
            if (this.Row > -1)
            {
              SourceGrid2.VisualModels.Common model = (SourceGrid2.VisualModels.Common)this.VisualModel;
              GraphicsUnit unit = GraphicsUnit.Pixel;
              Image image = RCPData.InnerProject.RCPUserBitmaps.GetImage((ushort)cb.SelectedItem);
              int height = (int)image.GetBounds(ref unit).Height;
              this.Grid.Rows[this.Row].Height = height;
              ((GridTree)this.Grid).CalculateEditorColumnWidth();
            }              

            // Uses StartBaseEdit so the parent's StartEdit cannot overwrite the selection with its
            // own internal index.
            this.StartBaseEdit(p_Position, p_NewStartEditValue);
            cb.ShowListBox();
        }

        public override ArrayList ImageList
        {
            get
            {
                // Builds a fresh list on each read, in UserSymbols order, so list positions match
                // the array positions SetParameterValue indexes.
                UserSymbol[] bitmaps = RCPData.InnerProject.RCPUserBitmaps.UserSymbols;
                ArrayList images = new ArrayList();
                foreach (UserSymbol b in bitmaps)
                {
                    images.Add(b.PreviewImage);
                }
                return images;
            }
        }

        public override System.Drawing.Image GetImage(int index)
        {
            return RCPData.InnerProject.RCPUserBitmaps.GetImage((ushort)index);
        }

        /// <summary>
        /// Converts the parameter's symbol value to a combo position by subtracting
        /// SymbolValueRangeMin and the number of big symbols (zero when that list is null); e.g. a
        /// value of SymbolValueRangeMin + 5 with two big symbols gives position 3.
        /// </summary>
        private int SymbolIndexToArrayIndex()
        {
            IParameter p = (IParameter)this.Tag;
            int selectedItem = Convert.ToUInt16(p.Value) - RCPInit.SymbolValueRangeMin - (GlobalMDSSymbolList.BigSymbols == null ? 0 : GlobalMDSSymbolList.BigSymbols.Count);
            return selectedItem;
        }

        private ushort SetParameterValue(ushort selectedItem)
        {
            EditorParameterUserBitmap editorModel = (EditorParameterUserBitmap)this.DataModel;
            BitmapComboBox cb = (BitmapComboBox)editorModel.GetEditorComboBox((Grid)this.Grid);
            IParameter p = (IParameter)this.Tag;
            UserSymbol[] symbols = RCPData.InnerProject.RCPUserBitmaps.UserSymbols;
            // selectedItem is a position in UserSymbols; the parameter stores that symbol's Index,
            // not the position.
            ushort id = symbols[selectedItem].Index; 

            if (p.Value != id)
            {
                try
                {
                    SourceGrid2.VisualModels.Common model = (SourceGrid2.VisualModels.Common)this.VisualModel;
                    model.Image = RCPData.InnerProject.RCPUserBitmaps[id].PreviewImage;
                    if (this.Row > -1)
                    {
                        Grid grid = (Grid)this.Grid;
                        grid.Rows[this.Row].Height = this.Height;
                        ((GridTree)this.Grid).CalculateEditorColumnWidth();
                    }
                    // The reference count moves from the old symbol to the new one before the
                    // parameter takes the new id.
                    RCPData.InnerProject.RCPUserBitmaps.RemoveReference((ushort)p.Value);
                    RCPData.InnerProject.RCPUserBitmaps.AddReference(id);
                    p.Value = id;
                }
                catch (IndexOutOfRangeException)
                {
                    // If a store lookup in the block throws IndexOutOfRangeException, the
                    // parameter falls back to SymbolValueRangeMin.
                    p.Value = RCPInit.SymbolValueRangeMin;
                }
            }
            else
            {
                // An unchanged selection just ends the edit.
                this.EndEdit(false);
            }
            return id;
        }

        public override bool EndEdit(bool p_bCancel)
        {
            if (isEndEdit)
            {
                return base.EndEdit(p_bCancel);
            }
            isEndEdit = true;
            Grid grid = (Grid)this.Grid;
            bool val = base.EndEdit(p_bCancel);
            grid.SetFocusCell(null);
            isEndEdit = false;
            return val;
        }
    }
}
