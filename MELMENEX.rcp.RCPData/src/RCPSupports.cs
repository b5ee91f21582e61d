/*
 * Derives device feature flags from a numeric code fixed at construction; unicode and user bitmap
 * support both hold only when the code exceeds 6, so code 7 enables both and code 6 neither.
 */
using System;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Vom Gerät unterstützte Funktionen, abhängig vom Code.
	/// </summary>
	[Serializable]
	public class RCPSupports
	{
		#region Fields
		private int code;
		#endregion

		#region Construction
		
		public RCPSupports(int code)
		{
			Code = code;
		}
		
		#endregion

		#region Private properties

		private int Code
		{
			set
			{
				code = value;
			}
		}
		
		#endregion

		#region Properties

		public bool SupportsUnicode
		{
			get
			{
				if (code > 6)
				{
					return true;
				}

				return false;
			}
		}

		public bool SupportsUserBitmap
		{
			get
			{
				if (code > 6)
				{
					return true;
				}

				return false;
			}
		}
		
		#endregion
	}
}
