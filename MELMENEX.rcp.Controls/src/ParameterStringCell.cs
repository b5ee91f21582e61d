using System;
using System.Windows.Forms;
using SourceGrid2.Cells.Real;
using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Repräsentiert eine editierbare Zelle einer grafischen Funktionsdarstellung,
	/// die einen Text beinhaltet.
	/// </summary>
	public class ParameterStringCell : SourceGrid2.Cells.Real.Cell
	{
		#region instance variables 

		private GridFunctionView gridfctView;

		#endregion


		#region constructors and destructors 

		//Default constructor 
		public ParameterStringCell() : base()
		{
		}

		#endregion


		#region properties

		/// <summary>
		/// Stellt die Bedienoberfläche der Funktion bereit, in der die Zelle enthalten ist.
		/// </summary>
		internal GridFunctionView GridFunctionView
		{
			set { gridfctView = value; }
			get { return gridfctView; }
		}

		#endregion


		#region public methods 

		/// <summary>
		/// Wird aufgerufen, sobald die Zelle mit dem Bearbeiten fertig ist.
		/// </summary>
		/// <param name="cancel">Gibt an, ob die Änderung rückgängig gemacht werden soll.</param>
		/// <returns>Gibt an, ob die Änderung rückgängig gemacht wurde (<code><b>true</b></code>, wenn die Änderung <b>nicht</b> rückgängig gemacht wurde).</returns>
		public override bool EndEdit(bool cancel)
		{
			bool resultOfMethodExecution = base.EndEdit(cancel);

			// Tag must hold the edited parameter; the default lookup casts it to Parameter.
			IParameter param = (IParameter)this.Tag;
			// A cleared cell falls back to the default text, whether or not the edit was accepted.
			if ((this.Value == null) || (this.Value.ToString() == ""))
			{
				this.Value = ((Parameter)param).DefaultStringValue;
			}
			if (resultOfMethodExecution)
			{
				string alStrValue = param.StringValue;
				// Writes only when the text changed; a stored null always counts as changed.
				if ((Value != null)
					&& (param != null)
					&& ((alStrValue == null)
					|| ((alStrValue != null)
					&& (!alStrValue.Equals(Value)))))
				{
					param.StringValue = Value.ToString();

					if (param.Type == 
						MELMENEX.pp.PDBEnums.ParamType.CHANNEL)
					{
						// Channel parameters also rename the channel, so GridFunctionView must be
						// set first.
						this.GridFunctionView.ChangeChannelName(param.Channel, param.StringValue);
					}
				}
			}
			return resultOfMethodExecution;
		}
		
		#endregion
	}
}
