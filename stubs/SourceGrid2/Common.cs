// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// Value types, enums, event arguments and delegates of the SourceGrid2 namespace.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid2.Cells;

namespace SourceGrid2
{
	/// <summary>A row/column pair; Empty is (-1, -1).</summary>
	public struct Position
	{
		public static readonly Position Empty = new Position(-1, -1);

		public readonly int Row;
		public readonly int Column;

		public Position(int row, int column)
		{
			Row = row;
			Column = column;
		}
	}

	/// <summary>One side of a cell border.</summary>
	public struct Border
	{
		public Color Color;
		public int Width;

		public Border(Color color, int width)
		{
			Color = color;
			Width = width;
		}
	}

	/// <summary>The four sides of a cell border.</summary>
	public struct RectangleBorder
	{
		public static readonly RectangleBorder NoBorder = new RectangleBorder();

		public Border Top, Left, Right, Bottom;

		public RectangleBorder(Border top, Border left, Border right, Border bottom)
		{
			Top = top;
			Left = left;
			Right = right;
			Bottom = bottom;
		}

		/// <summary>Buttons: light top/left and dark bottom/right (raised); Normal: dark right/bottom lines.</summary>
		public static RectangleBorder FormatBorder(CommonBorderStyle style, int width, Color darkColor, Color lightColor)
		{
			Border dark = new Border(darkColor, width);
			if (style == CommonBorderStyle.Buttons)
			{
				Border light = new Border(lightColor, width);
				return new RectangleBorder(light, light, dark, dark);
			}
			return new RectangleBorder(new Border(), new Border(), dark, dark);
		}
	}

	public enum CommonBorderStyle { Normal, Buttons }

	public enum DrawCellStatus { Normal, Selected, Focus }

	[Flags]
	public enum EditableMode
	{
		None = 0, Focus = 1, SingleClick = 2, DoubleClick = 4, AnyKey = 8, F2Key = 16,
		Default = DoubleClick | AnyKey | F2Key
	}

	[Flags]
	public enum ContextMenuStyle { None = 0, CellContextMenu = 1, RowOnly = 2, CrossOnly = 4 }

	public enum FocusStyle { None }

	[Flags]
	public enum GridSpecialKeys
	{
		None = 0, Ctrl_C = 1, Ctrl_V = 2, Ctrl_X = 4, Delete = 8, Arrows = 16, Tab = 32, PageDownUp = 64,
		Enter = 128, Escape = 256, Control = 512, Shift = 1024, ShiftArrows = 2048,
		Default = Ctrl_C | Ctrl_V | Ctrl_X | Delete | Arrows | Tab | PageDownUp | Enter | Escape | Control | Shift | ShiftArrows
	}

	public enum GridSelectionMode { Cell, Row, Column }

	[Flags]
	public enum AutoSizeMode { None = 0, EnableAutoSize = 1 }

	/// <summary>Menu items a ContextMenuPopUp handler adds; the grid shows them afterwards.</summary>
	public class MenuCollection : ArrayList
	{
		public int Add(MenuItem item) { return base.Add(item); }
	}

	public class PositionEventArgs : EventArgs
	{
		private readonly ICellVirtual cell;

		internal PositionEventArgs(ICellVirtual cell)
		{
			this.cell = cell;
		}

		public ICellVirtual Cell { get { return cell; } }
	}

	public delegate void PositionEventHandler(object sender, PositionEventArgs e);

	public class PositionMouseEventArgs : PositionEventArgs
	{
		private readonly MouseEventArgs mouse;

		internal PositionMouseEventArgs(ICellVirtual cell, MouseEventArgs mouse) : base(cell)
		{
			this.mouse = mouse;
		}

		public MouseEventArgs MouseEventArgs { get { return mouse; } }
	}

	public delegate void PositionMouseEventHandler(object sender, PositionMouseEventArgs e);

	public class PositionContextMenuEventArgs : PositionEventArgs
	{
		private readonly MenuCollection menu = new MenuCollection();

		internal PositionContextMenuEventArgs(ICellVirtual cell) : base(cell) { }

		public MenuCollection ContextMenu { get { return menu; } }
	}

	public delegate void PositionContextMenuEventHandler(object sender, PositionContextMenuEventArgs e);

	public class PositionCancelEventArgs : PositionEventArgs
	{
		internal PositionCancelEventArgs(ICellVirtual cell) : base(cell) { }
	}

	public delegate void PositionCancelEventHandler(object sender, PositionCancelEventArgs e);

	public class CellEventArgs : EventArgs
	{
		private readonly ICellVirtual cell;

		internal CellEventArgs(ICellVirtual cell) { this.cell = cell; }

		public ICellVirtual Cell { get { return cell; } }
	}

	public delegate void CellEventHandler(object sender, CellEventArgs e);

	public class ValidatingCellEventArgs : CellEventArgs
	{
		internal ValidatingCellEventArgs(ICellVirtual cell, object newValue) : base(cell)
		{
			NewValue = newValue;
		}

		public object NewValue { get; set; }
		public bool Cancel { get; set; }
	}

	public delegate void ValidatingCellEventHandler(object sender, ValidatingCellEventArgs e);

	public class EditExceptionEventArgs : EventArgs
	{
		private readonly Exception exception;

		internal EditExceptionEventArgs(Exception exception) { this.exception = exception; }

		public Exception Exception { get { return exception; } }
	}

	public delegate void EditExceptionEventHandler(object sender, EditExceptionEventArgs e);

	public class ScrollPositionChangedEventArgs : EventArgs { }

	public class SourceGridException : Exception
	{
		internal SourceGridException(string message) : base(message) { }
	}
}
