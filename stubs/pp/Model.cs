// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using MELMENEX.pp.PDBEnums;

namespace MELMENEX.pp.BLogic
{
	/// <summary>Base of every model object: the database (event hub) it belongs to.</summary>
	[Serializable]
	public abstract class Data : IData
	{
		public PrjDatabase Database;
		protected Data(PrjDatabase database) { Database = database; }
	}

	[Serializable]
	public class Description : IDescription
	{
		public enum ChangeType { ContentChanged }

		readonly ChangeType changeType;
		readonly object data;

		public Description(ChangeType changeType, object data) { this.changeType = changeType; this.data = data; }
		ChangeType IDescription.ChangeType { get { return changeType; } }
		object IDescription.Data { get { return data; } }
	}

	/// <summary>Project database and event hub: OnClientCancel is raised before a change of an
	/// object (a handler returning true cancels it), OnFinished once the change round is over.</summary>
	[Serializable]
	public class PrjDatabase : IPrjDatabase
	{
		[field: NonSerialized] public event ClientCancelDelegate OnClientCancel;
		[field: NonSerialized] public event ParametersChangedFinishedDelegate OnFinished;
		[NonSerialized] bool eventsDetached;
		Projects projects;

		public PrjDatabase() { projects = new Projects(this); }

		public bool PlugIn { get; set; }
		public IProjects Projects { get { return projects; } }

		/// <summary>The product catalogue files (one per device family) in the given folder.</summary>
		public IProductAssemblies ProductAssemblies(string path) { return Catalog.ProductAssemblies(path); }

		/// <summary>Stops raising events until AttachEvents.</summary>
		public void DetachEvents() { eventsDetached = true; }
		public void AttachEvents() { eventsDetached = false; }

		/// <summary>Drops the list of projects (the project objects stay usable).</summary>
		public void DetachCollections() { projects = new Projects(this); }

		/// <summary>Raises OnClientCancel; true when a handler asks to cancel the change.</summary>
		internal bool RaiseClientCancel(object sender, object data)
		{
			ClientCancelDelegate handlers = OnClientCancel;
			if (eventsDetached || handlers == null) return false;
			bool cancel = false;
			foreach (ClientCancelDelegate h in handlers.GetInvocationList())
				cancel |= h(sender, new Description(Description.ChangeType.ContentChanged, data));
			return cancel;
		}

		internal void RaiseFinished(object sender, object data)
		{
			ParametersChangedFinishedDelegate handlers = OnFinished;
			if (!eventsDetached && handlers != null) handlers(sender, new Description(Description.ChangeType.ContentChanged, data));
		}
	}

	[Serializable]
	public class Project : Data, IProject
	{
		readonly Domains domains = new Domains();
		readonly Functions functions;
		DevicesList rcpDevicesList;

		internal Project(PrjDatabase database) : base(database)
		{
			ItemID = Guid.NewGuid();
			LanguageID = System.Globalization.CultureInfo.CurrentUICulture.LCID;
			functions = new Functions(this);
			Domain domain = new Domain(this);
			domains.Add(domain);
			domain.AddRoom("Raum 1");
		}

		public Guid ItemID { get; private set; }
		public string Name { get; set; }
		public int Number { get; set; }
		public string ProjectID { get; set; }
		public DateTime Created { get; set; }
		public DateTime Changed { get; set; }
		public int Manufacturer { get; set; }
		public int LanguageID { get; private set; }
		public string ProductDatabaseName { get; set; }
		public string ProductDatabaseVersion { get; set; }
		public string ProductDatabasePath { get; set; }
		public string ProductDatabaseCompletePath { get; set; }
		/// <summary>Whether the whole graph (devices included) is stored; this model always stores it.</summary>
		public bool SerializeAll { get; set; }
		public IDomains Domains { get { return domains; } }
		public IFunctions Functions { get { return functions; } }
		/// <summary>The actions of the project's first room (the inner project has exactly one).</summary>
		public IActions Actions { get { return domains.Item(0).Rooms.Item(0).Actions; } }

		internal IEnumerable<Room> AllRooms { get { return domains.items.SelectMany(d => ((Domain)d).RoomList.items).Cast<Room>(); } }

		/// <summary>The RCP devices, built on first use from the catalogue at ProductDatabaseCompletePath.</summary>
		public IDevicesList RCPDevicesList
		{
			get
			{
				if (rcpDevicesList == null)
				{
					rcpDevicesList = Catalog.LoadDevices(ProductDatabaseCompletePath, (Room)domains.Item(0).Rooms.Item(0));
					SubscribeEvents();
				}
				return rcpDevicesList;
			}
		}

		/// <summary>Whether an action may take the group address: 1..0xFFFF (0/0/0 is not) and not yet used.</summary>
		public bool IsGroupAddressAllowed(int groupAddress)
		{
			return groupAddress > 0 && groupAddress <= 0xFFFF && !AllRooms.SelectMany(r => r.Actions.Cast<IAction>()).Any(a => a.GroupAddress == groupAddress);
		}

		/// <summary>Re-attaches every object to this project's database after loading.</summary>
		public void SubscribeEvents()
		{
			if (Database == null) Database = new PrjDatabase();
			foreach (Room r in AllRooms)
			{
				r.Database = Database;
				foreach (Action a in r.Actions) { a.Database = Database; foreach (Association s in a.Associations) s.Database = Database; }
			}
			foreach (Function f in functions) f.Database = Database;
			if (rcpDevicesList != null)
				foreach (Device d in rcpDevicesList) d.Attach(Database);
		}
	}

	[Serializable]
	public class Domain : Data, IDomain
	{
		internal readonly Rooms RoomList = new Rooms();
		internal Domain(Project project) : base(project.Database) { Project = project; }

		public IProject Project { get; private set; }
		public IRooms Rooms { get { return RoomList; } }

		internal Room AddRoom(string name)
		{
			Room room = new Room(this, name);
			RoomList.Add(room);
			return room;
		}
	}

	[Serializable]
	public class Room : Data, IRoom
	{
		readonly Actions actions;
		IProject project;

		internal Room(Domain domain, string name) : base(domain.Database)
		{
			Domain = domain;
			Name = name;
			actions = new Actions(this);
		}

		/// <summary>The host names its room, as it hands the name to the plug-in (SetRoomName).</summary>
		public string Name { get; set; }
		public IDomain Domain { get; private set; }
		public IProject Project { get { return project ?? Domain.Project; } set { project = value; } }
		public IActions Actions { get { return actions; } }
		public override string ToString() { return Name; }

		/// <summary>The functions that have actions in this room.</summary>
		public IFunctions Functions
		{
			get
			{
				Functions list = new Functions((Project)Project);
				foreach (IAction a in actions)
					if (a.Function != null) list.Add(a.Function);
				return list;
			}
		}

		public IActionsList ActionsOfFunction(IFunction function)
		{
			return new ActionsList(actions.items.Where(a => a.Function == function));
		}

		/// <summary>The lowest group address (from 1) no action of the project uses.</summary>
		public int GetNextFreeGroupAddress
		{
			get
			{
				HashSet<int> used = new HashSet<int>(((Project)Project).AllRooms.SelectMany(r => r.actions.items).Select(a => a.GroupAddress));
				int ga = 1;
				while (used.Contains(ga)) ga++;
				return ga;
			}
		}
	}

	[Serializable]
	public class Function : Data, IFunction
	{
		internal Function(Project project) : base(project.Database) { Project = project; }

		public string Name { get; set; }
		public int Number { get; set; }
		public bool Central { get; set; }
		public int DisplayOrder { get; set; }
		public bool PlugIn { get; set; }
		public IProject Project { get; private set; }

		IEnumerable<Room> AllRooms { get { return ((Project)Project).AllRooms; } }

		/// <summary>The rooms that hold actions of this function.</summary>
		public IRooms Rooms
		{
			get
			{
				Rooms list = new Rooms();
				foreach (Room r in AllRooms)
					if (r.Actions.Cast<IAction>().Any(a => a.Function == this)) list.Add(r);
				return list;
			}
		}

		public IActionsList Actions { get { return new ActionsList(AllRooms.SelectMany(r => r.Actions.Cast<IAction>()).Where(a => a.Function == this)); } }
		public IActionsList ActionsInRoom(IRoom room) { return room.ActionsOfFunction(this); }
		public override string ToString() { return Name; }
	}

	/// <summary>An action (group address) of a room.</summary>
	[Serializable]
	public class Action : Data, IAction
	{
		readonly Associations associations;

		internal Action(Room room) : base(room.Database)
		{
			Room = room;
			ItemID = Guid.NewGuid();
			ObjectType = -1;
			associations = new Associations(this);
		}

		public Guid ItemID { get; private set; }
		public string Name { get; set; }
		public int GroupAddress { get; set; }
		/// <summary>Type code 0..30 (see PDBEnums.ObjectType), -1 while unset.</summary>
		public int ObjectType { get; set; }
		/// <summary>The bus size that goes with the type code.</summary>
		public ObjectSize ObjectSize { get { return ObjectTypes.SizeOfCode(ObjectType); } }
		public int DisplayOrder { get; set; }
		public bool Central { get; set; }
		public int Message { get; set; }
		public bool LockTimeEvent { get; set; }
		public bool SignalTon { get; set; }
		public IFunction Function { get; set; }
		public IRoom Room { get; internal set; }
		public bool PlugIn { get; set; }
		/// <summary>The host's id of the address this action mirrors (Guid or ETS string id).</summary>
		public object ExternalGroupAddressID { get; set; }
		public bool InternalAddress { get; set; }
		public bool IsInUse { get { return associations.Count > 0; } }
		public IAssociations Associations { get { return associations; } }

		/// <summary>A communication object may be linked when the action has no size yet or the sizes match.</summary>
		public bool CanDrop(IData data, DropAction dropAction)
		{
			ICommunicationObject co = data as ICommunicationObject;
			if (co == null || dropAction != DropAction.Connect) return false;
			return ObjectSize == ObjectSize.Unknown || associations.Count == 0 || co.Size == ObjectSize;
		}

		/// <summary>Sets the type code (and so the size) from an object kind.</summary>
		public void SetTypeFromRCP(ObjectType type) { ObjectType = ObjectTypes.ToCode(type); }

		public override string ToString() { return Name; }
	}

	/// <summary>A link between an action and a communication object.</summary>
	[Serializable]
	public class Association : Data, IAssociation
	{
		internal Association(PrjDatabase database) : base(database) { ItemID = Guid.NewGuid(); }

		public Guid ItemID { get; private set; }
		public IAction Action { get; set; }
		public ICommunicationObject CommunicationObject { get; set; }
		public int DisplayOrder { get; set; }
		public bool Send { get; set; }
		public bool GroupSpeaker { get; set; }
		public bool IsSelected { get; set; }
		public bool PlugIn { get; set; }
	}

	/// <summary>Type codes 0..30 of actions and the bus sizes that go with them.</summary>
	internal static class ObjectTypes
	{
		internal static int ToCode(ObjectType type)
		{
			if ((int)type <= 30) return (int)type;
			switch (type)
			{
				case PDBEnums.ObjectType.Switch: case PDBEnums.ObjectType.BinaryValue: case PDBEnums.ObjectType.Initiator: case PDBEnums.ObjectType.Keys: return 1;
				case PDBEnums.ObjectType.Dimming: case PDBEnums.ObjectType.NibbleValue: return 2;
				case PDBEnums.ObjectType.Movement: case PDBEnums.ObjectType.ShutterRelays: case PDBEnums.ObjectType.SlaveUpDown: return 3;
				case PDBEnums.ObjectType.SlaveStep: return 4;
				case PDBEnums.ObjectType.Priority: case PDBEnums.ObjectType.SByteValue: return 5;
				case PDBEnums.ObjectType.Time: return 6;
				case PDBEnums.ObjectType.Value: case PDBEnums.ObjectType.PercentValue: case PDBEnums.ObjectType.SlaveValue: case PDBEnums.ObjectType.SlaveAbsolut: case PDBEnums.ObjectType.SlaveVariable: return 12;
				case PDBEnums.ObjectType.SignedByteValue: case PDBEnums.ObjectType.Int32Value: return 24;
				case PDBEnums.ObjectType.Scene: return 27;
				case PDBEnums.ObjectType.Float: case PDBEnums.ObjectType.FloatValue: case PDBEnums.ObjectType.Setpoint: return 20;
				case PDBEnums.ObjectType.UnsignedIntValue: return 19;
				case PDBEnums.ObjectType.SignedIntValue: return 18;
				case PDBEnums.ObjectType.UInt32Value: return 26;
				case PDBEnums.ObjectType.LevelValue: return 17;
				case PDBEnums.ObjectType.RealValue: return 29;
				case PDBEnums.ObjectType.Text: return 28;
				case PDBEnums.ObjectType.ControlDim: return 30;
				default: return 0; // Unknown, IntValue: no symbol, size unknown
			}
		}

		internal static ObjectSize SizeOfCode(int code)
		{
			switch (code)
			{
				case 1: case 3: case 4: return ObjectSize.OneBit;
				case 5: return ObjectSize.TwoBit;
				case 2: return ObjectSize.FourBit;
				case 11: case 12: case 13: case 14: case 15: case 24: return ObjectSize.OneByte;
				case 8: case 9: case 10: case 18: case 19: case 20: case 21: case 22: case 23: case 25: return ObjectSize.TwoByte;
				case 6: case 7: case 26: return ObjectSize.ThreeByte;
				case 16: case 17: case 27: case 29: return ObjectSize.FourByte;
				case 28: case 30: return ObjectSize.FourteenByte;
				default: return ObjectSize.Unknown;
			}
		}
	}
}
