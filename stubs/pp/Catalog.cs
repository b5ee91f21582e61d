// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using MELMENEX.pp.PDBEnums;

namespace MELMENEX.pp.BLogic
{
	/// <summary>One catalogue file (a device family).</summary>
	public class ProductAsm : IProductAsm
	{
		internal ProductAsm(string dbName, int family) { DBName = dbName; Family = family; }
		/// <summary>File name of the catalogue, relative to the catalogue folder.</summary>
		public string DBName { get; private set; }
		/// <summary>The device code the family is for.</summary>
		public int Family { get; private set; }
	}

	public class ProductAssemblies : IProductAssemblies
	{
		internal readonly List<ProductAsm> Items = new List<ProductAsm>();
		public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
	}

	/// <summary>Reads the product catalogue: one XML file per device family in Products/RCP.
	/// &lt;Family Code&gt; holds &lt;Application&gt; templates (parameters, objects) and &lt;Device&gt;s
	/// with &lt;Parameter&gt;s and &lt;Channel&gt;s (nested channels are sub-channels).</summary>
	internal static class Catalog
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>The program passes a Windows-style path, on Mono without its leading '/';
		/// this finds the file anyway, falling back to Products/RCP beside this library.</summary>
		internal static string Resolve(string path)
		{
			if (string.IsNullOrEmpty(path)) return path;
			string p = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
			if (File.Exists(p) || Directory.Exists(p)) return p;
			string rooted = Path.DirectorySeparatorChar + p;
			if (!Path.IsPathRooted(p) && (File.Exists(rooted) || Directory.Exists(rooted))) return rooted;
			string local = Path.Combine(Utilities.Utilities.CurrentDir, "Products", "RCP");
			string name = Path.GetFileName(p.TrimEnd(Path.DirectorySeparatorChar));
			return p.EndsWith(Path.DirectorySeparatorChar.ToString()) ? local : Path.Combine(local, name);
		}

		internal static ProductAssemblies ProductAssemblies(string path)
		{
			ProductAssemblies result = new ProductAssemblies();
			string dir = Resolve(path);
			if (!Directory.Exists(dir)) return result;
			foreach (string file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f))
			{
				using (XmlReader reader = XmlReader.Create(file))
				{
					reader.MoveToContent();
					if (reader.Name == "Family")
						result.Items.Add(new ProductAsm(Path.GetFileName(file), int.Parse(reader.GetAttribute("Code"), Inv)));
				}
			}
			return result;
		}

		/// <summary>Builds the devices of the catalogue file into the given room.</summary>
		internal static DevicesList LoadDevices(string file, Room room)
		{
			DevicesList devices = new DevicesList();
			if (string.IsNullOrEmpty(file)) return devices;
			XmlDocument doc = new XmlDocument();
			doc.Load(Resolve(file));
			XmlElement family = doc.DocumentElement;
			string code = family.GetAttribute("Code");
			Dictionary<string, PDApplication> apps = new Dictionary<string, PDApplication>();
			foreach (XmlElement a in family.SelectNodes("Application"))
				apps[a.GetAttribute("Id")] = ReadApplication(a, code);
			int order = 0, channelNumber = 0;
			foreach (XmlElement d in family.SelectNodes("Device"))
			{
				Product product = new Product(d.GetAttribute("Product"), Enum<ProductType>(d, "Type", ProductType.SimpleDevice), Enum<Status>(d, "Status", Status.Released));
				Device device = new Device(room.Database, room, d.GetAttribute("Name"), product, ++order, Int(d, "MaxLinks", 255));
				foreach (ParamDef p in ReadParameters(d))
					((ParametersList)device.Parameters).Add(new Parameter(p, null, device, device));
				ReadChannels(d, device, null, apps, code + "/" + device.TextItem, device.ChannelList, ref channelNumber);
				devices.Add(device);
			}
			return devices;
		}

		/// <summary>Channels are numbered through the whole family (the program keeps renamed channel
		/// names by that number); the catalogue name is the channel's text item.</summary>
		static void ReadChannels(XmlElement parent, Device device, Channel parentChannel, Dictionary<string, PDApplication> apps, string idPath, ChannelsList into, ref int number)
		{
			foreach (XmlElement c in parent.SelectNodes("Channel"))
			{
				for (int n = 1; n <= Int(c, "Repeat", 1); n++)
				{
					number++;
					string name = c.GetAttribute("Name").Replace("{n}", n.ToString(Inv));
					PDApplication[] choices = c.GetAttribute("Apps").Split(',').Select(s => apps[s.Trim()]).ToArray();
					Channel channel = new Channel(device, parentChannel, name, number, name,
						c.GetAttribute("Visible") != "0", Id(idPath + "/" + name), choices);
					into.Add(channel);
					ReadChannels(c, device, channel, apps, idPath + "/" + name, channel.ChannelList, ref number);
				}
			}
		}

		static PDApplication ReadApplication(XmlElement a, string code)
		{
			PDApplication app = new PDApplication(Id(code + "/app/" + a.GetAttribute("Id")), a.GetAttribute("Name"),
				Enum<AppType>(a, "Type", AppType.Standard), Enum<Status>(a, "Status", Status.Released));
			app.Parameters.AddRange(ReadParameters(a));
			foreach (XmlElement o in a.SelectNodes("Object"))
			{
				for (int n = 1; n <= Int(o, "Repeat", 1); n++)
				{
					ObjDef def = new ObjDef
					{
						Name = o.GetAttribute("Name").Replace("{n}", n.ToString(Inv)),
						Type = Enum<ObjectType>(o, "Type", ObjectType.Unknown),
						Size = Enum<ObjectSize>(o, "Size", ObjectSize.Unknown),
						Flags = o.GetAttribute("Flags"),
						Single = o.GetAttribute("Single") == "1"
					};
					string visibleIf = o.GetAttribute("VisibleIf");
					if (visibleIf.Length > 0)
					{
						def.VisibleIfParameter = visibleIf.Split('=')[0];
						def.VisibleIfValue = long.Parse(visibleIf.Split('=')[1], Inv);
					}
					app.Objects.Add(def);
				}
			}
			return app;
		}

		/// <summary>The &lt;Parameter&gt; children of an element; Repeat="n" copies one, putting the
		/// copy's number in place of {n} in its name, text and default. The copies share the
		/// definitions of their sub-parameters, so those match from copy to copy.</summary>
		static List<ParamDef> ReadParameters(XmlElement parent)
		{
			List<ParamDef> list = new List<ParamDef>();
			foreach (XmlElement p in parent.SelectNodes("Parameter"))
			{
				List<ParamDef> children = ReadParameters(p);
				for (int n = 1; n <= Int(p, "Repeat", 1); n++)
				{
					list.Add(ReadParameter(p, n.ToString(Inv), list.Count));
					list[list.Count - 1].Children.AddRange(children);
				}
			}
			return list;
		}

		static ParamDef ReadParameter(XmlElement p, string n, int displayOrder)
		{
			ParamDef def = new ParamDef
			{
				Name = p.GetAttribute("Name").Replace("{n}", n),
				Text = p.GetAttribute("Text").Replace("{n}", n).Replace("\\n", "\n"),
				Default = p.GetAttribute("Default").Replace("{n}", n),
				Type = Enum<ParamType>(p, "Type", ParamType.NODE),
				SubType = Enum<ParameterSubType>(p, "SubType", ParameterSubType.None),
				Visible = p.GetAttribute("Visible") != "0",
				DisplayOrder = displayOrder
			};
			if (p.HasAttribute("ShowIf")) def.ShowIf = long.Parse(p.GetAttribute("ShowIf"), Inv);
			string init = p.GetAttribute("Init");
			if (def.Type == ParamType.FLOAT) def.FloatInit = init.Length > 0 ? float.Parse(init, Inv) : 0f;
			else if (def.Type == ParamType.TIME && init.Contains(":"))
				def.Init = (long.Parse(init.Split(':')[0], Inv) << 8) | long.Parse(init.Split(':')[1], Inv);
			else def.Init = init.Length > 0 ? long.Parse(init, Inv) : 0;

			OptionStruct options = new OptionStruct();
			foreach (XmlElement o in p.SelectNodes("Option"))
				options.Options.Add(new Option(long.Parse(o.GetAttribute("Key"), Inv), o.GetAttribute("Text")));
			switch (def.Type)
			{
				case ParamType.OPTION: case ParamType.LIST: case ParamType.BITARRAY:
					def.Variable = new Variable_Enum(options); break;
				case ParamType.BITMAP:
					def.Variable = new Variable_Bitmap(options); break;
				case ParamType.INT:
					def.Variable = new Variable_Signed(Int(p, "Min", int.MinValue), Int(p, "Max", int.MaxValue)); break;
				case ParamType.LONG:
					def.Variable = new Variable_UnSigned(uint.Parse(Attr(p, "Min", "0"), Inv), uint.Parse(Attr(p, "Max", "4294967295"), Inv)); break;
				case ParamType.FLOAT:
					def.Variable = new Variable_Float(float.Parse(Attr(p, "Min", "-3.4E38"), Inv), float.Parse(Attr(p, "Max", "3.4E38"), Inv)); break;
				case ParamType.TIMER4: case ParamType.TIMER5: case ParamType.TIMER9:
					def.Variable = new Variable_Timer(Int(p, "Min", 0), Int(p, "Max", int.MaxValue), Attr(p, "Format", "0.0m")); break;
			}
			return def;
		}

		static string Attr(XmlElement e, string name, string fallback) { return e.HasAttribute(name) ? e.GetAttribute(name) : fallback; }
		static int Int(XmlElement e, string name, int fallback) { return e.HasAttribute(name) ? int.Parse(e.GetAttribute(name), Inv) : fallback; }

		static T Enum<T>(XmlElement e, string name, T fallback) where T : struct
		{
			return e.HasAttribute(name) ? (T)System.Enum.Parse(typeof(T), e.GetAttribute(name).Replace('|', ',')) : fallback;
		}

		/// <summary>A stable id for a catalogue item, from its path in the catalogue.</summary>
		static Guid Id(string path)
		{
			using (MD5 md5 = MD5.Create())
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(path)));
		}
	}
}
