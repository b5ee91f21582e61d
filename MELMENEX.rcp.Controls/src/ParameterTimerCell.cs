/*
 * Shows a timer parameter, stored in microseconds, as editable text in one of two forms, minutes
 * and seconds or seconds with a fraction, chosen by the last character of the Format of the
 * IVariable_Timer behind the IParameter in Tag. SetInternalValue turns microseconds into text and
 * remembers that text in valueSaved. The Value getter parses the text back and writes it to the
 * parameter only when it differs from valueSaved. EndEdit reads Value to store the edit and then
 * reformats the text from the parameter.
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
	/// <summary>
	/// Zeit- Parameterzelle für die angegebenen Formate mm:ss oder s.milliS definiert
	/// </summary>
	public class ParameterTimerCell : Cell
	{
		/// <summary>
		/// Set while EndEdit runs, so a nested EndEdit returns true at once instead of committing
		/// again.
		/// </summary>
		private bool endEdit;
		/// <summary>
		/// Text last written by SetInternalValue; any other text in the cell counts as an edit not
		/// yet stored in the parameter.
		/// </summary>
		string valueSaved;

		public ParameterTimerCell()
		{
		}

		public override object Value
		{
			get
			{				
				// Reading Value has a side effect: changed text is parsed and written to
				// parameter.Value, and this repeats on every read until SetInternalValue records
				// the new text.
				if (valueSaved !=  base.Value.ToString())
				{
					IParameter parameter = this.Tag as IParameter;
					IVariable_Timer timerVar = parameter.Variable as IVariable_Timer;
					string s = timerVar.Format;

					char formatChar = s[s.Length-1];
					switch (formatChar)
					{
						case 'm'	:
							string sep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
							String[] strArr = base.Value.ToString().Split(sep.ToCharArray(),2);
							// Minutes and seconds become microseconds, e.g. "12:30" gives
							// (12*60+30)*1000000 = 750000000.
							long micros = ((long.Parse(strArr[0]) * 60) + (long.Parse(strArr[1]))) * 1000000;

							System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
							parameter.Value = micros;
							break;
						case 's'	:
							string doubleStr = base.Value.ToString();
							// The text uses '.', so it is swapped for the culture's decimal
							// separator before parsing; adding 0.5 before the cast rounds, e.g.
							// 2.345 gives 2345000.
							doubleStr = System.Text.RegularExpressions.Regex.Replace(doubleStr, @"[.]", 
								System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
							double seconds = double.Parse(doubleStr, System.Globalization.NumberStyles.AllowDecimalPoint);
							System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
							parameter.Value = (long)(seconds * 1000000 + 0.5); // seconds in microsec
							break;
						default	
							: throw new System.ApplicationException("ParameterTimerCell.Value.Get, Variable 'variable.Type.ToString()': Die Formattyp der Formatanweisung muss m oder s sein.");
					}					
				}
				return base.Value;
			}
			set
			{
				base.Value = value;
			}
		}

		///<summary>
		///Setzt die übergebenen Daten als internen Wert
		///</summary>
		public void SetInternalValue(long v)
		{
			// Microseconds become milliseconds, which are then split into hours, minutes, seconds
			// and milliseconds; e.g. 125750000 gives 0 h, 2 min, 5 s, 750 ms.
			long hlp = v / 1000;
			long hours = hlp / 3600000;
			hlp = hlp - (hours * (3600000)); // hier jetzt in ms
			long minuts = hlp / 60000;
			hlp = hlp - (minuts * (60000)); //hier jetzt in ms
			long seconds = hlp / 1000;
			hlp = hlp - (seconds * 1000);
			long millisec = hlp;

			IParameter parameter = this.Tag as IParameter;
			IVariable_Timer timerVar = parameter.Variable as IVariable_Timer;
			string s = timerVar.Format;		//	Format Definition

			int milliLen;
			// The digit right after the first '.' in Format sets how many fraction digits the 's'
			// form shows; 1 and 2 cut off the lower milliseconds, any other value shows three.
			char tempC = s[s.IndexOf(@".")+1];
			milliLen = System.Convert.ToInt32(tempC.ToString(),10);


			switch (Type)
			{
				case 'm':
					minuts = hours  * 60 + minuts;
					string sep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
					// Hours are folded into minutes, so the example above shows as 02:05 with the
					// culture's time separator.
					Value = string.Format("{0:d2}{1}{2:d2}",  minuts, sep, seconds);
					break;
				case 's':
					// Everything is folded into seconds; the example gives 125.7, 125.75 or
					// 125.750 depending on milliLen.
					seconds = (hours * 60 + minuts) * 60 + seconds;
					string sep2 = SecondSeparator;;
					switch (milliLen)
					{
						case 1:
							Value = string.Format("{0:d2}{1}{2:d1}",  seconds, sep2, millisec/100);
							break;
						case 2:
							Value = string.Format("{0:d2}{1}{2:d2}",  seconds, sep2, millisec/10);
							break;
						default:
							Value = string.Format("{0:d2}{1}{2:d3}",  seconds, sep2, millisec);
							break;
					}
					break;

				default: Value = "";
					break;

			}
			// Recording the shown text stops the Value getter from writing it straight back to the
			// parameter.
			valueSaved = base.Value.ToString();
		}

		public override bool EndEdit(bool p_bCancel)
		{
			if (endEdit) return true;
			endEdit = true;

			bool b = base.EndEdit(p_bCancel);
			// Reading Value after base.EndEdit is what parses the committed text and stores it in
			// the parameter.
			object val =  Value;
			
			IParameter parameter = this.Tag as IParameter;
			try 
			{
				// Reformats from the parameter's stored value so the cell shows the rounded form;
				// on any exception the text stays as typed.
				SetInternalValue(parameter.Value);				
			}
			catch (Exception)
			{
			}

			endEdit = false;
			return b;
		}

		#region properties
		/// <summary>
		/// Formattyp aus der Formatvorgabe
		/// </summary>
		private char Type
		{
			get
			{
				IParameter parameter = Tag as IParameter;						
				IVariable_Timer timerVar = parameter.Variable as IVariable_Timer;
				string s = timerVar.Format;
				return s[s.Length-1];
			}
		}
		#endregion

		#region ValidatingValue
		public int ValidatingValue(EditorTextBox eb, string newValue)
		{
			// Returns 0 when the text parses and lies within Min and Max, 1 for the 'm' form or 2
			// for the 's' form when it parses but is out of range, and 3 when it is malformed.
			int rc;
			switch (Type)
			{
				case 'm':
					try
					{
						string sep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
						String[] strArr = newValue.Split(sep.ToCharArray(),2);
						if (strArr.Length != 2)
						{
							return 3;
						}
						long minutesl = long.Parse(strArr[0]);
						long secondsl = long.Parse(strArr[1]);
						// The 'm' form is limited to 99 minutes and 59 seconds before the range
						// check.
						if (minutesl > 99 || secondsl > 59)
						{
							return 3;
						}					
						long micros = ((long.Parse(strArr[0]) * 60) + (long.Parse(strArr[1]))) * 1000000;

						if (CheckLength(micros))
						{
							rc = 0;
						}
						else
						{
							rc = 1;
						}
					}
					catch (FormatException)
					{
						rc = 3;
					}
					break;
				case 's':
					try
					{
						// Trenner in Culture ändern, z. B. English "." 2.345 ist gültig
						string doubleStr = newValue;
						doubleStr = System.Text.RegularExpressions.Regex.Replace(doubleStr, @"[.]", 
							System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
						double seconds = double.Parse(doubleStr, System.Globalization.NumberStyles.AllowDecimalPoint);
						if (CheckLength((long)(seconds * 1000000 + 0.5)))
							rc = 0;
						else
							rc = 2;
					}
					catch (FormatException)
					{
						rc = 3;
					}
					break;
				default	
					: throw new System.ApplicationException("ParameterTimerCell.Value.Get, Variable 'variable.Type.ToString()': Die Formattyp der Formatanweisung muss m oder s sein.");
			}					
						
			return rc;
		}


		private bool CheckLength(long microseconds)
		{
			IParameter parameter = this.Tag as IParameter;			
			IVariable_Timer var = parameter.Variable as IVariable_Timer;

			// Both bounds are inclusive.
			if (microseconds >= (long)var.Min && microseconds <= (long)var.Max)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region ToolTip
		/// <summary>
		/// Liefert den Separator zwischen Sekunden und Nachkommastellen für type s
		/// </summary>
		private string SecondSeparator
		{
			get
			{
				// A fixed '.' for every culture; the parsing paths replace it with the culture's
				// decimal separator.
				return ".";
			}
		}

		/// <summary>
		/// Liefert einen Tooltip mit dem Eingabeformat für die Zelle
		/// </summary>
		public string ToolTip
		{
			get
			{

				switch (Type)
				{
					case 'm':
						
						string sep = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
						return string.Format(
							RManager.GetString("gridParameterStandard_#mm{0}ss"), sep
							);

					case 's':
						return RManager.GetString("gridParameterStandard_#Sekunden.Millisekunden");
						
					default	:
						throw new System.ApplicationException("ParameterTimerCell.Value.Get, Variable 'variable.Type.ToString()': Die Formattyp der Formatanweisung muss m oder s sein.");
				}					

			}
		}
		#endregion

	}

}
