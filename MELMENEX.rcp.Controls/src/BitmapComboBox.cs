/*
 * Shows a drop-down list of bitmaps taken from the grid cell being edited, and reports which one
 * the user picks. ShowListBox builds a temporary owner-drawn ListBox holding image indexes and
 * sizes it from the edited row's position and the widest image. It then shows the list through
 * DropDownCustom, with handlers attached until ShowDropDown returns. Those handlers pass the
 * chosen index to RefreshControlWithSelecIndex and raise SelectedIndexChanged, while the keyDown
 * flag holds back selection changes caused by keys other than Return.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SourceGrid2;

using SourceLibrary.Windows.Forms;

namespace MELMENEX.rcp.Controls
{
	public class BitmapComboBox : MELMENEX.rcp.Controls.BitmapComboBoxBase
	{
		/// <summary>
		/// Assigned only inside ShowListBox around the ShowDropDown call and reset to null
		/// afterwards, so the ListBox property returns null at other times.
		/// </summary>
		private System.Windows.Forms.ListBox listBox;

		public BitmapComboBox()
		{
		}

		public System.Windows.Forms.ListBox ListBox
		{
			get
			{
				return this.listBox;
			}
		}

		public override void ShowListBox()
		{
			// Every image lookup goes through Editor.EditCell, cast to ParameterBitmapCell.
			if (this.Editor == null)
			{
				throw new ApplicationException("Editor is null");
			}

			using (DropDownCustom dd = new DropDownCustom())
			{
				using (ListBox lb = new ListBox())
				{
					dd.InnerControl = lb;
					dd.ParentControl = this;

					lb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
					lb.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
					lb.Sorted = false;
					lb.DrawItem += new DrawItemEventHandler(lb_DrawItem);
					lb.MeasureItem += new MeasureItemEventHandler(lb_MeasureItem);
					lb.IntegralHeight = true;
				
					System.Collections.ArrayList list = ((ParameterBitmapCell)this.Editor.EditCell).ImageList;
					if (list != null)
					{
						for (int index = 0; index < list.Count; index++)
						{
							// Items are image indexes, not images; lb_DrawItem and lb_MeasureItem
							// fetch each bitmap by index.
							lb.Items.Add(index);
						}
					}

					Grid grid = (Grid)this.Editor.EditCell.Grid;
					Rectangle gridRect = ((CustomScrollControl)grid).RectangleRelativeToAbsolute(grid.ClientRectangle);

					SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)this.Editor.EditCell;
					// y1 is the row's vertical midpoint and y2 the grid's. If the row lies below
					// the grid's middle, the list height is the space above the row; otherwise it
					// is the space below the row.
					int y1 = cell.Grid.Rows[cell.Row].Bottom - cell.Grid.Rows[cell.Row].Height/2;
					int y2 = gridRect.Bottom - gridRect.Height / 2;
					if (y1 > y2)
						lb.Height = cell.Grid.Rows[cell.Row].Top - gridRect.Top;
					else
						lb.Height = gridRect.Bottom - cell.Grid.Rows[cell.Row].Bottom;

					// The list width becomes the widest image width, capped at 255; for widths 40
					// and 300 it is 255. With no items the width is left unchanged.
					int maxWidth = -1;
					for (int index=0;index<lb.Items.Count;index++)
					{
						Bitmap bmp = (Bitmap)((ParameterBitmapCell)this.Editor.EditCell).GetImage(index);
						GraphicsUnit graphicsUnit = GraphicsUnit.Pixel;
						RectangleF rectF = bmp.GetBounds(ref graphicsUnit);

						if ((int)rectF.Width > maxWidth)
							maxWidth = (int)rectF.Width;
					}

					if (maxWidth > -1)
						lb.Width = Math.Min(255, maxWidth);

					// An out-of-range SelectedItem, such as -1, leaves the list with no selection.
					if (this.SelectedItem >= 0 && this.SelectedItem < lb.Items.Count)
						lb.SelectedIndex = this.SelectedItem;

					this.listBox = lb;
					lb.SelectedIndexChanged += new EventHandler(ListBox_SelectedChange);
					this.listBox.Click += new EventHandler(ListBox_Click);
					this.listBox.KeyDown += new KeyEventHandler(listBox_KeyDown);

					dd.ShowDropDown();

					this.listBox.Click -= new EventHandler(ListBox_Click);
					lb.SelectedIndexChanged -= new EventHandler(ListBox_SelectedChange);
					this.listBox.KeyDown -= new KeyEventHandler(this.listBox_KeyDown);

					// The list is disposed at the end of the using block, so the field must not
					// keep it.
					this.listBox = null;

					lb.DrawItem -= new DrawItemEventHandler(lb_DrawItem);
					lb.MeasureItem -= new MeasureItemEventHandler(lb_MeasureItem);
				}
			}
		}

		public event EventHandler SelectedIndexChanged;
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (this.SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}

		private bool keyDown;
		private void ListBox_SelectedChange(object sender, EventArgs e)
		{
			// A key other than Return sets keyDown, so the selection change it causes only clears
			// the flag and commits nothing. Return commits the current index.
			if (this.keyDown)
			{
				this.keyDown = false;
				return;
			}

			ListBox lb = (ListBox)sender;
			this.RefreshControlWithSelecIndex(lb.SelectedIndex);
		
			this.PictureBox.Focus();
			this.OnSelectedIndexChanged(EventArgs.Empty);
		}

		private void listBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				ListBox lb = (ListBox)sender;
				this.RefreshControlWithSelecIndex(lb.SelectedIndex);

				this.PictureBox.Focus();
				this.OnSelectedIndexChanged(EventArgs.Empty);
			}
			else
				keyDown = true;
		}

		private void ListBox_Click(object sender, EventArgs e)
		{
			this.PictureBox.Focus();
		}

		private void lb_DrawItem(object sender, DrawItemEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("lb_DrawItem {0}",e.Index));
			// An index of -1 means there is no item to draw.
			if (e.Index < 0) return;

			e.DrawBackground();

			Bitmap bitmap = (Bitmap)((ParameterBitmapCell)this.Editor.EditCell).GetImage(e.Index);
			GraphicsUnit graphicsUnit = GraphicsUnit.Pixel;
			RectangleF rectF = bitmap.GetBounds(ref graphicsUnit);
			// The height is capped at 255 to match the value given by lb_MeasureItem.
			rectF.Height = Math.Min(255, rectF.Height);
			Rectangle r = e.Bounds;
			rectF.X = r.X;
			rectF.Y = e.Bounds.Y;
			
			e.Graphics.DrawImage(bitmap, rectF);
		}

		private void lb_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("lb_MeasureItem {0}",e.Index));
			Bitmap bitmap = (Bitmap)((ParameterBitmapCell)this.Editor.EditCell).GetImage(e.Index);
			GraphicsUnit graphicsUnit = GraphicsUnit.Pixel;
			RectangleF rectF = bitmap.GetBounds(ref graphicsUnit);
			e.ItemHeight = Math.Min(255, (int)rectF.Height);
		}

		private int GetItemHeight()
		{
			// Uses image 0, so at least one image must exist.
			Bitmap bitmap = (Bitmap)((ParameterBitmapCell)this.Editor.EditCell).GetImage(0);
			GraphicsUnit graphicsUnit = GraphicsUnit.Pixel;
			RectangleF rectF = bitmap.GetBounds(ref graphicsUnit);
			return Math.Min(255, (int)rectF.Height);
		}
	}
}
