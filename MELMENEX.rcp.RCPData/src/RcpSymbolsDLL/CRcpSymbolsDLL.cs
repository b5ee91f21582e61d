/*
 * Wraps the native RcpSym.DLL. Each public operation first checks the DLL version, then selects
 * the language of the current UI culture, makes the export path end in a backslash and calls a
 * native conversion. For symbol management the library calls back into two static methods. So the
 * input symbols and the result lists live in static fields: SymbolManagement fills them before
 * ConvertSymbols runs and reads them after it returns. These fields are static, so every instance
 * and every call works on the same set.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
using System.Text;
using MELMENEX.rcp.RCPTypes ;

namespace RcpSymbolsDLL
{
	public class CRcpSymbolsDLL
	{
		///
		///Einige Konstanten bzw. Variablen und Funktionsdeklarationen
		///

		public const uint DLL_VERSION					= 0x1003;
		public const uint ERROR_DLL_NONE				= 0;
		public const uint ERROR_DLL_GETLASTERROR		= 1;
		public const uint ERROR_DLL_ILLEGAL_PARAMETER	= 2;
		public const uint ERROR_DLL_EXCEPTION			= 3;
		public const uint ERROR_DLL_FILE_NOT_FOUND		= 4;
		public const uint ERROR_DLL_OUT_OF_MEMORY		= 5;
		public const uint ERROR_DLL_FONT_EXCEEDS_MAX_WIDTH = 6;
		public const uint ERROR_DLL_USER_ABORT = 7;
		public const uint ERROR_DLL_UNABLE_TO_EXPORT_FILE = 8;

		///
		///Übergabewert m_UserSymbols ist globale Variable, weil der Funktionszeiger auf CallBack
		///an die DLL weitergegeben wird. CallBack ist eine statische Methode! Somit findet der Aufruf
		///ausserhalb dieser Instanz statt -> kein direkter Übergabewert möglich
		///
		private static UserSymbol[] m_UserSymbols;
		private static string m_ExportPath;
		private static System.Collections.ArrayList m_ImportedSymbols;
		private static System.Collections.ArrayList m_DeletedSymbols;
		/// <summary>
		/// Read from the DLL in the constructor when the version check passes, and stays 0
		/// otherwise.
		/// </summary>
		private static uint m_MaxPath = 0;

		/// <summary>
		/// Signatures the native library invokes: CallBack asks for the symbol at a position, and
		/// CallBack2 reports each position back with a deleted flag and a file name buffer.
		/// </summary>
		public delegate bool CallBack(int nIndex, out int hPreviewBitmap, IntPtr FileName, int nFileNameMaxBufferSize);
		public delegate bool CallBack2(int nIndex, int bDeleted, IntPtr FileName, int nFileNameMaxBufferSize);

		[DllImport("RcpSym.DLL", CharSet=CharSet.Unicode)] public static extern uint DLLVersion();
		[DllImport("RcpSym.DLL", CharSet=CharSet.Unicode)] public static extern uint QueryMaxPath();
		[DllImport("RcpSym.DLL", EntryPoint="GetError", CharSet=CharSet.Unicode)] public static extern uint GetLastError();
		[DllImport("RcpSym.DLL", EntryPoint="GetErrorCode", CharSet=CharSet.Unicode)] public static extern uint GetLastErrorCode();
		[DllImport("RcpSym.DLL", EntryPoint="GetErrorStringEx")] public static extern uint GetLastErrorStringEx(
					StringBuilder buffer, uint buffersize);

		[DllImport("RcpSym.DLL", CharSet=CharSet.Unicode)] 
		public static extern bool ConvertSymbols(int maxSymbolCount, 
										   [MarshalAs(UnmanagedType.LPWStr)]String sPathBuffer, 
										   CallBack callback,
										   CallBack2 callback2);
		
		///
		///Methode übergibt den Pfad der Bilder zur Konvertierung an die "RcpSym.DLL".
		///
		[DllImport("RcpSym.DLL", CharSet=CharSet.Unicode)] 
		public static extern bool ConvertScreenSaver(
			[MarshalAs(UnmanagedType.LPWStr)]String sPathBuffer);


		[DllImport("RcpSym.DLL", EntryPoint="SelectLanguage", CharSet=CharSet.Unicode)] 
		public static extern bool _SelectLanguage([MarshalAs(UnmanagedType.LPWStr)]String sLanguage);


		///
		///Konstruktor
		///
		public CRcpSymbolsDLL()
		{
			if (CheckDllExist())
			{
				m_MaxPath					= QueryMaxPath();
			}
		}

		public bool SelectLanguage(string sLanguage)
		{
			if (! CheckDllExist())
			{
				return false;
			}

			return _SelectLanguage(sLanguage);
		}

		public bool PictureManagement(string sExportPath)
		{
			if (! CheckDllExist())
			{
				return false;
			}

			bool bRetVal = SelectLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);

			m_ExportPath				= sExportPath;

			// Appended so the path handed to the DLL always ends in a backslash, for example
			// "C:\out" becomes "C:\out\".
			if (!m_ExportPath.EndsWith("\\"))
				m_ExportPath += "\\";
			
			bRetVal = ConvertScreenSaver(m_ExportPath);

			return bRetVal;
		}

		public bool SymbolManagement(int maxSymbolCount, string sExportPath, UserSymbol[] userSymbols,
									 out string[] importedSymbols, out string[] deletedSymbols)
		{
			importedSymbols				= null;
			deletedSymbols				= null;

			if (! CheckDllExist())
			{
				return false;
			}

			// Must be set before ConvertSymbols, because the static callbacks read these fields
			// while the native call is running.
			m_UserSymbols				= userSymbols;
			m_ImportedSymbols			= new System.Collections.ArrayList();
			m_DeletedSymbols			= new System.Collections.ArrayList();

			bool bRetVal;

			// The delegates stay referenced by these locals for as long as ConvertSymbols is
			// running.
			CallBack	cb				= new CallBack(QueryUserSymbol);
			CallBack2	cb2				= new CallBack2(UpdateAndInsertUserSymbol);

			bRetVal = SelectLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);

			m_ExportPath				= sExportPath;

			if (!m_ExportPath.EndsWith("\\"))
				m_ExportPath += "\\";
			
			bRetVal = ConvertSymbols(maxSymbolCount,
											m_ExportPath, cb, cb2);

			// The out arrays stay null when the conversion reports failure.
			if (bRetVal)
			{
				importedSymbols = (string[])m_ImportedSymbols.ToArray(typeof(string));
				deletedSymbols	= (string[])m_DeletedSymbols.ToArray(typeof(string));
			}

			return bRetVal;
		}

		/// <summary>
		/// Returns true only when the loaded version equals DLL_VERSION. Otherwise it throws
		/// DllNotFoundException, both when loading fails and when the version differs. The message
		/// is German under de-DE and English for any other culture.
		/// </summary>
		public static bool CheckDllExist()
		{
			try
			{
				if (DLLVersion() == DLL_VERSION)
					return true;
			}
			catch (Exception)
			{
				if (Thread.CurrentThread.CurrentUICulture.Name == "de-DE")
					throw new DllNotFoundException("Die Datei RcpSym.Dll wurde nicht gefunden.");
				else
					throw new DllNotFoundException("Unable to load the file RcpSym.Dll .");
			}

			if (Thread.CurrentThread.CurrentUICulture.Name == "de-DE")
				throw new DllNotFoundException("Die Datei RcpSym.Dll hat eine falsche Versionsnummer.");
			else
				throw new DllNotFoundException("The file RcpSym.Dll has a wrong version!");
		}
		///
		///Rückmeldung der DLL: neue Symbole werden als importiert, gelöschte Symbole
		///als gelöscht vermerkt.
		///
		public static bool UpdateAndInsertUserSymbol(int nIndex, int bDeleted, IntPtr lpFileName, int nFileNameMaxBufferSize)
		{
			if (lpFileName == IntPtr.Zero)
			{
				throw new ApplicationException(string.Format("UpdateAndInsertUserSymbol: Null Pointer übergeben!"));
			}

			// Position nIndex maps to m_UserSymbols[nIndex + 1], so slot 0 is never used. A mapped
			// slot past the end of the array means a symbol the DLL added; with 5 entries, nIndex
			// 4 gives slot 5 and counts as imported.
			if (nIndex+1 > (m_UserSymbols.GetLength(0)-1))
			{
				string FileName;
				FileName				= Marshal.PtrToStringUni(lpFileName);

				m_ImportedSymbols.Add(FileName);
			}
			else
			{
				// An existing symbol is recorded only when it is flagged as deleted, and then by
				// its stored file name rather than by the buffer's contents.
				if (bDeleted != 0)
				{
					UserSymbol			sUserSymbol;
					sUserSymbol			= m_UserSymbols[nIndex+1];

					m_DeletedSymbols.Add(sUserSymbol.FileName);
				}
			}

			return true;
		}

		
		///
		///Überträgt den Namen und den PreviewBitmap ausgesuchter Userpixel an den Export.
		///Returnvalue false wenn keine weiteren Userpixel zu exportieren sind.
		///
		public static bool QueryUserSymbol(int nIndex, out int hPreviewBitmap, IntPtr lpFileName, int nFileNameMaxBufferSize)
		{
			if (lpFileName == IntPtr.Zero)
			{
				throw new ApplicationException(string.Format("QueryUserSymbol: Null Pointer übergeben!"));
			}

			// Uses the same nIndex + 1 mapping as the update callback; returning false with a zero
			// handle ends the query, so with 5 entries it stops at nIndex 4.
			if (nIndex+1 > (m_UserSymbols.GetLength(0)-1))
			{
				hPreviewBitmap		= 0;
				return(false);
			}

			UserSymbol			sUserSymbol;
			sUserSymbol			= (UserSymbol)m_UserSymbols.GetValue(nIndex+1);

			string FileName;
			FileName			= sUserSymbol.FileName;

			// The GDI bitmap handle outlives the disposed managed copy and is passed to the
			// library as an int.
			System.Drawing.Bitmap bm = new System.Drawing.Bitmap(sUserSymbol.PreviewImage);

			IntPtr Ptr			= bm.GetHbitmap();
			bm.Dispose();

			hPreviewBitmap		= Ptr.ToInt32();
			
			// Checked in characters, with the terminating zero, before anything is written into
			// the library's buffer.
			if (FileName.Length >= nFileNameMaxBufferSize)
			{
				throw new ApplicationException("QueryUserSymbol: Maximale Pfadlänge in Element überschritten!");
			}

			// Copies the characters and the terminating zero.
			Marshal.Copy((FileName + '\0').ToCharArray(), 0, lpFileName, FileName.Length + 1);
			
			return true;
		}

	}
}
