using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Summary description for CRcpFontDLL.
	/// </summary>
	public class CRcpFontDLL
	{
		public CRcpFontDLL()
		{
		}

		//When no version info is available, _DLLVERSIONINFO.dwBuildNumber
		//isset to 0 by default. This can be used to check the availibility
		//of the DLL.
		public const uint DLL_VERSION = 0x1000;

		//DLL Errorcodes
		public const uint ERROR_DLL_NONE                    =   0;      // No error
		public const uint ERROR_DLL_GETLASTERROR            =   1;      // Error in GetLastError
		public const uint ERROR_DLL_ILLEGAL_PARAMETER       =   2;      // Illegal paramter in function call
		public const uint ERROR_DLL_EXCEPTION               =   3;      // An exception occured in the DLL function
		public const uint ERROR_DLL_FILE_NOT_FOUND          =   4;      // RCP-Plus executable not usable
		public const uint ERROR_DLL_OUT_OF_MEMORY           =   5;      // Not enough memory to perform the functionality.
		public const uint ERROR_DLL_FONT_EXCEEDS_MAX_WIDTH  =   6;      // some character used in a font has a width which exceeds the maximum text line width



		//Retrieve the version of the DLL.
		[DllImport("RcpFont.DLL", EntryPoint="DLLVersion", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern uint DLLVersion();

		//Analyse the error code..
		[DllImport("RcpFont.DLL", EntryPoint="GetError", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern uint GetLastError();

		//Analyse the error code..
		[DllImport("RcpFont.DLL", EntryPoint="GetErrorCode", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern uint GetLastErrorCode();

		/// <summary>
		/// No CharSet is given here, so the StringBuilder is marshalled as ANSI, unlike the other
		/// imports.
		/// </summary>
		[DllImport("RcpFont.DLL", EntryPoint="GetErrorStringEx")]
		public static extern uint GetLastErrorStringEx(
			StringBuilder			buffer,				//	Puffer, der den Text aufnimmt
			uint					buffersize);		//	 Größe des Puffers

		/// <summary>
		/// Returns a pointer to the image and a pointer to a 32-bit size. The caller copies the
		/// image out.
		/// </summary>
		[DllImport("RcpFont.DLL", EntryPoint="ConvertFont", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern uint _CompileFont(
			string charList, 
			ushort charListLength,
			uint startAddress,
			string fontName,
			byte[] fontSizes,
			out IntPtr image, 
			out IntPtr imageSize);

		/// <summary>
		/// A nonzero return code is taken as success here. A zero code, or a null image or size
		/// pointer, ends in the exception below.
		/// </summary>
		public static byte[] CompileFont(int startAddress, string fontName, byte[] fontSizes, char[] charList)
		{
			if (! CheckDllExist())
			{
				throw new DllNotFoundException("Die DLL RcpFont.DLL befindet sich nicht im System-Verzeichnis.");
			}
			// The length is cast to ushort, so lists longer than 65535 characters are truncated in
			// the count passed.
			string s = new string(charList);
			IntPtr image = IntPtr.Zero;
			IntPtr length = IntPtr.Zero;

			uint errCode = _CompileFont(s, (ushort) s.Length, (uint) startAddress, fontName, 
										fontSizes,  out image,  out length);
			if (errCode != 0)
			{
				if ((! length.Equals(IntPtr.Zero)) && (! image.Equals(IntPtr.Zero)))
				{
					int sz = Marshal.ReadInt32(length);
					// A size of zero returns null instead of an image.
					if (sz != 0)
					{
						byte[] b = new byte[sz];
						Marshal.Copy(image, b, 0, sz);
						return b;
					}
					else
					{
						//Wegen längerer Texte keine Skalierbarkeit gegeben; Pad
						//wird nicht angelegt.
						return null;
					}
				}
			}

			uint err = GetLastError();
			// The error text is limited to 1024 characters.
			StringBuilder sb = new StringBuilder(1024);
			GetLastErrorStringEx(sb, 1024);
			throw new ApplicationException(string.Format("CompileFont: {0}", sb));
		}

		/// <summary>
		/// True only for an exact DLL_VERSION match. Any exception, such as a missing DLL or entry
		/// point, counts as absent.
		/// </summary>
		public static bool CheckDllExist()
		{
			try 
			{
				if (DLLVersion() == DLL_VERSION)
				{
					return true;
				}
			} 
			catch (Exception ) {}
			return false;
		}

	}
}
