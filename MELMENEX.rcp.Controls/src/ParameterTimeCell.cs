/*
 * Shows a parameter's time in a grid cell as a short time string in the current culture's format,
 * packed elsewhere as hour in the high byte and minute in the low byte. SetInternalValue formats a
 * packed value for display. Reading Value parses the shown text with GetTimeParts and pushes any
 * changed result into the IParameter held in Tag. ValidatingValue uses the same parsing to accept
 * or reject edited text.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	public class ParameterTimeCell : SourceGrid2.Cells.Real.Cell
	{
		bool endEdit=false;

		public ParameterTimeCell()
		{
		}

		public override object Value
		{
			get
			{
				byte hour, minute;
				long val;
				GetTimeParts(base.Value.ToString(), out hour, out minute, out val);

				IParameter param = (IParameter)Tag;
				// The parameter is assigned, under a wait cursor, only when the packed value
				// differs.
				if (val != param.Value)
				{
					Cursor.Current = Cursors.WaitCursor;
					param.Value = val;
				}

				return base.Value;
			}
			set
			{
				base.Value = value;
			}
		}

		public void SetInternalValue(long v)
		{
			byte hour = (byte)(v >> 8);
			byte minute = (byte)(v & 0xFF);
			DateTime t = new DateTime(1, 1, 1, hour, minute, 1);
			base.Value = t.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);
		}

		public bool ValidatingValue(SourceGrid2.DataModels.EditorTextBox eb, string newValue)
		{
			byte hour, minute;
			try 
			{
				long val;
				GetTimeParts(newValue, out hour, out minute, out val);
			}
			catch (Exception)
			{
				return false;
			}

			if ((hour < 0)||(hour > 23)) 
			{
				return false;
			}
			if ((minute < 0)||(minute > 59)) 
			{
				return false;
			}
			return true;
		}

		private void GetTimeParts(string timeValue, out byte h, out byte m, out long v)
		{			
			string timeSep =  CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
		
			try 
			{
				string[] t = timeValue.Split(timeSep.ToCharArray(), 2); // We leave out the possible second after minutes
				h = Byte.Parse(t[0]);
				m = Byte.Parse(t[1]);
			}
			catch (System.FormatException) // possibly culture issue with current time format
			{
				// Non-numeric parts fall back to parsing the whole text as a date and time.
				DateTime t = DateTime.Parse(timeValue);
				h = Convert.ToByte(t.Hour);
				m = Convert.ToByte(t.Minute);
			}
			// Example: 14:05 packs to (14 << 8) | 5 = 3589.
			v = (h << 8)| m;
		}

		public override bool EndEdit(bool p_bCancel)
		{
			endEdit=true;
			bool b = base.EndEdit (p_bCancel);
			endEdit=false;
			return b;
		}
	}
}
