// Stands in for the grid library (SourceGrid2/SourceLibrary); written from the program's calls.
// Mouse and keyboard handling of the grid: focus, edit triggers, cell events, context menus,
// column resizing by the header edge, wheel and key navigation.
using System;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid2.BehaviorModels;
using SourceGrid2.Cells.Real;
using CellVirtual = SourceGrid2.Cells.Virtual.CellVirtual;

namespace SourceGrid2
{
	public partial class Grid
	{
		private const int ResizeMargin = 3;

		private Cell mouseDownCell;
		private Point lastMousePoint;
		private int resizeColumn = -1;
		private int resizeStartX, resizeStartWidth;

		internal void PanelMouseDown(MouseEventArgs e)
		{
			panel.Focus();
			lastMousePoint = e.Location;
			mouseDownCell = CellAt(e.Location);
			resizeColumn = e.Button == MouseButtons.Left ? HeaderEdgeAt(e.Location) : -1;
			if (resizeColumn >= 0)
			{
				resizeStartX = e.X;
				resizeStartWidth = columns[resizeColumn].Width;
			}
		}

		internal void PanelMouseMove(MouseEventArgs e)
		{
			lastMousePoint = e.Location;
			if (resizeColumn >= 0 && e.Button == MouseButtons.Left)
				columns[resizeColumn].Width = Math.Max(0, resizeStartWidth + e.X - resizeStartX);
			else if (e.Button == MouseButtons.None)
				panel.Cursor = HeaderEdgeAt(e.Location) >= 0 ? Cursors.VSplit : Cursors.Default;
		}

		/// <summary>
		/// Focus (left or right button) and single-click edit on release, then MouseUp (any button) and
		/// Click (left) on the cell where the button went down; a right click shows the items
		/// ContextMenuPopUp adds.
		/// </summary>
		internal void PanelMouseUp(MouseEventArgs e)
		{
			Cell cell = mouseDownCell;
			bool resized = resizeColumn >= 0;
			mouseDownCell = null;
			resizeColumn = -1;
			if (cell == null || cell.Grid != this)
				return;
			IBehaviorModel[] behaviors = cell.Behaviors.Snapshot();
			bool click = !resized && e.Button == MouseButtons.Left && CellAt(e.Location) == cell;
			if (click)
			{
				// A cell that starts editing on focus is not started a second time by the click.
				bool startedOnFocus = focus != cell && (cell.EditableMode & EditableMode.Focus) != 0;
				if (IsSelectable(cell))
					MoveFocus(cell, true);
				if (!startedOnFocus && focus == cell && cell.DataModel != null && (cell.EditableMode & EditableMode.SingleClick) != 0 && !cell.IsEditing())
					cell.StartEdit(cell.Position, null);
			}
			else if (!resized && e.Button == MouseButtons.Right && CellAt(e.Location) == cell && IsSelectable(cell))
				MoveFocus(cell, false);
			foreach (IBehaviorModel behavior in behaviors)
				if (behavior is CustomEvents)
					((CustomEvents)behavior).OnMouseUp(new PositionMouseEventArgs(cell, e));
			if (click)
				foreach (IBehaviorModel behavior in behaviors)
					if (behavior is CustomEvents)
						((CustomEvents)behavior).OnClick(new PositionEventArgs(cell));
			if (e.Button == MouseButtons.Right && ContextMenuStyle != ContextMenuStyle.None)
				ShowCellContextMenu(cell, behaviors, e.Location);
		}

		internal void PanelDoubleClick()
		{
			Cell cell = CellAt(lastMousePoint);
			if (cell == null || HeaderEdgeAt(lastMousePoint) >= 0)
				return;
			if (focus == cell && cell.DataModel != null && (cell.EditableMode & EditableMode.DoubleClick) != 0 && !cell.IsEditing())
				cell.StartEdit(cell.Position, null);
			foreach (IBehaviorModel behavior in cell.Behaviors.Snapshot())
				if (behavior is CustomEvents)
					((CustomEvents)behavior).OnDoubleClick(new PositionEventArgs(cell));
		}

		internal void PanelMouseWheel(MouseEventArgs e)
		{
			Point scroll = CustomScrollPosition;
			scroll.Y -= e.Delta / 120 * 3 * DefaultRowHeight;
			CustomScrollPosition = new Point(scroll.X, Math.Max(0, scroll.Y));
		}

		internal void PanelKeyDown(KeyEventArgs e)
		{
			CellVirtual cell = focus;
			switch (e.KeyCode)
			{
				case Keys.F2:
					if (cell != null && cell.DataModel != null && (cell.EditableMode & EditableMode.F2Key) != 0)
						cell.StartEdit(cell.Position, null);
					break;
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
					if ((SpecialKeys & GridSpecialKeys.Arrows) != 0)
						MoveFocusBy(e.KeyCode == Keys.Up ? -1 : e.KeyCode == Keys.Down ? 1 : 0, e.KeyCode == Keys.Left ? -1 : e.KeyCode == Keys.Right ? 1 : 0);
					break;
				case Keys.Tab:
					if ((SpecialKeys & GridSpecialKeys.Tab) != 0)
						MoveFocusBy(0, e.Shift ? -1 : 1);
					break;
				case Keys.PageDown: case Keys.PageUp:
					if ((SpecialKeys & GridSpecialKeys.PageDownUp) != 0)
					{
						Point scroll = CustomScrollPosition;
						int page = Math.Max(DefaultRowHeight, ViewRectangle.Height - FixedHeight);
						CustomScrollPosition = new Point(scroll.X, Math.Max(0, scroll.Y + (e.KeyCode == Keys.PageDown ? page : -page)));
					}
					break;
				default:
					return;
			}
			e.Handled = true;
		}

		internal void PanelKeyPress(KeyPressEventArgs e)
		{
			CellVirtual cell = focus;
			if (cell == null || char.IsControl(e.KeyChar) || cell.IsEditing() || cell.DataModel == null || (cell.EditableMode & EditableMode.AnyKey) == 0)
				return;
			e.Handled = true;
			cell.StartEdit(cell.Position, e.KeyChar.ToString());
		}

		/// <summary>Moves focus to the next visible, selectable cell in the direction.</summary>
		private void MoveFocusBy(int rowStep, int columnStep)
		{
			int row = focus != null ? focus.Row : (rowStep != 0 ? -rowStep : 0);
			int col = focus != null ? focus.Column : (columnStep != 0 ? -columnStep : 0);
			if (focus == null && rowStep < 0) row = rows.Count;
			if (focus == null && columnStep < 0) col = columns.Count;
			while (true)
			{
				row += rowStep;
				col += columnStep;
				if (row < 0 || row >= rows.Count || col < 0 || col >= columns.Count)
					return;
				Cell cell = rows[row].Cells[col];
				if (cell != null && rows[row].height > 0 && columns[col].width > 0 && IsSelectable(cell))
				{
					MoveFocus(cell, true);
					return;
				}
			}
		}

		private Cell CellAt(Point point)
		{
			Position position = PositionAtPoint(point);
			return this[position.Row, position.Column];
		}

		/// <summary>The column whose right edge is at the point in a header cell, or -1.</summary>
		private int HeaderEdgeAt(Point point)
		{
			Position position = PositionAtPoint(point);
			Cell cell = this[position.Row, position.Column];
			if (cell == null || (position.Row >= fixedRows && !(cell is Cells.Real.ColumnHeader)))
				return -1;
			Rectangle rect = CellDisplayRectangle(cell);
			if (rect.Right - point.X <= ResizeMargin)
				return SpanEnd(position.Row, position.Column) - 1;
			if (point.X - rect.Left < ResizeMargin && position.Column > 0)
				return position.Column - 1;
			return -1;
		}

		private void ShowCellContextMenu(Cell cell, IBehaviorModel[] behaviors, Point location)
		{
			PositionContextMenuEventArgs args = new PositionContextMenuEventArgs(cell);
			foreach (IBehaviorModel behavior in behaviors)
				if (behavior is CustomEvents)
					((CustomEvents)behavior).OnContextMenuPopUp(args);
			if (args.ContextMenu.Count == 0)
				return;
			ContextMenu menu = new ContextMenu();
			foreach (MenuItem item in args.ContextMenu)
				menu.MenuItems.Add(item);
			menu.Show(panel, location);
		}
	}
}
