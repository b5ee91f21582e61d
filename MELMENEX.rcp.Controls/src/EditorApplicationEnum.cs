using System;
using System.Collections;
using System.Windows.Forms;
using SourceGrid2.Cells.Real;
using SourceGrid2.DataModels;

namespace MELMENEX.rcp.Controls
{
	/// <summary>Editor Control für ApplicationEnums</summary>
    public class EditorApplicationEnum : EditorComboBox
    {
		private ComboBoxEnum comboBox;

		#region constructor
		/// <summary>
		/// Instantiates a new EditorComboBox
		/// </summary>
		/// <param name="type">Object type.</param>
		/// <param name="standardValues">List of possible values, or null if empty.</param>
		/// <param name="standardValueExclusive">True for fixed values type</param>
		public EditorApplicationEnum(Type type, ICollection standardValues, bool standardValueExclusive):base(type, standardValues, standardValueExclusive)
		{
			// String conversion is off, so a value has to come from the enumeration list and
			// cannot be typed in freely.
			AllowStringConversion = false;
		}
		#endregion
 
		#region interface

		///<summary>Creates the combo box used as editor control once and returns it.
		/// </summary>
		public override Control CreateEditorControl()
		{
			// The combo box is built on first request and then reused, so every edit of this
			// editor shares one control instance.
			if (comboBox == null)
			{
				comboBox = new ComboBoxEnum(this);
				comboBox.TextBox.BorderStyle = BorderStyle.Fixed3D;
			}

			return comboBox;
		}

		#endregion
    }
}
