/*
 * A grid cell for a floating-point parameter kept in its Tag. Reading Value parses the displayed
 * value and writes it into the parameter's FloatValue. ValidatingValue accepts only text that
 * parses to a number within the parameter variable's Min and Max.
 */
using System;
using System.Windows.Forms;

using MELMENEX.pp.BLogic;

using SourceGrid2;

namespace MELMENEX.rcp.Controls
{
	public class ParameterFloatCell : SourceGrid2.Cells.Real.Cell
	{
		bool				endEdit;

		private ParameterFloatCell()
		{
		}

		public ParameterFloatCell(object initialValue, Type type)
			: base(initialValue, type)
		{
		}

		public override object Value
		{
			get 
			{
				// Tag must hold an IParameter, so every read syncs the parameter as a side effect
				// and assigns only when the value changed.
				IParameter p = (IParameter)Tag;

				float f = float.Parse(base.Value.ToString());

				if (f != p.FloatValue)
				{
					p.FloatValue = f;
				} 

				return base.Value;
			}
			set 
			{	
				base.Value = value;
			}
		}

		public override bool EndEdit(bool p_bCancel)
		{
			endEdit = true;
			bool result = base.EndEdit(p_bCancel);
			endEdit = false;

			return result;
		}

		public bool ValidatingValue(SourceGrid2.DataModels.EditorTextBox eb, string newValue)
		{
			try
			{
				float f = float.Parse( newValue );
				// Both bounds are inclusive.
				if (f < this.Min || f > Max)
				{
					return false;
				}
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		public float Min
		{
			get
			{
				IParameter				p = (IParameter)Tag;
				IVariable_Float			iv = (IVariable_Float)p.Variable;
 
				return iv.Min;
			}
		}

		public float Max
		{
			get
			{
				IParameter				p = (IParameter)Tag;
				IVariable_Float			iv = (IVariable_Float)p.Variable;
 
				return iv.Max;
			}
		}

	}
}
