// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using MELMENEX.pp.PDBEnums;
using MELMENEX.pp.Persistence;
using MELMENEX.pp.ProductData;

namespace MELMENEX.pp.BLogic
{
	[Serializable]
	public class Product : IProduct
	{
		internal Product(string name, ProductType type, Status status) { Name = name; Type = type; Status = status; }
		public string Name { get; private set; }
		public ProductType Type { get; private set; }
		public Status Status { get; private set; }
	}

	/// <summary>A device: an RCP device of the inner project, or the host's own device (action mode).</summary>
	[Serializable]
	public class Device : Data, IDevice
	{
		readonly ChannelsList channels = new ChannelsList();
		readonly ParametersList parameters;
		readonly int maxAssociations;
		byte[] innerProjectBlob;

		internal Device(PrjDatabase database, Room room, string textItem, Product product, int displayOrder, int maxAssociations) : base(database)
		{
			ItemID = Guid.NewGuid();
			Room = room;
			TextItem = textItem;
			Product = product;
			DisplayOrder = displayOrder;
			this.maxAssociations = maxAssociations;
			parameters = new ParametersList(this);
		}

		public Guid ItemID { get; private set; }
		public string TextItem { get; private set; }
		public IProduct Product { get; private set; }
		public IRoom Room { get; private set; }
		public int PhysAddr { get; set; }
		public int DisplayOrder { get; private set; }
		public bool IsSelected { get; set; }
		public IChannelsList Channels { get { return channels; } }
		public IParametersList Parameters { get { return parameters; } }
		internal ChannelsList ChannelList { get { return channels; } }

		/// <summary>All communication objects of the device, sub-channels included.</summary>
		internal IEnumerable<CommunicationObject> CommunicationObjects
		{
			get { return channels.items.SelectMany(c => ((Channel)c).AllChannels).SelectMany(c => c.Application.CommunicationObjects.Cast<CommunicationObject>()); }
		}

		/// <summary>Whether the device's link table has room for one more link.</summary>
		public bool HasFreeAssociations { get { return CommunicationObjects.Sum(o => o.Associations.Count) < maxAssociations; } }

		public bool HasChannels() { return channels.Count > 0; }

		/// <summary>Ends a round of parameter changes.</summary>
		public void ParametersChanged()
		{
			if (Database != null) Database.RaiseFinished(this, this);
		}

		/// <summary>Back to the catalogue defaults: parameters, channels, applications; links removed.</summary>
		public void Reset()
		{
			parameters.Reset();
			foreach (Channel c in channels) c.Reset();
		}

		internal void Attach(PrjDatabase database)
		{
			Database = database;
			foreach (Parameter p in Parameter.All(parameters)) p.Database = database;
			foreach (Channel c in channels.items.SelectMany(c => ((Channel)c).AllChannels)) c.Attach(database);
		}

		// --- hooks of the action-mode host, which hands over its own device ---

		/// <summary>Reads a device stored with BinaryFormatter; null when the blob cannot be read.</summary>
		public static object DeserializeDevice(object blob)
		{
			try
			{
				byte[] bytes = blob is SqlBinary ? ((SqlBinary)blob).Value : (byte[])blob;
				using (MemoryStream stream = new MemoryStream(bytes))
					return new BinaryFormatter().Deserialize(stream) as Device;
			}
			catch (Exception e)
			{
				Utilities.Utilities.WriteLine(e);
				return null;
			}
		}

		/// <summary>Connects a loaded device to a database so that its events work again.</summary>
		public void SetDBConnection()
		{
			Attach(Database ?? new PrjDatabase());
		}

		/// <summary>Keeps the plug-in's project blob with the device.</summary>
		public void SaveInnerProject(SqlBinary blob)
		{
			innerProjectBlob = blob.IsNull ? null : blob.Value;
		}

		[NonSerialized] byte[] lastImage;

		/// <summary>The plug-in's project blob last saved with SaveInnerProject (null if none).</summary>
		public byte[] InnerProjectBlob { get { return innerProjectBlob; } }

		/// <summary>The download image for the controller, from the program's own image compiler
		/// (MELMENEX.rcp.RCPData.RCPImage.RCPImage, found in the inner project's assembly, which this library
		/// cannot reference): the whole image for deviceIndex -1, else that device's part of the image made
		/// before. The header holds this device's physical address and domain address 0.</summary>
		public byte[] GetImageForController(object innerProject, int deviceIndex, out object visualData)
		{
			Type imageType = innerProject.GetType().Assembly.GetType("MELMENEX.rcp.RCPData.RCPImage.RCPImage", true);
			object image = Activator.CreateInstance(imageType);
			imageType.GetMethod("SetHost").Invoke(image, new object[] { "POWERPRO_40" });
			int code = (int)innerProject.GetType().GetMethod("GetCode").Invoke(innerProject, null);
			imageType.GetMethod("SetImagCommData").Invoke(image, new object[] { (short)7, 0, (short)6064, (short)0, (short)PhysAddr, (short)0, 0, code });
			byte[] result = null;
			object[] args;
			visualData = null;
			if (deviceIndex >= 0 && lastImage != null)
			{
				args = new object[] { "POWERPRO_40", innerProject, deviceIndex, lastImage, null };
				result = (byte[])imageType.GetMethod("CreateImageETS", new[] { typeof(string), typeof(object), typeof(int), typeof(byte[]), typeof(object).MakeByRefType() }).Invoke(image, args);
				visualData = args[4];
			}
			if (result == null)
			{
				args = new object[] { "POWERPRO_40", innerProject, null };
				result = (byte[])imageType.GetMethod("CreateImageETS", new[] { typeof(string), typeof(object), typeof(object).MakeByRefType() }).Invoke(image, args);
				visualData = args[2];
			}
			lastImage = result;
			return result;
		}

		/// <summary>Removes from this (host) device the links to the address of the given link's action.</summary>
		public void RemoveAssociationFromPP40(IAssociation association)
		{
			if (association == null || association.Action == null) return;
			foreach (CommunicationObject co in CommunicationObjects)
				foreach (IAssociation a in co.Associations)
					if (a.ItemID == association.ItemID || (a.Action != null && a.Action.GroupAddress == association.Action.GroupAddress))
						co.Associations.Delete(a);
		}

		public override string ToString() { return TextItem; }
	}

	[Serializable]
	public class Channel : Data, IChannel
	{
		readonly ChannelsList channels = new ChannelsList();
		readonly Applications applications = new Applications();
		readonly string defaultName;
		string name;

		readonly Channel parent;

		internal Channel(Device device, Channel parentChannel, string name, int number, string textItem, bool visible, Guid pdChannelId, IEnumerable<PDApplication> choices) : base(device.Database)
		{
			ItemID = Guid.NewGuid();
			Device = device;
			parent = parentChannel;
			defaultName = this.name = name;
			Number = number;
			ChannelTextItem = textItem;
			Visible = visible;
			GetPDChannelItemID = pdChannelId;
			foreach (PDApplication a in choices) applications.Add(a);
			Application = new Application(this, (PDApplication)applications.Item(0));
		}

		public Guid ItemID { get; private set; }
		public string Name { get { return name; } }
		public int Number { get; private set; }
		/// <summary>Key of the channel's kind in the program's channel name list.</summary>
		public string ChannelTextItem { get; private set; }
		public bool Visible { get; private set; }
		public IDevice Device { get; private set; }
		/// <summary>The parent channel of a sub-channel, else null.</summary>
		IChannel IChannel.Channel { get { return parent; } }
		public IChannelsList Channels { get { return channels; } }
		public bool HasSubChannels { get { return channels.Count > 0; } }
		public IApplication Application { get; private set; }
		public IApplications Applications { get { return applications; } }
		/// <summary>Catalogue id of the channel.</summary>
		public Guid GetPDChannelItemID { get; private set; }
		public bool IsSelected { get; set; }
		internal ChannelsList ChannelList { get { return channels; } }

		internal IEnumerable<Channel> AllChannels
		{
			get { return new[] { this }.Concat(channels.items.SelectMany(c => ((Channel)c).AllChannels)); }
		}

		/// <summary>Renames the channel; null restores the catalogue name.</summary>
		public void SetNewChannelName(string newName) { name = newName ?? defaultName; }

		/// <summary>Switches to another application: raises OnClientCancel (Data = this channel, old
		/// application still in place), rebuilds parameters and objects, then raises OnFinished.</summary>
		public void SetApplication(IPDApplication application)
		{
			if (Database != null && Database.RaiseClientCancel(this, this)) return;
			RemoveLinks();
			Application = new Application(this, (PDApplication)application);
			if (Database != null) Database.RaiseFinished(this, this);
		}

		/// <summary>Back to the first application with default values, default name and no links.</summary>
		public void Reset()
		{
			RemoveLinks();
			PDApplication first = (PDApplication)applications.Item(0);
			if (((Application)Application).PDApplication == first)
			{
				((ParametersList)Application.Parameters).Reset();
				foreach (CommunicationObject co in Application.CommunicationObjects) co.ResetFlags();
			}
			else
				Application = new Application(this, first);
			name = defaultName;
			foreach (Channel c in channels) c.Reset();
		}

		void RemoveLinks()
		{
			foreach (ICommunicationObject co in Application.CommunicationObjects)
				foreach (IAssociation a in co.Associations)
					co.Associations.Delete(a);
		}

		internal void Attach(PrjDatabase database)
		{
			Database = database;
			((Application)Application).Database = database;
			foreach (Parameter p in Parameter.All(Application.Parameters)) p.Database = database;
			foreach (CommunicationObject co in Application.CommunicationObjects)
			{
				co.Database = database;
				foreach (Association a in co.Associations) a.Database = database;
			}
		}

		public override string ToString() { return name; }
	}

	/// <summary>The application a channel runs, built from its catalogue template.</summary>
	[Serializable]
	public class Application : Data, IApplication
	{
		readonly ParametersList parameters;
		readonly CommunicationObjectsList objects = new CommunicationObjectsList();

		internal Application(Channel channel, PDApplication template) : base(channel.Database)
		{
			PDApplication = template;
			Channel = channel;
			parameters = new ParametersList(channel);
			foreach (ParamDef d in template.Parameters) parameters.Add(new Parameter(d, channel, channel.Device, this));
			foreach (ObjDef d in template.Objects) objects.Add(new CommunicationObject(d, channel));
		}

		public IPDApplication PDApplication { get; private set; }
		public Guid ProductDBGuid { get { return ((PDApplication)PDApplication).ItemID; } }
		public string Name { get { return PDApplication.Name; } }
		public AppType Type { get { return ((PDApplication)PDApplication).Type; } }
		public IChannel Channel { get; private set; }
		public IParametersList Parameters { get { return parameters; } }
		public ICommunicationObjectsList CommunicationObjects { get { return objects; } }
		public override string ToString() { return Name; }
	}

	/// <summary>A catalogue application (one of a channel's choices).</summary>
	[Serializable]
	public class PDApplication : IPDApplication
	{
		internal PDApplication(Guid id, string name, AppType type, Status status)
		{
			ItemID = id; Name = name; Type = type; Status = status;
		}

		public Guid ItemID { get; private set; }
		public string Name { get; private set; }
		public Status Status { get; private set; }
		internal AppType Type { get; private set; }
		internal readonly List<ParamDef> Parameters = new List<ParamDef>();
		internal readonly List<ObjDef> Objects = new List<ObjDef>();
		public override string ToString() { return Name; }
	}

	/// <summary>Catalogue description of a communication object.</summary>
	[Serializable]
	internal class ObjDef
	{
		internal string Name, Flags, VisibleIfParameter;
		internal long VisibleIfValue;
		internal ObjectType Type;
		internal ObjectSize Size;
		internal bool Single;
	}

	[Serializable]
	public class CommunicationObject : Data, ICommunicationObject
	{
		readonly ObjDef def;
		readonly Associations associations;

		internal CommunicationObject(ObjDef def, Channel channel) : base(channel.Database)
		{
			this.def = def;
			Channel = channel;
			ItemID = Guid.NewGuid();
			associations = new Associations(this);
			ResetFlags();
		}

		public Guid ItemID { get; private set; }
		public string Name { get { return def.Name; } }
		public ObjectType Type { get { return def.Type; } }
		public ObjectSize Size { get { return def.Size; } }
		public IChannel Channel { get; private set; }
		public bool SingleAssociations { get { return def.Single; } }
		public bool Communication { get; set; }
		public bool Read { get; set; }
		public bool CanReceive { get; set; }
		public bool CanSend { get; set; }
		public bool Receive { get; set; }
		public bool StateRequest { get; set; }
		public bool IsSelected { get; set; }
		public IAssociations Associations { get { return associations; } }

		/// <summary>Visible unless the catalogue ties it to a parameter value of its application.</summary>
		public bool Visible
		{
			get
			{
				if (def.VisibleIfParameter == null) return true;
				Parameter p = Parameter.All(Channel.Application.Parameters).FirstOrDefault(x => x.Name == def.VisibleIfParameter);
				return p == null || p.Value == def.VisibleIfValue;
			}
		}

		internal bool DependsOn(string parameterName) { return def.VisibleIfParameter == parameterName; }

		/// <summary>Flags from the catalogue: C communication, R read, W write, T transmit, U update, I state request.</summary>
		internal void ResetFlags()
		{
			string f = def.Flags ?? "";
			Communication = f.Contains("C"); Read = f.Contains("R"); CanReceive = f.Contains("W");
			CanSend = f.Contains("T"); Receive = f.Contains("U"); StateRequest = f.Contains("I");
		}

		public override string ToString() { return Name; }
	}
}
