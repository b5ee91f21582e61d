// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// Visual models: how a cell is painted (colours, font, image, text, border).
using System;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid2.Cells;

namespace SourceGrid2.VisualModels
{
	public interface IVisualModel
	{
		object Clone(bool readOnly);
	}

	/// <summary>Default cell look: background, image left, text, then the border.</summary>
	public class Common : IVisualModel
	{
		private static readonly Border GridLine = new Border(Color.LightGray, 1);

		private bool readOnly;

		public Common() : this(false) { }

		public Common(bool readOnly)
		{
			this.readOnly = readOnly;
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			FocusBackColor = SystemColors.Highlight;
			FocusForeColor = SystemColors.HighlightText;
			SelectionBackColor = SystemColors.Highlight;
			SelectionForeColor = SystemColors.HighlightText;
			Border = new RectangleBorder(new Border(), new Border(), GridLine, GridLine);
			SelectionBorder = Border;
		}

		public Image Image { get; set; }
		public Font Font { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Color FocusBackColor { get; set; }
		public Color FocusForeColor { get; set; }
		public Color SelectionBackColor { get; set; }
		public Color SelectionForeColor { get; set; }
		public RectangleBorder Border { get; set; }
		public RectangleBorder SelectionBorder { get; set; }

		public object Clone(bool readOnly)
		{
			Common clone = (Common)MemberwiseClone();
			clone.readOnly = readOnly;
			return clone;
		}

		/// <summary>The font set on the model, or the default control font.</summary>
		public Font GetCellFont()
		{
			return Font ?? Control.DefaultFont;
		}

		/// <summary>Paints one cell; rect is in the coordinates of e.Graphics.</summary>
		internal void DrawCell(ICellVirtual cell, Position position, PaintEventArgs e, Rectangle rect, DrawCellStatus status, Font gridFont)
		{
			Color back = status == DrawCellStatus.Focus ? FocusBackColor : status == DrawCellStatus.Selected ? SelectionBackColor : BackColor;
			Color fore = status == DrawCellStatus.Focus ? FocusForeColor : status == DrawCellStatus.Selected ? SelectionForeColor : ForeColor;
			if (back.A > 0)
				using (Brush brush = new SolidBrush(back))
					e.Graphics.FillRectangle(brush, rect);

			Rectangle content = Rectangle.Inflate(rect, -2, 0);
			if (Image != null)
			{
				Size size = Image.Size;
				e.Graphics.DrawImage(Image, new Rectangle(content.X, content.Y + (content.Height - size.Height) / 2, size.Width, size.Height));
				content.X += size.Width + 2;
				content.Width -= size.Width + 2;
			}

			string text = CellText(cell);
			if (!string.IsNullOrEmpty(text) && content.Width > 0)
			{
				using (StringFormat format = new StringFormat())
				using (Brush brush = new SolidBrush(fore))
				{
					format.LineAlignment = StringAlignment.Center;
					format.Trimming = StringTrimming.EllipsisCharacter;
					e.Graphics.DrawString(text, Font ?? gridFont, brush, content, format);
				}
			}
			DrawCell_Border(cell, position, e, rect, status);
		}

		/// <summary>Size the cell's content needs (text and image plus padding).</summary>
		internal Size MeasureCell(ICellVirtual cell, Graphics g, Font gridFont)
		{
			string text = CellText(cell);
			Size size = string.IsNullOrEmpty(text) ? Size.Empty : Size.Ceiling(g.MeasureString(text, Font ?? gridFont));
			if (Image != null)
				size = new Size(size.Width + Image.Width + 2, Math.Max(size.Height, Image.Height));
			return new Size(size.Width + 6, size.Height + 4);
		}

		/// <summary>Draws Border, or SelectionBorder for selected and focused cells.</summary>
		protected virtual void DrawCell_Border(ICellVirtual p_Cell, Position p_CellPosition, PaintEventArgs e, Rectangle p_ClientRectangle, DrawCellStatus p_Status)
		{
			RectangleBorder b = p_Status == DrawCellStatus.Normal ? Border : SelectionBorder;
			Rectangle r = p_ClientRectangle;
			FillSide(e.Graphics, b.Top, new Rectangle(r.X, r.Y, r.Width, b.Top.Width));
			FillSide(e.Graphics, b.Left, new Rectangle(r.X, r.Y, b.Left.Width, r.Height));
			FillSide(e.Graphics, b.Right, new Rectangle(r.Right - b.Right.Width, r.Y, b.Right.Width, r.Height));
			FillSide(e.Graphics, b.Bottom, new Rectangle(r.X, r.Bottom - b.Bottom.Width, r.Width, b.Bottom.Width));
		}

		private static void FillSide(Graphics g, Border side, Rectangle r)
		{
			if (side.Width <= 0 || side.Color.A == 0)
				return;
			using (Brush brush = new SolidBrush(side.Color))
				g.FillRectangle(brush, r);
		}

		/// <summary>The text shown, read through the cell's virtual Value getter.</summary>
		private static string CellText(ICellVirtual cell)
		{
			Cells.Virtual.CellVirtual c = cell as Cells.Virtual.CellVirtual;
			object value = c == null ? null : c.Value;
			return value == null ? null : value.ToString();
		}
	}
}
