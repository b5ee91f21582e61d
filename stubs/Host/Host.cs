// Stands in for the host engineering tool (ETS or the action-mode host), which this machine lacks:
// it starts the plug-in in its own process the way the tool does (PlugInData, the IPlugInData calls,
// SetHost, Show), answers the plug-in's PlugInEvents calls by changing its project and writes the
// project file back when the window closes. Usage: mono Host.exe <project file>
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.PlugInCommunication;

namespace HostStandIn
{
	/// <summary>
	/// The host object handed to the plug-in with SetHost. Its public methods are the host's side of
	/// PlugInEvents (same names and signatures); each prints one line to stdout.
	/// </summary>
	public class Host
	{
		private readonly string path;
		private readonly ProjectFile project;
		// Action mode: the host's device (in a room of the host's project), handed to the plug-in.
		private Device device;

		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("Usage: mono Host.exe <project file>");
				return 2;
			}
			Host host = new Host(args[0]);
			host.Run();
			return 0;
		}

		public Host(string path)
		{
			this.path = Path.GetFullPath(path);
			project = ProjectFile.Load(this.path);
		}

		/// <summary>
		/// Starts the plug-in with the project's data, waits for its window to close and writes the
		/// project file back.
		/// </summary>
		public void Run()
		{
			IPlugInData plugIn = new PlugInData();
			plugIn.SetPlugInVersion(project.Host);
			plugIn.SetHost(this);
			plugIn.SetLanguageId(project.Language);
			plugIn.SetArtNumber(project.ArticleNumber);
			plugIn.SetRoomName(project.Room);
			plugIn.SetDeviceAddress(ProjectFile.FormatPhysAddr(project.Device));
			plugIn.SetProjectName(project.Name);
			plugIn.SetGroupAddressLevel(project.Level);
			plugIn.SetDomainAddress(project.Domain);
			plugIn.SetPhysAddress(project.Device);
			plugIn.SetMediumType((int)(MELMENEX.rcp.MediumType)Enum.Parse(typeof(MELMENEX.rcp.MediumType), project.Medium));
			plugIn.SetHostDirectory(Path.GetDirectoryName(path));
			plugIn.SetInstallationPlace(project.InstallationPlace);
			if (project.IsActionMode)
			{
				plugIn.SetRoomView((int)(MELMENEX.rcp.PlugInCommunication.PP.RoomView)Enum.Parse(typeof(MELMENEX.rcp.PlugInCommunication.PP.RoomView), project.RoomView));
			}
			else
			{
				HandInGroups(plugIn);
				HandInObjectsAndLinks(plugIn);
			}
			HandInParameters(plugIn);
			plugIn.SetDeviceBlobData(project.Blob);
			if (project.IsActionMode)
			{
				device = BuildDevice();
				HandInActions(plugIn);
				plugIn.SetDevice(device);
			}
			Console.WriteLine("Show()");
			// Modal: returns when the plug-in's window has closed.
			plugIn.Show();
			Console.WriteLine("Show() returned");
			if (project.IsActionMode)
			{
				TakeBackDevice();
			}
			project.Save(path);
			Console.WriteLine("Saved " + path);
		}

		#region Start: the host's data handed to the plug-in
		/// <summary>
		/// The group tree, children first: the sub groups of a middle group, the middle group, and
		/// after all middle groups of a main group the main group.
		/// </summary>
		private void HandInGroups(IPlugInData plugIn)
		{
			foreach (MainGroupData main in project.MainGroups)
			{
				foreach (MiddleGroupData middle in main.MiddleGroups)
				{
					int n = middle.SubGroups.Count;
					string[] ids = new string[n];
					string[] names = new string[n];
					string[] descriptions = new string[n];
					int[] middleIds = new int[n];
					int[] addresses = new int[n];
					int[] groupAddresses = new int[n];
					short[] types = new short[n];
					bool[] passThrough = new bool[n];
					bool[] central = new bool[n];
					bool[] linkToExternal = new bool[n];
					for (int i = 0; i < n; i++)
					{
						SubGroupData sub = middle.SubGroups[i];
						ids[i] = sub.Id;
						names[i] = sub.Name;
						descriptions[i] = "";
						middleIds[i] = middle.Id;
						// Two-level addresses count the sub group through its middle group.
						addresses[i] = project.Level == 2 ? middle.Address * 256 + sub.Address : sub.Address;
						groupAddresses[i] = (main.Address << 11) | (middle.Address << 8) | (sub.Address & 0xFF);
						types[i] = SubGroupSize(sub);
						central[i] = sub.Central;
					}
					plugIn.SetSubGroups3(middleIds, ids, addresses, names, descriptions, types, passThrough, central, groupAddresses, linkToExternal);
					plugIn.SetMiddleGroup(main.Id, middle.Id, middle.Address, middle.Name, "", false);
				}
				plugIn.SetMainGroup(main.Id, main.Address, main.Name, "", false);
			}
		}

		/// <summary>
		/// The object size of the sub group's links: from other devices, else from this device's
		/// first linked object, else -1 (no links).
		/// </summary>
		private short SubGroupSize(SubGroupData sub)
		{
			if (sub.Size != -1)
			{
				return sub.Size;
			}
			foreach (LinkData link in project.Links.Where(l => l.Target == sub.Id))
			{
				CommObjectData o = project.CommObjects.FirstOrDefault(c => c.Id.ToString() == link.Object);
				if (o != null)
				{
					return ObjectSizeCode(o.Size);
				}
			}
			return -1;
		}

		private static short ObjectSizeCode(string size)
		{
			return (short)(int)(ObjectSize)Enum.Parse(typeof(ObjectSize), size);
		}

		private void HandInObjectsAndLinks(IPlugInData plugIn)
		{
			List<CommObjectData> objects = project.CommObjects;
			plugIn.SetDeviceCommObjects(
				objects.Select(o => o.Id).ToArray(),
				objects.Select(o => o.Name).ToArray(),
				objects.Select(o => o.Function).ToArray(),
				objects.Select(o => "").ToArray(),
				objects.Select(o => true).ToArray(),
				objects.Select(o => (short)0).ToArray(),
				objects.Select(o => o.Flags.Contains("R")).ToArray(),
				objects.Select(o => o.Flags.Contains("W")).ToArray(),
				objects.Select(o => o.Flags.Contains("C")).ToArray(),
				objects.Select(o => o.Flags.Contains("T")).ToArray(),
				objects.Select(o => o.Flags.Contains("U")).ToArray(),
				objects.Select(o => ObjectSizeCode(o.Size)).ToArray(),
				objects.Select(o => o.Number).ToArray());

			// The plug-in takes one link per sub group.
			List<LinkData> links = new List<LinkData>();
			foreach (LinkData link in project.Links)
			{
				if (links.Any(l => l.Target == link.Target))
				{
					Console.WriteLine("Note: link of object " + link.Object + " to sub group " + link.Target + " not handed in (one link per sub group)");
					continue;
				}
				links.Add(link);
			}
			plugIn.SetAssociations3(
				links.Select(l => l.Target).ToArray(),
				links.Select(l => int.Parse(l.Object)).ToArray(),
				links.Select(l => l.Send).ToArray(),
				links.Select(l => l.Acknowledge).ToArray());
		}

		/// <summary>
		/// The device parameters: numbers as Int32, everything else as text.
		/// </summary>
		private void HandInParameters(IPlugInData plugIn)
		{
			int n = project.Parameters.Count;
			object[] values = new object[n];
			for (int i = 0; i < n; i++)
			{
				int number;
				string value = project.Parameters[i].Value;
				values[i] = int.TryParse(value, out number) ? (object)number : value;
			}
			plugIn.SetExtraDeviceParameters3(values, values.Select(v => true).ToArray());
			plugIn.SetParameterInfos(Enumerable.Range(0, n).ToArray(), new short[n], project.Parameters.Select(p => p.Key).ToArray(), new string[n]);
		}

		/// <summary>
		/// The host's device: the panel of the PP40_Host catalogue in the one room of a new project (the
		/// room named in SetRoomName), with the project's functions, actions (keeping their ids) and links.
		/// </summary>
		private Device BuildDevice()
		{
			PrjDatabase database = new PrjDatabase();
			IProject hostProject = null;
			int index = 0;
			database.Projects.AddNew(ref hostProject, ref index);
			hostProject.Name = project.Name;
			hostProject.ProductDatabaseCompletePath = Path.Combine(MELMENEX.pp.Utilities.Utilities.CurrentDir, "Products", "RCP", "PP40_Host.xml");
			IRoom room = hostProject.Domains.Item(0).Rooms.Item(0);
			((MELMENEX.pp.BLogic.Room)room).Name = project.Room;

			Dictionary<string, IFunction> functions = new Dictionary<string, IFunction>();
			foreach (FunctionData f in project.Functions)
			{
				IFunction function;
				hostProject.Functions.AddNew(out function, out index);
				function.Name = f.Name;
				function.Number = f.Number;
				function.Central = f.Central;
				function.DisplayOrder = index;
				functions[f.Name] = function;
			}
			foreach (ActionData a in project.Actions)
			{
				IAction action;
				room.Actions.AddNew(out action, out index);
				// The host keeps its actions' ids from start to start; the plug-in knows them by these ids.
				typeof(MELMENEX.pp.BLogic.Action).GetProperty("ItemID").SetValue(action, a.Id, null);
				action.Name = a.Name;
				action.GroupAddress = a.GroupAddress;
				action.ObjectType = (int)(ObjectType)Enum.Parse(typeof(ObjectType), a.Type);
				action.Function = string.IsNullOrEmpty(a.Function) ? null : functions[a.Function];
				action.Central = a.Central;
				action.DisplayOrder = index;
			}

			Device hostDevice = (Device)((Project)hostProject).RCPDevicesList.Item(0);
			hostDevice.PhysAddr = project.Device;
			foreach (LinkData link in project.Links)
			{
				ICommunicationObject o = Objects(hostDevice.Channels).First(c => c.Name == link.Object);
				IAssociation association;
				o.Associations.AddNew(out association, out index);
				association.Action = room.Actions.Cast<IAction>().First(a => a.ItemID.ToString("B") == link.Target.ToLower());
				association.Send = link.Send;
				association.GroupSpeaker = link.Acknowledge;
				o.Associations.Update(association);
			}
			return hostDevice;
		}

		private static IEnumerable<ICommunicationObject> Objects(IChannelsList channels)
		{
			foreach (Channel channel in channels)
			{
				foreach (ICommunicationObject o in channel.Application.CommunicationObjects)
				{
					yield return o;
				}
				foreach (ICommunicationObject o in Objects(channel.Channels))
				{
					yield return o;
				}
			}
		}

		/// <summary>
		/// Rooms and functions (each after the ids of the other kind it holds), actions and links,
		/// as the action-mode host reports them.
		/// </summary>
		private void HandInActions(IPlugInData plugIn)
		{
			IRoom room = device.Room;
			List<IAction> actions = room.Actions.Cast<IAction>().ToList();
			List<IFunction> functions = room.Domain.Project.Functions.Cast<IFunction>().ToList();
			Func<IFunction, string> functionId = f => f == null ? "" : "F" + (functions.IndexOf(f) + 1);
			const string roomId = "R1";

			plugIn.SetGuids(actions.Where(a => a.Function != null).Select(a => functionId(a.Function)).Distinct().ToArray());
			plugIn.SetRooms(roomId, room.Name, 1, 0);
			foreach (IFunction function in functions)
			{
				plugIn.SetGuids(new string[] { roomId });
				plugIn.SetFunctions(functionId(function), function.Name, function.Number, function.DisplayOrder, function.Central);
			}
			plugIn.SetActions(
				actions.Select(a => a.ItemID.ToString("B")).ToArray(),
				actions.Select(a => roomId).ToArray(),
				actions.Select(a => functionId(a.Function)).ToArray(),
				actions.Select(a => a.Name).ToArray(),
				actions.Select(a => a.GroupAddress).ToArray(),
				actions.Select(a => a.DisplayOrder).ToArray(),
				actions.Select(a => a.ObjectType).ToArray(),
				actions.Select(a => a.Central).ToArray());

			List<IAssociation> links = Objects(device.Channels).SelectMany(o => o.Associations.Cast<IAssociation>()).ToList();
			plugIn.SetAssociationsPP(
				links.Select(l => l.Action.ItemID.ToString("B")).ToArray(),
				links.Select(l => l.CommunicationObject.ItemID.ToString("B")).ToArray(),
				links.Select(l => l.GroupSpeaker).ToArray(),
				links.Select(l => l.Send).ToArray(),
				links.Select(l => l.DisplayOrder).ToArray());
		}

		/// <summary>
		/// After the window closed (action mode): the actions, functions and links of the host's
		/// project and the plug-in's blob saved with the device go back into the project file.
		/// </summary>
		private void TakeBackDevice()
		{
			IProject hostProject = device.Room.Domain.Project;
			project.Functions = hostProject.Functions.Cast<IFunction>()
				.Select(f => new FunctionData { Name = f.Name, Number = f.Number, Central = f.Central }).ToList();
			project.Actions = device.Room.Domain.Rooms.Cast<IRoom>().SelectMany(r => r.Actions.Cast<IAction>())
				.Select(a => new ActionData { Id = a.ItemID, Name = a.Name, GroupAddress = a.GroupAddress, Type = ((ObjectType)a.ObjectType).ToString(),
					Function = a.Function == null ? "" : a.Function.Name, Central = a.Central }).ToList();
			project.Links = Objects(device.Channels).SelectMany(o => o.Associations.Cast<IAssociation>().Where(l => l.Action != null)
				.Select(l => new LinkData { Target = l.Action.ItemID.ToString("B"), Object = o.Name, Send = l.Send, Acknowledge = l.GroupSpeaker })).ToList();
			if (device.InnerProjectBlob != null)
			{
				project.Blob = device.InnerProjectBlob;
			}
		}
		#endregion

		#region PlugInEvents: the plug-in's calls to the host
		public void HideHostWindow()
		{
			Console.WriteLine("HideHostWindow()");
		}

		public object CreateMainGroup(short address, string name)
		{
			MainGroupData main = new MainGroupData { Id = NextGroupId(), Address = address, Name = name };
			project.MainGroups.Add(main);
			Console.WriteLine("CreateMainGroup({0}, \"{1}\") -> {2}", address, name, main.Id);
			return main.Id;
		}

		public object CreateMiddleGroup(object mainGroupId, short address, string name)
		{
			MiddleGroupData middle = new MiddleGroupData { Id = NextGroupId(), Address = address, Name = name };
			MainGroup(mainGroupId).MiddleGroups.Add(middle);
			Console.WriteLine("CreateMiddleGroup({0}, {1}, \"{2}\") -> {3}", mainGroupId, address, name, middle.Id);
			return middle.Id;
		}

		/// <summary>
		/// Creates the group address main/middle/sub, and its main and middle group if they are missing.
		/// </summary>
		public object CreateSubGroup(short mainGroup, string mainGroupName, short middleGroup, string middleGroupName, short subGroup, string name)
		{
			MainGroupData main = project.MainGroups.FirstOrDefault(m => m.Address == mainGroup);
			if (main == null)
			{
				main = new MainGroupData { Id = NextGroupId(), Address = mainGroup, Name = mainGroupName };
				project.MainGroups.Add(main);
			}
			MiddleGroupData middle = main.MiddleGroups.FirstOrDefault(m => m.Address == middleGroup);
			if (middle == null)
			{
				middle = new MiddleGroupData { Id = NextGroupId(), Address = middleGroup, Name = middleGroupName };
				main.MiddleGroups.Add(middle);
			}
			SubGroupData sub = new SubGroupData { Id = NextGroupId().ToString(), Address = subGroup, Name = name };
			middle.SubGroups.Add(sub);
			Console.WriteLine("CreateSubGroup({0}, \"{1}\", {2}, \"{3}\", {4}, \"{5}\") -> {6}", mainGroup, mainGroupName, middleGroup, middleGroupName, subGroup, name, sub.Id);
			return sub.Id;
		}

		public void DeleteMainGroup(object mainGroupId)
		{
			MainGroupData main = MainGroup(mainGroupId);
			foreach (MiddleGroupData middle in main.MiddleGroups)
			{
				RemoveLinks(middle);
			}
			project.MainGroups.Remove(main);
			Console.WriteLine("DeleteMainGroup({0})", mainGroupId);
		}

		public void DeleteMiddleGroup(object mainGroupId, object middleGroupId)
		{
			MainGroupData main = MainGroup(mainGroupId);
			MiddleGroupData middle = main.MiddleGroups.First(m => SameId(m.Id, middleGroupId));
			RemoveLinks(middle);
			main.MiddleGroups.Remove(middle);
			Console.WriteLine("DeleteMiddleGroup({0}, {1})", mainGroupId, middleGroupId);
		}

		public void DeleteSubGroup(object mainGroupId, object middleGroupId, object subGroupId)
		{
			MiddleGroupData middle = MainGroup(mainGroupId).MiddleGroups.First(m => SameId(m.Id, middleGroupId));
			middle.SubGroups.RemoveAll(s => SameId(s.Id, subGroupId));
			project.Links.RemoveAll(l => SameId(l.Target, subGroupId));
			Console.WriteLine("DeleteSubGroup({0}, {1}, {2})", mainGroupId, middleGroupId, subGroupId);
		}

		public void CreateAssociation(int deviceCommObjectId, object subGroupId, short send, short groupSpeaker)
		{
			LinkData link = Link(deviceCommObjectId, subGroupId);
			if (link == null)
			{
				link = new LinkData { Object = deviceCommObjectId.ToString(), Target = Convert.ToString(subGroupId) };
				project.Links.Add(link);
			}
			link.Send = send != 0;
			Console.WriteLine("CreateAssociation({0}, {1}, {2}, {3})", deviceCommObjectId, subGroupId, send, groupSpeaker);
		}

		public void DeleteAssociation(int deviceCommObjectId, object subGroupId)
		{
			project.Links.Remove(Link(deviceCommObjectId, subGroupId));
			Console.WriteLine("DeleteAssociation({0}, {1})", deviceCommObjectId, subGroupId);
		}

		public void SetAcknowledgeFlag(int deviceCommObjectId, object subGroupId, int acknowledge)
		{
			LinkData link = Link(deviceCommObjectId, subGroupId);
			if (link != null)
			{
				link.Acknowledge = acknowledge != 0;
			}
			Console.WriteLine("SetAcknowledgeFlag({0}, {1}, {2}){3}", deviceCommObjectId, subGroupId, acknowledge, link == null ? " (no such link)" : "");
		}

		public void SetDeviceBlobData(SqlBinary blobData)
		{
			project.Blob = blobData.IsNull ? null : blobData.Value;
			Console.WriteLine("SetDeviceBlobData({0} bytes)", blobData.IsNull ? 0 : blobData.Length);
		}

		/// <summary>
		/// Takes the device's new physical address; refuses (false) one another device has.
		/// </summary>
		public bool SetPhysAddr(int physicalAddress)
		{
			bool accepted = !project.OtherDevices.Contains(physicalAddress);
			if (accepted)
			{
				project.Device = physicalAddress;
			}
			Console.WriteLine("SetPhysAddr({0}) -> {1}", ProjectFile.FormatPhysAddr(physicalAddress), accepted);
			return accepted;
		}

		public void SetInstallationPlace(string installationPlace)
		{
			project.InstallationPlace = installationPlace;
			Console.WriteLine("SetInstallationPlace(\"{0}\")", installationPlace);
		}
		#endregion

		/// <summary>
		/// A new id for a group: one more than every id in the tree (main, middle and sub groups share one range).
		/// </summary>
		private int NextGroupId()
		{
			int max = 0;
			foreach (MainGroupData main in project.MainGroups)
			{
				max = Math.Max(max, main.Id);
				foreach (MiddleGroupData middle in main.MiddleGroups)
				{
					max = Math.Max(max, middle.Id);
					foreach (SubGroupData sub in middle.SubGroups)
					{
						int id;
						if (int.TryParse(sub.Id, out id))
						{
							max = Math.Max(max, id);
						}
					}
				}
			}
			return max + 1;
		}

		private static bool SameId(object a, object b)
		{
			return a != null && b != null && a.ToString() == b.ToString();
		}

		private MainGroupData MainGroup(object id)
		{
			return project.MainGroups.First(m => SameId(m.Id, id));
		}

		private LinkData Link(int deviceCommObjectId, object subGroupId)
		{
			return project.Links.FirstOrDefault(l => l.Object == deviceCommObjectId.ToString() && SameId(l.Target, subGroupId));
		}

		private void RemoveLinks(MiddleGroupData middle)
		{
			foreach (SubGroupData sub in middle.SubGroups)
			{
				project.Links.RemoveAll(l => l.Target == sub.Id);
			}
		}
	}
}
