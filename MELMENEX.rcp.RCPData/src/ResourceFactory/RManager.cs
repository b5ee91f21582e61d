using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace ResourceFactory
{
	/// <summary>
	/// The program's UI texts. A key is "&lt;id&gt;_#&lt;German text&gt;": German (1031) is the part after
	/// "_#", English (1033) comes from the resource RManager.1033.txt (key, TAB, text a line) and falls
	/// back to the German text. "{n}" becomes a new line.
	/// </summary>
	public static class RManager
	{
		private static Hashtable english;

		public static string GetString(string key)
		{
			int german = key.IndexOf("_#");
			string text = german < 0 ? key : key.Substring(german + 2);
			if (Thread.CurrentThread.CurrentUICulture.LCID == 1033 && English.ContainsKey(key))
			{
				text = (string)English[key];
			}
			return text.Replace("{n}", Environment.NewLine);
		}

		private static Hashtable English
		{
			get
			{
				if (english == null)
				{
					Hashtable texts = new Hashtable();
					using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ResourceFactory.RManager.1033.txt"))
					using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
					{
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
							{
								texts[line.Substring(0, tab)] = line.Substring(tab + 1);
							}
						}
					}
					english = texts;
				}
				return english;
			}
		}
	}
}
