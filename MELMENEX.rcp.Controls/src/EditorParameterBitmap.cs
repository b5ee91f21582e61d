/*
 * Edits an image-valued grid cell through a bitmap combo box. Starting an edit hands the image
 * held by the cell's visual model to the combo box, and the edited value is read back from the
 * combo box's edited object. The derived editor fixes the type to Image and keeps its combo box in
 * a field.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using SourceGrid2;
using SourceGrid2.Cells;
using SourceGrid2.VisualModels;
using SourceGrid2.DataModels;

namespace MELMENEX.rcp.Controls
{
	public class EditorParameterBitmapBase : EditorControlBase
	{
        private System.Collections.ArrayList	imageList;
        

		public EditorParameterBitmapBase(Type type) : base(type)
		{
		}

        public System.Collections.ArrayList ImageList
        {
            get
            {
                return imageList;
            }
            set
            {
                imageList = value;
            }
        }

        


		public override System.Windows.Forms.Control CreateEditorControl()
		{
			BitmapComboBox c = new BitmapComboBox();
			c.Editor = this;
			return c;
		}

		public virtual BitmapComboBoxBase GetEditorComboBox(Grid grid)
		{
			return (BitmapComboBoxBase)GetEditorControl(grid.ScrollablePanel);
		}

		public override void InternalStartEdit(SourceGrid2.Cells.ICellVirtual cell, SourceGrid2.Position position, object startEditValue)
		{
			base.InternalStartEdit (cell, position, startEditValue);
			BitmapComboBoxBase c = GetEditorComboBox((Grid)cell.Grid);

			// The cast requires the cell's visual model to be a Common visual model; any other
			// kind throws InvalidCastException.
			SourceGrid2.VisualModels.Common p = (SourceGrid2.VisualModels.Common)cell.VisualModel;

			c.EditObject = p.Image;

		}

		public override object GetEditedValue()
		{
			// Reads the combo box of the grid that holds the cell being edited.
			return GetEditorComboBox((Grid)base.EditCell.Grid).EditObject;
        }

    }

    public class EditorParameterBitmap : EditorParameterBitmapBase
    {
        protected BitmapComboBox comboBox;

        public EditorParameterBitmap()
            : base(typeof(Image))
        {
        }

        public override System.Windows.Forms.Control CreateEditorControl()
        {
            comboBox = new BitmapComboBox();
            comboBox.Editor = this;
            return comboBox;
        }
    }
}
