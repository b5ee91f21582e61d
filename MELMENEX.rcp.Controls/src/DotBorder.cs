/*
 * Draws a grid cell's border with dotted lines, keeping the colour and width that the inherited
 * visual model sets for each side.
 */
using System.Drawing;
using System.Windows.Forms;

using SourceGrid2;
using SourceGrid2.VisualModels;
using SourceGrid2.Cells;

	namespace MELMENEX.rcp.Controls
{
	public class DotBorder : SourceGrid2.VisualModels.Common
	{


		public DotBorder()
		{
		}

		protected override void DrawCell_Border(SourceGrid2.Cells.ICellVirtual p_Cell, Position p_CellPosition, PaintEventArgs e, Rectangle p_ClientRectangle, DrawCellStatus p_Status)
		{
			// All four sides use ButtonBorderStyle.Dotted, so only the line style differs from the
			// inherited border settings.
			ControlPaint.DrawBorder(e.Graphics, p_ClientRectangle
				, this.Border.Left.Color, this.Border.Left.Width, ButtonBorderStyle.Dotted
				, this.Border.Top.Color, this.Border.Top.Width, ButtonBorderStyle.Dotted
				, this.Border.Right.Color, this.Border.Right.Width, ButtonBorderStyle.Dotted
				, this.Border.Bottom.Color, this.Border.Bottom.Width, ButtonBorderStyle.Dotted
				);
		}
	}
}
