/*
 * Grid cell that edits an integer parameter held in Tag as IParameter: a start value rejected by
 * the base cell is answered with a message box showing the allowed range, and a committed edit
 * writes the new number back to the parameter as a long.
 */
using System;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using ResourceFactory;
using SourceGrid2.Cells.Real;
using SourceGrid2.DataModels;
using SourceGrid2;

namespace MELMENEX.rcp.Controls
{
	public class ParameterNumericCell : Cell
	{
		public ParameterNumericCell()
		{	
		}


		public override void StartEdit(Position position, object newStartEditValue)
		{
			try
			{
				base.StartEdit(position, newStartEditValue);
			}
			catch (ArgumentException)
			{
				// Only an ArgumentException from base.StartEdit lands here; the message names the
				// Min and Max of the parameter's variable, read through the interface that matches
				// param.Type.
				IParameter param = Tag as IParameter; 
				string msg = null;
				switch(param.Type)
				{
					case ParamType.Signed :
						IVariable_Signed sVar = param.Variable as IVariable_Signed;
						msg = string.Format(
							RManager.GetString("parameterNumericCell_ValidationErrorMsg_#Der Wert muss zwischen {0} und {1} liegen."),
							sVar.Min.ToString(), sVar.Max.ToString()
						);
						break;
					case ParamType.UnSigned :
						IVariable_UnSigned usVar = param.Variable as IVariable_UnSigned;
						msg =  string.Format(
							RManager.GetString("parameterNumericCell_ValidationErrorMsg_#Der Wert muss zwischen {0} und {1} liegen."),
							usVar.Min.ToString(), usVar.Max.ToString()
						);
						break;

					default : 
						// Parameter types other than Signed and UnSigned leave this handler as an
						// ApplicationException instead of a message.
						throw new System.ApplicationException("Unerwarteter Parametertyp.");						
						
				}

				System.Windows.Forms.MessageBox.Show(msg);
			}
		}


		public override bool EndEdit(bool p_bCancel)
		{
			bool b = base.EndEdit(p_bCancel);

			if (b)
			{
				IParameter parameter = this.Tag as IParameter;
				
				// Den Bediener am Client blockieren
				if (Value != null && parameter !=null && parameter.Value !=  Convert.ToInt64(Value))
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					// The parameter is written only when the converted number differs from the
					// stored one, so confirming an unchanged value triggers no update.
					parameter.Value = Convert.ToInt64(Value);
				}
			}
			return b;
		}

	}
}
