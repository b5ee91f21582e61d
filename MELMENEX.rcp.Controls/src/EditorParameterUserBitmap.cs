/*
 * Extends the bitmap editor so that, when editing starts on a ParameterUserBitmapCell, the combo
 * box shows the preview image of the user bitmap whose ID is held in the cell's parameter value.
 */
using System;
using System.Windows.Forms;
using SourceGrid2;
using SourceGrid2.Cells;

using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Editor parameter to be able to show a BitmapComboBox
	/// </summary>
	public class EditorParameterUserBitmap: EditorParameterBitmap
	{
		public EditorParameterUserBitmap()
		{}

		public override void InternalStartEdit(ICellVirtual cell, Position position, object startEditValue)
		{
			base.InternalStartEdit(cell, position, startEditValue);

			ParameterUserBitmapCell userCell = (ParameterUserBitmapCell)cell;
			IParameter tmpParam = (IParameter)userCell.Tag;
			// Convert.ToUInt16 throws OverflowException for values outside 0 to 65535.
			ushort userBitmapID = Convert.ToUInt16(tmpParam.Value);

			BitmapComboBoxBase combo = GetEditorComboBox((Grid)cell.Grid);
			combo.EditObject = MELMENEX.rcp.RCPData.InnerProject.RCPUserBitmaps[userBitmapID].PreviewImage;
		}
	}
}
