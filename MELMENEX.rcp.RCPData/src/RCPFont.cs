using System;

using MELMENEX.rcp.RCPTypes;
using MELMENEX.pp.Utilities;


namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Summary description for RcpFont.
	/// </summary>
	[ Serializable () ]
	public class RCPFont
	{
		#region Fields
		/// <summary>
		/// Shares the same RCPTextPool instance as the system texts, so characters added here
		/// reduce the system texts' free space too.
		/// </summary>
		private RCPSystemTexts rcpSystemTexts;
		private RCPTextPool charPool;
		#endregion Fields

		public RCPFont(RCPSystemTexts rcpSystemTexts)
		{
			this.rcpSystemTexts = rcpSystemTexts;
			charPool = rcpSystemTexts.CharPool;
		}

		#region Events
		public event ChangedEventHandler Changed;
		#endregion Events

		protected virtual void OnChanged(EventArgs e)
		{
			if(Changed != null)
			{
				Changed(this, e);
			}
		}


		/// <summary>
		/// For example, a maximum of 256 with 200 characters in the pool leaves 56.
		/// </summary>
		public uint FreeNumberOfCharacters
		{
			get
			{
				return RCPInit.MaximumOfCharacters - CharPool.Count;
			}
		}

		/// <summary>
		/// Fügt ein Zeichen in den Pool ein. Fehler werden als false zurückgemeldet, z.B. 
		/// falls der Pool keinen freien Platz ("Record") hat.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public bool AddCharacter(char c)
		{
			// Adds the character as projected, unlike the system texts, which pass false. Changed
			// is raised only on success.
			if (CharPool.AddCharacter(c, true))
			{
				this.OnChanged(EventArgs.Empty);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Raises Changed even if the character was not in the pool.
		/// </summary>
		public void RemoveCharacter(char c)
		{
			CharPool.RemoveProjectedCharacter(c);
			this.OnChanged(EventArgs.Empty);
		}

		public void RemoveProjectedCharacters()
		{
			CharPool.RemoveProjectedCharacters();
			this.OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Entfernt die Zeichen des Strings im CharPool.
		/// Anmerkung: Es wird nicht auf die erforderliche Fontgröße im Frame geachtet, 
		/// da das Löschen von Zeichen ein Frame in der Fontgröße verkleinern würde. Ich gehe 
		/// erst einmal davon aus, das die Maskensoftware mit zu großen Frames verarbeitet 
		/// werden kann.
		/// </summary>
		/// <param name="s"></param>
		public void RemoveString(string s)
		{
			// Null or empty input raises no Changed event.
			if ((s == null) || (s.Length == 0))
			{
				return;
			}

			char[] c = s.ToCharArray();
			foreach(char cc in c)
			{
				CharPool.RemoveProjectedCharacter(cc);
			}
			this.OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Trägt den übergebenen String in den CharPool ein.
		/// Anmerkung: Es wird nicht auf die erforderliche Fontgröße im Frame geachtet, 
		/// da das Löschen von Zeichen ein Frame in der Fontgröße verkleinern würde. Ich gehe 
		/// erst einmal davon aus, das die Maskensoftware mit zu großen Frames verarbeitet 
		/// werden kann.
		/// </summary>
		/// <param name="s"></param>
		public bool AddString(string s)
		{
			// Null or empty input counts as success without raising Changed.
			if ((s == null) || (s.Length == 0))
			{
				return true;
			}

			char[] c = s.ToCharArray();
			for (int i = 0; i < c.Length; i ++)
			{
				char cc = c[i];
				if (! CharPool.AddCharacter(cc, true))
				{
					//Fehler: Wieder zurückrollen
					for (int k = 0; k < i; k ++)
					{
					// Removes only c[0..i-1], because c[i] was refused. No Changed event is raised
					// on failure.
					CharPool.RemoveProjectedCharacter(c[k]);
					}
					return false;
				}
			}
			this.OnChanged(EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Returns a byte array containing all given information as an Info frame. The Info
		/// frame will be referenced in the project description of the mask.
		/// </summary>
		/// <returns></returns>
		public byte[] Compile(int startAddress)
		{
			// Returns null when no font size is set. A DLL failure also yields null, through
			// APICalls.
			if (! rcpSystemTexts.IsFontDefined())
			{
				return null;
			}
			RCPSystemTexts.RCPFont font = rcpSystemTexts.Font;
			return APICalls.CompileFont(startAddress, font.name, font.sizes, CharPool.CharList);
		}


		#region Internal
		private RCPTextPool CharPool
		{
			get
			{
				return charPool;
			}
		}

		#endregion Internal
	}
}
