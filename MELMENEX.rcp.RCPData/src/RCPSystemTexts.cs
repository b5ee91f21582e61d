/*
 * Loads the localized system-text XML for a language the user picks, and keeps its header
 * settings, its text items and the characters of those texts in a shared character pool. The
 * constructor runs Init at once. Init asks IAskForLanguage until an installed language is chosen,
 * sets the thread culture, builds the culture-specific file name and parses Header, Item and
 * ItemInit elements. Compile passes the items to the native compiler only when the header marks
 * them as not part of the firmware.
 */
using System;
using System.Collections;
using System.Xml;
using System.Threading;
using System.Globalization;

using MELMENEX.rcp.RCPTypes;
using MELMENEX.pp.Utilities;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Summary description for RCPSystemTexts.
	/// </summary>
	[Serializable()]
	public class RCPSystemTexts
	{
		/// <summary>
		/// This stays true unless a Header sets IsFirmwarePart to false. While it is true, items
		/// are skipped on reading and Compile returns null.
		/// </summary>
		private bool isFirmwarePart = true;
		[ NonSerialized ]
		private IAskForLanguage askForLanguage;
		private RCPTextPool charPool;
		private RCPFont rcpFont;
		private string version;
		private string cultureName;
		private ArrayList textList;
		[ NonSerialized ]
		private XmlTextReader xmlReader = null;

		public RCPSystemTexts(IAskForLanguage askForLanguage)
		{
			this.askForLanguage = askForLanguage;
			Init();
		}
		#region API
		public uint CountOfDiffererentCharacters
		{
			get
			{
				return Convert.ToUInt32(CharPool.Count);
			}
		}

		/// <summary>
		/// The pool is created on first use, so it exists even when no resource file was found.
		/// </summary>
		public RCPTextPool CharPool
		{
			get
			{
				if (charPool == null)
				{
					charPool = new RCPTextPool();
				}
				return charPool;
			}
		}


		public SystemTextItem[] SystemTextItems
		{
			get
			{
				// A new array is built on each call, so adding to or replacing entries in it does
				// not change the stored list.
				return (SystemTextItem[]) TextList.ToArray(typeof(SystemTextItem));
			}
		}

		public RCPFont Font
		{
			get
			{
				if (rcpFont == null)
				{
					rcpFont = new RCPFont();
				}
				return rcpFont;
			}
		}



		public string Version
		{
			get
			{
				return version;
			}
		}

		public string CultureName
		{
			get
			{
				return cultureName;
			}
		}

		public bool IsFirmwarePart
		{
			get
			{
				return isFirmwarePart;
			}
		}

		/// <summary>
		/// Only the calling thread's culture is set. CultureName also feeds the file name that
		/// SystemResourceFile builds.
		/// </summary>
		public void InitCulture(string cultureName)
		{
			this.cultureName = cultureName;
			Thread t = Thread.CurrentThread;
			t.CurrentCulture = new CultureInfo(this.CultureName);
		}

		public byte[] Compile(int startAddress)
		{
			if (this.IsFirmwarePart)
			{
				return null;
			}
			return APICalls.CompileSystemTexts(startAddress, this.SystemTextItems);
		}

		public bool IsFontDefined()
		{
			RCPFont font = Font;
			// A font counts as defined when any of its three sizes is non-zero. When all are zero,
			// no characters enter the pool.
			for (int i = 0; i < font.sizes.Length; i++)
			{
				ushort s = font.sizes[i];
				if (s != 0)
				{
					return true;
				}
			}
			return false;
		}

		#endregion API

		#region Internal
		private ArrayList TextList
		{
			get
			{
				if (textList == null)
				{
					textList = new ArrayList();
				}
				return textList;
			}
		}

		private XmlTextReader XmlReader
		{
			get
			{
				if (xmlReader != null)
				{
					return xmlReader;
				}
				string str = SystemResourceFile;
				if (str == null)
				{
					return null;
				}
				xmlReader = new XmlTextReader(str);
				return xmlReader;
			}
		}

		private string SystemResourceFile
		{
			get
			{
				char[] c = new char[] {'.'};

				// A setting such as "texts.xml" with culture "de-DE" becomes
				// "<CurrentDir>/texts.de-DE.xml". The setting needs at least one dot, and anything
				// after a second dot is dropped. Null is returned when the setting is empty or the
				// file does not exist.
				string str = RCPInit.SystemResourceFile;
				if ((str == null) || (str.Length == 0))
				{
					return null;
				}
				string[] parts = str.Split(c);
				str = string.Format("{0}/{1}.{2}.{3}", Utilities.CurrentDir, parts[0], CultureName, parts[1]);
				if (System.IO.File.Exists(str))
				{
					return str;
				}
				return null;
			}
		}

		private void Init()
		{
			string language;
			language = askForLanguage.SelectLanguage();
			while(! askForLanguage.IsLanguageInstalled(language))
			{
				language = askForLanguage.SelectLanguage();
			}

			// The culture must be set before XmlReader is read, because the file name contains
			// CultureName.
			InitCulture(language);
			XmlTextReader r = XmlReader;
			if (r == null)
			{
				return;
			}
			try
			{
				r.MoveToContent();
				while (r.Read())
				{
					if (XmlReader.NodeType == XmlNodeType.Element)
					{
						if (r.Name.Equals("Header"))
						{
							ConsumeHeader(r);
						}
						else if ((r.Name.Equals("Item")) && (this.IsFirmwarePart == false))
						{
							// IsFirmwarePart and the font are checked per element, so items only
							// count when a Header setting them comes first. ItemInit elements add
							// their characters to the pool but are not kept in the list.
							TextList.Add(ConsumeTextItem(r));
						}
						else if ((r.Name.Equals("ItemInit")) && (this.IsFirmwarePart == false))
						{
							ConsumeTextItem(r);
						}
					}
					else if (XmlReader.NodeType == XmlNodeType.EndElement)
					{
						if (r.Name.Equals("SystemResource"))
						{
							break;
						}
					}
				} // End while()
			}
			finally
			{
				// The reader is closed even when parsing throws, for example from ConsumeTextItem
				// or AddToPool.
				r.Close();
			}
		}

		private void ConsumeHeader(XmlTextReader r)
		{
			while (r.Read())
			{
				if (r.NodeType == XmlNodeType.Element)
				{
					if (r.Name.Equals("Version"))
					{
						version = r.ReadString();
					}
					else if (r.Name.Equals("CultureName"))
					{
						// This overwrites the culture name the user chose, but the thread culture
						// set earlier stays unchanged.
						cultureName = r.ReadString();
					}
					else if (r.Name.Equals("IsFirmwarePart"))
					{
						isFirmwarePart = Convert.ToBoolean(r.ReadString());
					}
					else if (r.Name.Equals("Font"))
					{
						Font.name = r.ReadString();
					}
					else if (r.Name.Equals("Fontsize1"))
					{
						// Each size must parse as a byte from 0 to 255; otherwise Convert throws
						// and Init stops.
						Font.sizes[0] = Convert.ToByte(r.ReadString());
					}
					else if (r.Name.Equals("Fontsize2"))
					{
						Font.sizes[1] = Convert.ToByte(r.ReadString());
					}
					else if (r.Name.Equals("Fontsize3"))
					{
						Font.sizes[2] = Convert.ToByte(r.ReadString());
					}
				}
				else if (r.NodeType == XmlNodeType.EndElement)
				{
					if (r.Name.Equals("Header"))
					{
						break;
					}
				}
			} // End while()
		}

		private SystemTextItem ConsumeTextItem(XmlTextReader r)
		{
			SystemTextItem item = new SystemTextItem();

			while (r.Read())
			{
				if (r.NodeType == XmlNodeType.Element)
				{
					if (r.Name.Equals("ItemNb"))
					{
						item.number = Convert.ToInt32(r.ReadString());
					}
					else if (r.Name.Equals("Symbol"))
					{
						item.symbol = r.ReadString();
					}
					else if (r.Name.Equals("Text"))
					{
						item.text = r.ReadString();
					}
				}
				else if (r.NodeType == XmlNodeType.EndElement)
				{
					// Child elements are collected until the closing Item or ItemInit tag.
					// Reaching the end of the file first throws.
					if (r.Name.Equals("Item") || r.Name.Equals("ItemInit"))
					{
						AddToPool(item);
						return item;
					}
				}
			} // End while()
			throw new ApplicationException(string.Format("ConsumeTextItem(): Fehler beim Lesen der Datei {0}", SystemResourceFile));
		}

		private void AddToPool(SystemTextItem item)
		{
			if (! IsFontDefined())
			{
				return;
			}

			// When the pool refuses a character, the exception gives its 1-based position.
			// Characters added before it stay in the pool.
			char[] c = item.text.ToCharArray();
			for (int i = 0; i < c.Length; i++)
			{
				if (! CharPool.AddCharacter(c[i], false))
				{
					Utilities.WriteLine(string.Format("Das {0}-te Zeichen aus den System-Texten konnte nicht mehr in den Zeichen-Pool aufgenommen werden.", i + 1));
					throw new NotSupportedException(string.Format("Das {0}-te Zeichen aus den System-Texten konnte nicht mehr in den Zeichen-Pool aufgenommen werden.", i + 1));
				}
			}
		}
		#endregion Internal

		[ Serializable () ]
		public class RCPFont
		{
			public string name;
			public byte[] sizes = new byte[3];

			public RCPFont()
			{
			}
		}
	}
}
