using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SourceGrid2;
using SourceGrid2.DataModels;
using SourceGrid2.Cells.Real;

using SourceLibrary.Windows.Forms;
using SourceLibrary.ComponentModel;
using SourceLibrary.Reflection;

// This represents a Combo styled list box for data entry.
namespace MELMENEX.rcp.Controls
{
	#region "Class ComboBoxEnum"
	/// <summary>Extends the standard SourceLibrary ComboBoxTyped so as to incorporate ListBox = ComboBox concept.</summary>
	public class ComboBoxEnum : ComboBoxTyped
	{	
		/// <summary>
		/// Non-null only while the drop-down is shown.
		/// </summary>
		private ListBox listBox = null;
		private EditorComboBox editor = null;
		private SourceGrid2.Cells.Real.Cell currentCell = null;
		private bool keyDown = false;
		
		#region "Constructors"
		/// <summary>The constructor for ComboBoxEnum.</summary>
		/// <param name="editor">The EditorComboBox providing the underlying validaton mechanism.</param>
		public ComboBoxEnum(EditorComboBox editor)
		{
			Editor = editor;
		}
		#endregion

		#region "Public Interface"
		/// <summary>The value of the internal List Box seen when dropped down.</summary>
		public ListBox ListBox
		{
			get {return listBox;}
		}

		/// <summary>The property value of the EditorComboBox.</summary>
		public EditorComboBox Editor
		{
			get {return editor;}
			set {editor = value;}
		}

		/// <summary>The currently active cell.</summary>
		public SourceGrid2.Cells.Real.Cell CurrentCell
		{
			get {return currentCell;}
		}

		/// <summary>Shows the drop-down ListBox and waits for user selection.</summary>
		/// <param name="cell">Cell which is calling the editor.</param>
		public void ShowListBox(SourceGrid2.Cells.Real.Cell cell)
		{
			// An editor is required before the list can open.
			if (editor == null)
				throw new ApplicationException("Editor is null");

			currentCell = cell;

			OnDropDownOpen(EventArgs.Empty);

			// The text box takes the height of the cell's row.
			TextBox.Height = cell.Grid.Rows[cell.Row].Height;
			using (ListBox lb = new ListBox())
			{
				lb.BorderStyle = BorderStyle.None;
				lb.IntegralHeight = false;
				if (this.Validator.StandardValues != null)
				{
					foreach (object obj in Validator.StandardValues)
					{
						lb.Items.Add(Validator.ValueToDisplayString(obj));
					}
				}

				Grid grid = (Grid)cell.Grid;
				Rectangle rectGrid = grid.RectangleRelativeToAbsolute(grid.ClientRectangle);
				int yMiddleCell = cell.Grid.Rows[cell.Row].Bottom - cell.Grid.Rows[cell.Row].Height / 2;
				int yMiddleGrid = rectGrid.Bottom - rectGrid.Height / 2;
				int spaceHeight;
				// Open toward the larger half of the grid: a cell below the grid's middle gets the
				// space above its row, otherwise the space below.
				if (yMiddleCell > yMiddleGrid)
					spaceHeight = cell.Grid.Rows[cell.Row].Top - rectGrid.Top;
				else
					spaceHeight = rectGrid.Bottom - cell.Grid.Rows[cell.Row].Bottom;
			
				// All items share the list's item height; the extra pixel leaves room at the
				// bottom, e.g. 5 items of 15 px need 76 px.
				int neededHeight = lb.ItemHeight;
				neededHeight = neededHeight * lb.Items.Count;
				neededHeight = neededHeight + 1;

				Graphics g = CreateGraphics();
				Font f = this.Font;
				int maxWidth = 0;
				for (int i = 0; i < lb.Items.Count; ++i)
				{
					SizeF size = g.MeasureString(lb.Items[i].ToString(), f);
					if (size.Width > maxWidth)
						maxWidth = (int)size.Width;
				}
				g.Dispose();

				Size s = new Size();
				s.Width = Math.Min(255, maxWidth);
				// Width is capped at 255 px and height at the free space, so long lists scroll
				// instead of leaving the grid.
				s.Height = Math.Min(spaceHeight, neededHeight);

				lb.ClientSize = s;

				using (DropDownCustom dd = new DropDownCustom(this, lb))
				{
					// The current selection is copied only when it is a valid index of the new
					// list.
					if (this.SelectedIndex >= 0 && this.SelectedIndex < lb.Items.Count)
						lb.SelectedIndex = this.SelectedIndex;
					this.listBox = lb;
					lb.SelectedIndexChanged += new EventHandler(ListBox_SelectedChange);
					lb.Click += new EventHandler(ListBox_Click);
					lb.KeyDown += new KeyEventHandler(lb_KeyDown);
					// ShowDropDown returns only after the list closes, so the handlers stay
					// attached just while it is open.
					dd.ShowDropDown();
					lb.KeyDown -= new KeyEventHandler(lb_KeyDown);
					lb.Click -= new EventHandler(ListBox_Click);
					lb.SelectedIndexChanged -= new EventHandler(ListBox_SelectedChange);
					this.listBox = null;
					TextBox.Focus();
					OnDropDownClosed(EventArgs.Empty);
				}
			}
		}

		/// <summary>Raised when the selected item changes.</summary>
		public new event EventHandler SelectedIndexChanged;

		/// <summary>Called when the SelectedIndexChanged event is fired.</summary>
		/// <param name="e">The empty Event Args.</param>
		protected virtual void OnSelectedIndexChanged( EventArgs e )
		{
			if ( SelectedIndexChanged != null )
				SelectedIndexChanged( this, e );
		}
		#endregion

		#region "Private Interface"
		private void ListBox_SelectedChange(object sender, EventArgs e)
		{
			// A key other than Return or Escape sets keyDown, so the selection change it causes
			// moves the highlight without committing; only that first change is skipped.
			if (keyDown)
			{
				keyDown = false;
				return;
			}
			SelectedIndex = ((ListBox)sender).SelectedIndex;

			OnSelectedIndexChanged(System.EventArgs.Empty);			
		}

		private void ListBox_Click(object sender, EventArgs e)
		{
			TextBox.Focus();
		}
		
		private void lb_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				SelectedIndex = ((ListBox)sender).SelectedIndex;
				OnSelectedIndexChanged(System.EventArgs.Empty);			
			}
			else
			{
				if (e.KeyCode == Keys.Escape)
				{
					OnSelectedIndexChanged(System.EventArgs.Empty);			
				}
				else
				{
					keyDown = true;
				}		
			}		
		}
		
		#endregion

	}
	#endregion

}
