/*
 * Supplies a grid numeric editor whose control is one borderless 12-point NumericUpDown, built on
 * first request and reused afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMENEX.rcp.Controls
{
	public class EditorParameterNumeric : SourceGrid2.DataModels.EditorNumericUpDown
	{
		/// <summary>
		/// Static, so every instance of this editor hands out the same control.
		/// </summary>
		private static NumericUpDown control;

		public EditorParameterNumeric(Type type, decimal maximum, decimal minimum, decimal increment) : base(type, maximum, minimum, increment)
		{
		}

		public override Control CreateEditorControl() 
		{
			if (control == null) 
			{
				control = new NumericUpDown();
				control.BorderStyle = BorderStyle.None;
				control.Font = new Font(control.Font.FontFamily, 12);
			}
			return control;
		}
	}
}
