/*
 * Sorts SubGroup objects by ascending address for non-generic sorting; null or any other type
 * throws ArgumentException.
 */
using System;
using System.Collections;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPEnums;
using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Summary description for ComparerForSubGroups.
	/// </summary>
	public class ComparerForSubGroups : IComparer
	{
		public ComparerForSubGroups()
		{}

		int IComparer.Compare(Object origObj, Object compObj) 
		{
			if (! ((origObj is SubGroup) && (compObj is SubGroup)))
			{
                throw new ArgumentException("Die zu vergleichbaren Objekte müssen von Typ 'SubGroup' sein.");
			}

			// The sign of the difference gives the order; for example, addresses 5 and 9 yield -4,
			// so 5 sorts first.
			return ((SubGroup)origObj).address - ((SubGroup)compObj).address;
		}
	}
}
