/*
 * Orders MainGroup objects by ascending address for non-generic IComparer sorting, rejecting other
 * types with ArgumentException.
 */
using System;
using System.Collections;

namespace MELMENEX.rcp.Controls
{
	public class ComparerForMainGroups : IComparer
	{
		public ComparerForMainGroups()
		{
		}

		int IComparer.Compare(object origObj, object compObj)
		{
			if ((!(origObj is PlugInCommunication.ETS.MainGroup)) || (!(compObj is PlugInCommunication.ETS.MainGroup)))
			{
				throw(new ArgumentException("Die zu vergleichbaren Objekte müssen von Typ 'MainGroup' sein."));
			}
			// The difference of the addresses is the result; for example, addresses 3 and 5 give
			// -2, so 3 sorts first.
			return ((PlugInCommunication.ETS.MainGroup)origObj).address - ((PlugInCommunication.ETS.MainGroup)compObj).address;
		}
	}
}
