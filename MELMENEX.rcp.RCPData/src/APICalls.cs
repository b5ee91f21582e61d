/*
 * Static entry points that hand picture, symbol, system-text and font work to separate DLL wrapper
 * classes, and that pack user symbols into one byte block. Symbol packing is done here:
 * CreateByteArray sizes the buffer and CompileSymbols fills it in the same order. The system-text
 * and font compilers log any exception message and return null, so callers get null both on
 * failure and when there is nothing to compile.
 */
using System;

using MELMENEX.rcp.RCPTypes;
using MELMENEX.pp.Utilities;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Summary description for APICalls.
	/// </summary>
	public sealed class APICalls
	{
		/// <summary>
		/// All members are static, and the private constructor keeps the class from being created.
		/// </summary>
		private APICalls()
		{
		}

		#region Picture Management
		public static void PictureManagement(string path)
		{
			RcpSymbolsDLL.CRcpSymbolsDLL rcpSymbl = new RcpSymbolsDLL.CRcpSymbolsDLL();
			rcpSymbl.PictureManagement(path);
		}
		#endregion Picture management


		#region Symbols
		public static bool SymbolManagement(int maxSymbolCount, string importDir, UserSymbol[] userSymbols, out string[] importedSymbols, out string[] deletedSymbols)
		{
			RcpSymbolsDLL.CRcpSymbolsDLL rcpSymbl = new RcpSymbolsDLL.CRcpSymbolsDLL();
			bool ok = rcpSymbl.SymbolManagement(maxSymbolCount, importDir, userSymbols, out importedSymbols, out deletedSymbols);
			if (! ok)
			{
				return false;
			}
			// A successful run that neither imported nor deleted a symbol also returns false, so
			// true means the symbol set changed.
			if ((importedSymbols.Length == 0) &&
				(deletedSymbols.Length == 0))
			{
				return false;
			}
			return true;
		}

		public static byte[] CompileSymbols(int startAddress, UserSymbol[] usedUserSymbols)
		{
			if (usedUserSymbols.Length == 0)
			{
				return null;
			}

			byte[] ret = CreateByteArray(usedUserSymbols);

			// Each symbol is written as one byte with Index, then BigImage, then SmallImage. The
			// cast keeps only the low 8 bits of Index. Two symbols with 32 and 8 image bytes fill
			// 2 × (1 + 32 + 8) = 82 bytes.
			int i = 0;
			foreach (UserSymbol s in usedUserSymbols)
			{
				ret[i++] = (byte) s.Index;
				System.Array.Copy(s.BigImage, 0, ret, i, s.BigImage.Length);
				i += s.BigImage.Length;
				System.Array.Copy(s.SmallImage, 0, ret, i, s.SmallImage.Length);
				i += s.SmallImage.Length;
			}
			return ret;
		}

		#endregion Symbols

		#region System Texts
		public static byte[] CompileSystemTexts(int startAddress, SystemTextItem[] items)
		{
			try
			{
				RcpSystemTexts.CRcpSystemTextsDLL sysItems = new RcpSystemTexts.CRcpSystemTextsDLL(); 
				return sysItems.CompileSystemTexts(startAddress, items);
			}
			catch (Exception e)
			{
				Utilities.WriteLine(e.Message);
				return null;
			}
		}
		#endregion System Texts

		#region Fonts

		public static byte[] CompileFont(int startAddress, string fontName, byte[] fontSize, char[] charList)
		{
			try
			{
				return CRcpFontDLL.CompileFont(startAddress, fontName, fontSize, charList);
			}
			catch (Exception e)
			{
				Utilities.WriteLine(e.Message);
				return null;		
			}
		}

		#endregion Fonts


		private static byte[] CreateByteArray(UserSymbol[] usedUserSymbols)
		{
			int sizeOfData = 0;
			int sizeOfHeader = 0;
			// One extra byte per symbol holds its Index, so the total matches exactly what
			// CompileSymbols writes.
			int sizeOfPixel = usedUserSymbols.Length;	// Pixel der Symbole

			for (int i = 0; i < usedUserSymbols.Length; i ++)
			{
				sizeOfData += usedUserSymbols[i].BigImage.Length;	// Byte-Array
				sizeOfHeader += usedUserSymbols[i].SmallImage.Length;	// Byte-Array
			}

			return new byte[sizeOfData + sizeOfHeader + sizeOfPixel];
		}
	}
}
