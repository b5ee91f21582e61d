// Stands in for the host engineering tool (ETS or the action-mode host): its project, kept in a
// small XML file instead of the tool's database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace HostStandIn
{
	public class MainGroupData
	{
		public int Id;
		public short Address;
		public string Name;
		public List<MiddleGroupData> MiddleGroups = new List<MiddleGroupData>();
	}

	public class MiddleGroupData
	{
		public int Id;
		public short Address;
		public string Name;
		public List<SubGroupData> SubGroups = new List<SubGroupData>();
	}

	public class SubGroupData
	{
		public string Id;
		/// <summary>The address within its middle group (0..255).</summary>
		public short Address;
		public string Name;
		/// <summary>The object size (ObjectSize code) of links of other devices; -1 for none.</summary>
		public short Size = -1;
		public bool Central;
	}

	public class CommObjectData
	{
		public int Id;
		public short Number;
		public string Name;
		public string Function;
		/// <summary>ObjectSize name, e.g. OneBit.</summary>
		public string Size;
		/// <summary>C communication, R read, W write, T transmit, U update.</summary>
		public string Flags;
	}

	/// <summary>A link: in GA mode object id and sub group id; in action mode action id and object name.</summary>
	public class LinkData
	{
		public string Object;
		public string Target;
		public bool Send;
		/// <summary>Acknowledge flag (GA mode) or group speaker (action mode).</summary>
		public bool Acknowledge;
	}

	public class FunctionData
	{
		public string Name;
		public int Number;
		public bool Central;
	}

	public class ActionData
	{
		public Guid Id;
		public string Name;
		public int GroupAddress;
		/// <summary>Action type code (PDBEnums.ObjectType name or number).</summary>
		public string Type;
		public string Function;
		public bool Central;
	}

	/// <summary>
	/// The host's project: device, group tree or actions, links, parameters and the plug-in's blob.
	/// </summary>
	public class ProjectFile
	{
		public const string ActionMode = "POWERPRO_40";

		/// <summary>The comment at the top of a written file.</summary>
		private const string Comment = @"
  Stands in for the host engineering tool's project: read by stubs/Host at the start, written back when
  the plug-in's window closes. Host = ETS3 PROFESSIONAL / ETS2V13 (group addresses) or POWERPRO_40
  (actions). Device and OtherDevice: physical addresses a.l.d (SetPhysAddr refuses an OtherDevice's).
  Medium: TP, PL or RF. Group addresses: MainGroup/MiddleGroup/SubGroup with ids (Size = ObjectSize code
  of links of other devices, -1 none), CommObject (Size = ObjectSize name, Flags CRWTU),
  Link Object=id SubGroup=id. Actions: Function, Action (Id = the host's guid, Type = action type),
  Link Action=guid Object=name of the host device's object. Blob: the plug-in's saved project (base64).
";

		public string Host;
		public string Name = "";
		public int Language = 1033;
		public string ArticleNumber = "";
		public string Room = "";
		public int Device;
		public int Domain;
		public int Level = 3;
		public string Medium = "TP";
		public string InstallationPlace = "";
		public string RoomView = "RA";
		public List<int> OtherDevices = new List<int>();
		public List<MainGroupData> MainGroups = new List<MainGroupData>();
		public List<CommObjectData> CommObjects = new List<CommObjectData>();
		public List<FunctionData> Functions = new List<FunctionData>();
		public List<ActionData> Actions = new List<ActionData>();
		public List<LinkData> Links = new List<LinkData>();
		public List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();
		public byte[] Blob;

		public bool IsActionMode
		{
			get { return Host == ActionMode; }
		}

		public static ProjectFile Load(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			XmlElement root = doc.DocumentElement;
			ProjectFile p = new ProjectFile();
			p.Host = root.GetAttribute("Host");
			p.Name = root.GetAttribute("Name");
			p.Language = Int(root, "Language", 1033);
			p.ArticleNumber = root.GetAttribute("ArticleNumber");
			p.Room = root.GetAttribute("Room");
			p.Device = ParsePhysAddr(root.GetAttribute("Device"));
			p.Domain = Int(root, "Domain", 0);
			p.Level = Int(root, "Level", 3);
			p.Medium = Attr(root, "Medium", "TP");
			p.InstallationPlace = root.GetAttribute("InstallationPlace");
			p.RoomView = Attr(root, "RoomView", "RA");
			foreach (XmlElement e in root.SelectNodes("OtherDevice"))
			{
				p.OtherDevices.Add(ParsePhysAddr(e.GetAttribute("Address")));
			}
			foreach (XmlElement m in root.SelectNodes("MainGroup"))
			{
				MainGroupData main = new MainGroupData { Id = Int(m, "Id", 0), Address = (short)Int(m, "Address", 0), Name = m.GetAttribute("Name") };
				foreach (XmlElement d in m.SelectNodes("MiddleGroup"))
				{
					MiddleGroupData middle = new MiddleGroupData { Id = Int(d, "Id", 0), Address = (short)Int(d, "Address", 0), Name = d.GetAttribute("Name") };
					foreach (XmlElement s in d.SelectNodes("SubGroup"))
					{
						middle.SubGroups.Add(new SubGroupData { Id = s.GetAttribute("Id"), Address = (short)Int(s, "Address", 0),
							Name = s.GetAttribute("Name"), Size = (short)Int(s, "Size", -1), Central = Int(s, "Central", 0) != 0 });
					}
					main.MiddleGroups.Add(middle);
				}
				p.MainGroups.Add(main);
			}
			foreach (XmlElement o in root.SelectNodes("CommObject"))
			{
				p.CommObjects.Add(new CommObjectData { Id = Int(o, "Id", 0), Number = (short)Int(o, "Number", 0), Name = o.GetAttribute("Name"),
					Function = o.GetAttribute("Function"), Size = Attr(o, "Size", "OneBit"), Flags = o.GetAttribute("Flags") });
			}
			foreach (XmlElement f in root.SelectNodes("Function"))
			{
				p.Functions.Add(new FunctionData { Name = f.GetAttribute("Name"), Number = Int(f, "Number", 0), Central = Int(f, "Central", 0) != 0 });
			}
			foreach (XmlElement a in root.SelectNodes("Action"))
			{
				p.Actions.Add(new ActionData { Id = a.HasAttribute("Id") ? new Guid(a.GetAttribute("Id")) : Guid.NewGuid(), Name = a.GetAttribute("Name"),
					GroupAddress = ParseGroupAddress(a.GetAttribute("GroupAddress")), Type = Attr(a, "Type", "NoSymbol"),
					Function = a.GetAttribute("Function"), Central = Int(a, "Central", 0) != 0 });
			}
			foreach (XmlElement l in root.SelectNodes("Link"))
			{
				p.Links.Add(new LinkData { Object = l.GetAttribute("Object"), Target = l.HasAttribute("Action") ? l.GetAttribute("Action") : l.GetAttribute("SubGroup"),
					Send = Int(l, "Send", 0) != 0, Acknowledge = Int(l, p.IsActionMode ? "GroupSpeaker" : "Acknowledge", 0) != 0 });
			}
			foreach (XmlElement e in root.SelectNodes("Parameter"))
			{
				p.Parameters.Add(new KeyValuePair<string, string>(e.GetAttribute("Name"), e.GetAttribute("Value")));
			}
			XmlNode blob = root.SelectSingleNode("Blob");
			if (blob != null && blob.InnerText.Trim().Length > 0)
			{
				p.Blob = Convert.FromBase64String(blob.InnerText.Trim());
			}
			return p;
		}

		public void Save(string path)
		{
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "  ", CloseOutput = false };
			using (StreamWriter file = new StreamWriter(path, false, new UTF8Encoding(false)))
			using (XmlWriter w = XmlWriter.Create(file, settings))
			{
				w.WriteStartDocument();
				w.WriteComment(Comment);
				w.WriteStartElement("HostProject");
				w.WriteAttributeString("Host", Host);
				w.WriteAttributeString("Name", Name);
				w.WriteAttributeString("Language", Str(Language));
				w.WriteAttributeString("ArticleNumber", ArticleNumber);
				w.WriteAttributeString("Room", Room);
				w.WriteAttributeString("Device", FormatPhysAddr(Device));
				w.WriteAttributeString("Domain", Str(Domain));
				w.WriteAttributeString("Level", Str(Level));
				w.WriteAttributeString("Medium", Medium);
				w.WriteAttributeString("InstallationPlace", InstallationPlace);
				if (IsActionMode)
				{
					w.WriteAttributeString("RoomView", RoomView);
				}
				foreach (int other in OtherDevices)
				{
					Element(w, "OtherDevice", "Address", FormatPhysAddr(other));
				}
				foreach (MainGroupData main in MainGroups)
				{
					w.WriteStartElement("MainGroup");
					Attributes(w, "Id", Str(main.Id), "Address", Str(main.Address), "Name", main.Name);
					foreach (MiddleGroupData middle in main.MiddleGroups)
					{
						w.WriteStartElement("MiddleGroup");
						Attributes(w, "Id", Str(middle.Id), "Address", Str(middle.Address), "Name", middle.Name);
						foreach (SubGroupData sub in middle.SubGroups)
						{
							Element(w, "SubGroup", "Id", sub.Id, "Address", Str(sub.Address), "Name", sub.Name, "Size", Str(sub.Size), "Central", Bit(sub.Central));
						}
						w.WriteEndElement();
					}
					w.WriteEndElement();
				}
				foreach (CommObjectData o in CommObjects)
				{
					Element(w, "CommObject", "Id", Str(o.Id), "Number", Str(o.Number), "Name", o.Name, "Function", o.Function, "Size", o.Size, "Flags", o.Flags);
				}
				foreach (FunctionData f in Functions)
				{
					Element(w, "Function", "Name", f.Name, "Number", Str(f.Number), "Central", Bit(f.Central));
				}
				foreach (ActionData a in Actions)
				{
					Element(w, "Action", "Id", a.Id.ToString("B"), "Name", a.Name, "GroupAddress", FormatGroupAddress(a.GroupAddress, Level),
						"Type", a.Type, "Function", a.Function, "Central", Bit(a.Central));
				}
				foreach (LinkData l in Links)
				{
					if (IsActionMode)
					{
						Element(w, "Link", "Action", l.Target, "Object", l.Object, "Send", Bit(l.Send), "GroupSpeaker", Bit(l.Acknowledge));
					}
					else
					{
						Element(w, "Link", "Object", l.Object, "SubGroup", l.Target, "Send", Bit(l.Send), "Acknowledge", Bit(l.Acknowledge));
					}
				}
				foreach (KeyValuePair<string, string> parameter in Parameters)
				{
					Element(w, "Parameter", "Name", parameter.Key, "Value", parameter.Value);
				}
				w.WriteElementString("Blob", Blob == null ? "" : Convert.ToBase64String(Blob));
				w.WriteEndElement();
				w.WriteEndDocument();
				w.Flush();
				file.WriteLine();
			}
		}

		/// <summary>"area.line.device" (4, 4, 8 bits) to a number.</summary>
		public static int ParsePhysAddr(string text)
		{
			string[] parts = text.Split('.');
			return (int.Parse(parts[0]) << 12) | (int.Parse(parts[1]) << 8) | int.Parse(parts[2]);
		}

		public static string FormatPhysAddr(int address)
		{
			return string.Format("{0}.{1}.{2}", (address >> 12) & 0xF, (address >> 8) & 0xF, address & 0xFF);
		}

		/// <summary>"main/middle/sub" (5, 3, 8 bits) or "main/sub" (5, 11 bits) to a number.</summary>
		public static int ParseGroupAddress(string text)
		{
			string[] parts = text.Split('/');
			if (parts.Length == 2)
			{
				return (int.Parse(parts[0]) << 11) | int.Parse(parts[1]);
			}
			return (int.Parse(parts[0]) << 11) | (int.Parse(parts[1]) << 8) | int.Parse(parts[2]);
		}

		public static string FormatGroupAddress(int address, int level)
		{
			if (level == 2)
			{
				return string.Format("{0}/{1}", address >> 11, address & 0x7FF);
			}
			return string.Format("{0}/{1}/{2}", address >> 11, (address >> 8) & 0x7, address & 0xFF);
		}

		private static string Attr(XmlElement e, string name, string fallback)
		{
			return e.HasAttribute(name) ? e.GetAttribute(name) : fallback;
		}

		private static int Int(XmlElement e, string name, int fallback)
		{
			return e.HasAttribute(name) ? int.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture) : fallback;
		}

		private static string Str(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		private static string Bit(bool value)
		{
			return value ? "1" : "0";
		}

		private static void Attributes(XmlWriter w, params string[] namesAndValues)
		{
			for (int i = 0; i < namesAndValues.Length; i += 2)
			{
				w.WriteAttributeString(namesAndValues[i], namesAndValues[i + 1] ?? "");
			}
		}

		private static void Element(XmlWriter w, string name, params string[] namesAndValues)
		{
			w.WriteStartElement(name);
			Attributes(w, namesAndValues);
			w.WriteEndElement();
		}
	}
}
