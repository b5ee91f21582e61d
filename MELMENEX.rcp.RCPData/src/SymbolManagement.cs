/*
 * Defines symbol import and symbol compilation as an interface and implements both by forwarding
 * the calls unchanged to APICalls, with no state of its own.
 */
using System;
using MELMENEX.rcp.RCPTypes ;

namespace MELMENEX.rcp.RCPData
{
	public interface ISymbolManagement
	{
		/// <summary>
		/// Symbolverwaltung importieren.
		/// </summary>
		bool SymbolManagement(int maxSymbolCount, string importDir, UserSymbol[] userSymbols,
							  out string[] importedSymbols, out string[] deletedSymbols);

		/// <summary>
		/// Zusammenstellung der UserSymbols
		/// </summary>
		byte[] CompileSymbols(int startAddress, UserSymbol[] usedUserSymbols);
	}

	/// <summary>
	/// Provides access to Symbol Management
	/// </summary>
	/// 
	[Serializable]
	public class SymbolManagement : ISymbolManagement
	{
		#region Construction

		public SymbolManagement()
		{
		}

		#endregion

		#region Public interface

		/// <summary>
		/// Implemented explicitly, so this method can be reached only through an ISymbolManagement
		/// reference, while CompileSymbols is also public on the class.
		/// </summary>
		bool ISymbolManagement.SymbolManagement(int maxSymbolCount, string importDir, UserSymbol[] userSymbols,
											    out string[] importedSymbols, out string[] deletedSymbols)
		{
			return APICalls.SymbolManagement(maxSymbolCount, importDir, userSymbols, out importedSymbols, out deletedSymbols);
		}
		
		public byte[] CompileSymbols(int startAddress, UserSymbol[] usedUserSymbols)
		{
			return APICalls.CompileSymbols(startAddress, usedUserSymbols);
		}

		#endregion
	}
}
