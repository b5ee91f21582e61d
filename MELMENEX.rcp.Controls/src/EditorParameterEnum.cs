/*
 * Supplies a combo-box cell editor whose control is one ComboBoxEnum shared by all instances and
 * built on first request; attaching first detaches any earlier attachment to the sub-panel or the
 * grid's scrollable panel.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;

using SourceGrid2;

namespace MELMENEX.rcp.Controls
{
	public class EditorParameterEnum: SourceGrid2.DataModels.EditorComboBox
	{
		/// <summary>
		/// Static, so every instance returns this one control, constructed with whichever instance
		/// asked for it first.
		/// </summary>
		private static ComboBoxEnum comboBox;
		public EditorParameterEnum(Type type, ICollection standardValues, bool standardValueExclusive):base(type,standardValues,standardValueExclusive)
		{
			base.AllowStringConversion = false;
		}

		public override void AttachEditorControl(GridSubPanel gridPanel)
		{
			if(this.IsAttached(gridPanel))
				this.DetachEditorControl(gridPanel);
			else if( this.IsAttached(gridPanel.Grid.ScrollablePanel))
				this.DetachEditorControl(gridPanel.Grid.ScrollablePanel);
			base.AttachEditorControl(gridPanel);
		}
		
		public override Control CreateEditorControl()
		{
			if (comboBox == null)
			{
				comboBox = new MELMENEX.rcp.Controls.ComboBoxEnum(this);
				comboBox.TextBox.BorderStyle = BorderStyle.Fixed3D;
			}
			return comboBox;
		}

	}
}
