/*
 * Styles a grid cell to look like a header: both constructors run the shared Format step, which
 * sets the system control background and a button-style one-pixel border drawn in the dark and
 * light control colours.
 */
using System.Drawing;
using SourceGrid2;
using SourceGrid2.Cells.Real;
using SourceGrid2.Cells.Virtual;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Eine Zelle, die wie eine Kopfzelle aussieht.
	/// </summary>
	public class HeaderLookCell : Cell
	{
		public HeaderLookCell()
		{
			Format(this);
		}

		public HeaderLookCell(string name)
		{
			this.Value = name;
			Format(this);
		}

		/// <summary>
		/// Static so both constructors share it; it sets only the background and border and leaves
		/// Value untouched.
		/// </summary>
		private static void Format(Cell cell) 
		{
			cell.BackColor = Color.FromKnownColor(KnownColor.Control);

			int borderWidth = 1;
			Color borderDarkLineColor = Color.FromKnownColor(KnownColor.ControlDark);
			Color borderLightLineColor = Color.FromKnownColor(KnownColor.ControlLight);
			RectangleBorder border = RectangleBorder.FormatBorder(CommonBorderStyle.Buttons, borderWidth, borderDarkLineColor, borderLightLineColor);
			cell.Border = border;
		}
	}
}
