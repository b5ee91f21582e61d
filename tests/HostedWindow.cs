using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.RCPData;
using Action = MELMENEX.pp.BLogic.Action;
using Application = System.Windows.Forms.Application;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// The host's side of PlugInEvents, as stubs/Host answers it: a plain object whose public
	/// methods the plug-in calls by name. Each call is recorded as one line.
	/// </summary>
	public class HostRecorder
	{
		private readonly List<string> calls = new List<string>();
		private int nextId = 100;

		/// <summary>Physical addresses other devices have; SetPhysAddr refuses them.</summary>
		public readonly List<int> TakenAddresses = new List<int>();
		public SqlBinary Blob = SqlBinary.Null;

		public List<string> Calls
		{
			get { lock (calls) { return new List<string>(calls); } }
		}

		private void Record(string format, params object[] args)
		{
			lock (calls)
			{
				calls.Add(string.Format(format, args));
			}
		}

		public void HideHostWindow()
		{
			Record("HideHostWindow");
		}

		public object CreateMainGroup(short address, string name)
		{
			Record("CreateMainGroup {0} {1}", address, name);
			return nextId++;
		}

		public object CreateMiddleGroup(object mainGroupId, short address, string name)
		{
			Record("CreateMiddleGroup {0} {1} {2}", mainGroupId, address, name);
			return nextId++;
		}

		public object CreateSubGroup(short mainGroup, string mainGroupName, short middleGroup, string middleGroupName, short subGroup, string name)
		{
			Record("CreateSubGroup {0}/{1}/{2} {3}", mainGroup, middleGroup, subGroup, name);
			return (nextId++).ToString();
		}

		public void DeleteMainGroup(object mainGroupId)
		{
			Record("DeleteMainGroup {0}", mainGroupId);
		}

		public void DeleteMiddleGroup(object mainGroupId, object middleGroupId)
		{
			Record("DeleteMiddleGroup {0} {1}", mainGroupId, middleGroupId);
		}

		public void DeleteSubGroup(object mainGroupId, object middleGroupId, object subGroupId)
		{
			Record("DeleteSubGroup {0} {1} {2}", mainGroupId, middleGroupId, subGroupId);
		}

		public void CreateAssociation(int deviceCommObjectId, object subGroupId, short send, short groupSpeaker)
		{
			Record("CreateAssociation {0} {1} {2} {3}", deviceCommObjectId, subGroupId, send, groupSpeaker);
		}

		public void DeleteAssociation(int deviceCommObjectId, object subGroupId)
		{
			Record("DeleteAssociation {0} {1}", deviceCommObjectId, subGroupId);
		}

		public void SetAcknowledgeFlag(int deviceCommObjectId, object subGroupId, int acknowledge)
		{
			Record("SetAcknowledgeFlag {0} {1} {2}", deviceCommObjectId, subGroupId, acknowledge);
		}

		public void SetDeviceBlobData(SqlBinary blobData)
		{
			Blob = blobData;
			Record("SetDeviceBlobData");
		}

		public bool SetPhysAddr(int physicalAddress)
		{
			bool accepted = !TakenAddresses.Contains(physicalAddress);
			Record("SetPhysAddr {0} {1}", physicalAddress, accepted);
			return accepted;
		}

		public void SetInstallationPlace(string installationPlace)
		{
			Record("SetInstallationPlace {0}", installationPlace);
		}
	}

	/// <summary>
	/// Starts the main window as the host does (the IPlugInData calls of jobs.md §B.2, SetNotModal,
	/// Show) and works with it on its own thread. Every wait is bounded, so no test can hang.
	/// </summary>
	public sealed class HostedWindow : IDisposable
	{
		public const string Ets = "ETS3 PROFESSIONAL";
		public const string Project = "Haus";
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

		public readonly HostRecorder Host = new HostRecorder();
		public readonly PlugInData PlugInData = new PlugInData();
		public MainForm Form;
		private Thread thread;

		/// <summary>Texts (caption: message) of the dialogs answered so far.</summary>
		public readonly List<string> Dialogs = new List<string>();

		/// <summary>
		/// The host's calls that name it and the device, first in both modes.
		/// </summary>
		private IPlugInData HandInDevice(string version)
		{
			IPlugInData host = PlugInData;
			host.SetPlugInVersion(version);
			host.SetHost(Host);
			host.SetLanguageId(1033);
			host.SetArtNumber("6936/30M");
			host.SetRoomName("Küche");
			host.SetDeviceAddress("1.1.5");
			host.SetProjectName(Project);
			host.SetGroupAddressLevel(3);
			host.SetDomainAddress(0);
			host.SetPhysAddress(0x1105);
			return host;
		}

		/// <summary>
		/// Hands in the host's data of a group address host: main group 1 "Licht" (id 1), middle
		/// group 1/0 (id 2), sub groups 1/0/1 (id "3") and 1/0/2 (id "4"), two one-bit objects 101
		/// and 102, the host's link 101 - 1/0/1, the parameter rcpdatabase = 4, and the blob.
		/// </summary>
		public void HandIn(byte[] blob)
		{
			IPlugInData host = HandInDevice(Ets);
			host.SetMediumType((int)MELMENEX.rcp.MediumType.TP0);
			host.SetSubGroups3(new[] { 2, 2 }, new[] { "3", "4" }, new[] { 1, 2 }, new[] { "Licht Küche", "Licht Flur" }, new[] { "", "" },
				new short[] { 0, 0 }, new[] { false, false }, new[] { false, false }, new[] { 0x0801, 0x0802 }, new[] { false, false });
			host.SetMiddleGroup(1, 2, 0, "Erdgeschoss", "", false);
			host.SetMainGroup(1, 1, "Licht", "", false);
			host.SetDeviceCommObjects(new[] { 101, 102 }, new[] { "Schalten 1", "Schalten 2" }, new[] { "Ein/Aus", "Ein/Aus" }, new[] { "", "" },
				new[] { true, true }, new short[] { 0, 0 }, new[] { false, false }, new[] { true, true }, new[] { true, true },
				new[] { true, true }, new[] { false, false }, new short[] { (short)ObjectSize.OneBit, (short)ObjectSize.OneBit }, new short[] { 0, 1 });
			host.SetAssociations3(new[] { "3" }, new[] { 101 }, new[] { true }, new[] { false });
			host.SetExtraDeviceParameters3(new object[] { 4 }, new[] { true });
			host.SetParameterInfos(new[] { 0 }, new short[] { 0 }, new[] { "rcpdatabase" }, new[] { "" });
			host.SetDeviceBlobData(blob);
		}

		/// <summary>
		/// Hands in the data of an action host, as stubs/Host does: its device, the panel of the
		/// PP40_Host catalogue at 1.1.5 in the room of a new project whose room has the action
		/// "Licht" 1/0/1 (switching), installed at "Flur"; the room view by rooms.
		/// </summary>
		public void HandInActionMode()
		{
			PrjDatabase database = new PrjDatabase();
			IProject project = null;
			int index = 0;
			database.Projects.AddNew(ref project, ref index);
			project.Name = Project;
			project.ProductDatabaseCompletePath = Path.Combine(MELMENEX.pp.Utilities.Utilities.CurrentDir, "Products", "RCP", "PP40_Host.xml");
			IRoom room = project.Domains.Item(0).Rooms.Item(0);
			IAction action;
			room.Actions.AddNew(out action, out index);
			action.Name = "Licht";
			action.GroupAddress = 0x0801;
			action.ObjectType = 1;
			action.DisplayOrder = index;
			room.Actions.Update(action);
			HostDevice = (Device)((MELMENEX.pp.BLogic.Project)project).RCPDevicesList.Item(0);
			HostDevice.PhysAddr = 0x1105;

			IPlugInData host = HandInDevice("POWERPRO_40");
			host.SetMediumType((int)MELMENEX.rcp.MediumType.TP);
			host.SetInstallationPlace("Flur");
			host.SetRoomView((int)MELMENEX.rcp.PlugInCommunication.PP.RoomView.RoomActions);
			host.SetExtraDeviceParameters3(new object[] { 4 }, new[] { true });
			host.SetParameterInfos(new[] { 0 }, new short[] { 0 }, new[] { "rcpdatabase" }, new[] { "" });
			host.SetDeviceBlobData(null);
			host.SetDevice(HostDevice);
		}

		/// <summary>The action host's device (action mode).</summary>
		public Device HostDevice;

		/// <summary>
		/// Opens the window not modally and waits until its Load has run.
		/// </summary>
		public static HostedWindow Open(byte[] blob)
		{
			HostedWindow window = new HostedWindow();
			window.HandIn(blob);
			window.Show();
			return window;
		}

		public void Show()
		{
			PlugInData.rcp = null;
			// Mono reports an exception of a window's handler (its Load too) here, for every
			// thread, and goes on with the half-loaded window; the test fails on it instead.
			Exception loadError = null;
			ThreadExceptionEventHandler failed = (sender, e) =>
			{
				if (Thread.CurrentThread == PlugInData.mainFormThread)
				{
					loadError = e.Exception;
				}
			};
			Application.ThreadException += failed;
			try
			{
				IPlugInData host = PlugInData;
				host.SetNotModal();
				host.Show();
				thread = PlugInData.mainFormThread;
				DateTime end = DateTime.Now + Timeout;
				while (PlugInData.rcp == null || !PlugInData.rcp.IsHandleCreated)
				{
					if (DateTime.Now > end || !thread.IsAlive)
					{
						throw new TimeoutException("The window did not open.");
					}
					Thread.Sleep(50);
				}
				Form = PlugInData.rcp;
				// Runs after the form's Load, which ShowDialog raises before its message loop.
				OnUi(() => { });
				if (loadError != null)
				{
					throw new InvalidOperationException("The window failed to load.", loadError);
				}
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
			finally
			{
				Application.ThreadException -= failed;
			}
		}

		/// <summary>
		/// Runs the code on the window's thread and passes on its exception.
		/// </summary>
		public void OnUi(System.Action code)
		{
			// The call runs in the test thread's context; the window's thread has the host's
			// language, as MainFormThread and MainForm_Load set it.
			int language = PlugInData.LanguageID;
			IAsyncResult result = Form.BeginInvoke((System.Action)(() =>
			{
				Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
				code();
			}));
			if (!result.AsyncWaitHandle.WaitOne(Timeout))
			{
				throw new TimeoutException("The window's thread did not answer.");
			}
			Form.EndInvoke(result);
		}

		public T OnUi<T>(Func<T> code)
		{
			T value = default(T);
			OnUi(() => { value = code(); });
			return value;
		}

		/// <summary>
		/// Calls a handler of the window (a menu's or a button's), answering the dialogs it opens,
		/// one answer each, in order.
		/// </summary>
		public void Click(string handler, params Action<Form>[] answers)
		{
			MethodInfo method = typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
			OnUi(() =>
			{
				Answer(answers);
				method.Invoke(Form, new object[] { Form, EventArgs.Empty });
			});
		}

		/// <summary>
		/// Closes the window as its close box does, answering the prompt, and waits for the form's
		/// thread to end when the window closed.
		/// </summary>
		public void Close(DialogResult answer)
		{
			OnUi(() =>
			{
				Answer(Reply(answer));
				Form.Close();
			});
			if (answer != DialogResult.Cancel)
			{
				Assert(thread.Join(Timeout), "The window did not close.");
			}
		}

		public bool IsClosed
		{
			get { return !thread.IsAlive; }
		}

		/// <summary>
		/// Answers the dialogs the current UI call opens, from a timer on the window's thread. A
		/// timer does not tick while its own tick runs, so each answer has a timer of its own: the
		/// next one already runs when an answer opens a dialog.
		/// </summary>
		public void Answer(params Action<Form>[] answers)
		{
			List<Form> known = new List<Form>();
			foreach (Form f in Application.OpenForms)
			{
				known.Add(f);
			}
			Answer(new Queue<Action<Form>>(answers), known);
		}

		private void Answer(Queue<Action<Form>> answers, List<Form> known)
		{
			if (answers.Count == 0)
			{
				return;
			}
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				List<Form> open = new List<Form>();
				foreach (Form f in Application.OpenForms)
				{
					open.Add(f);
				}
				foreach (Form f in open)
				{
					if (!known.Contains(f) && f.Visible)
					{
						timer.Stop();
						known.Add(f);
						lock (Dialogs)
						{
							Dialogs.Add(f.Text + ": " + MessageOf(f));
						}
						Action<Form> answer = answers.Dequeue();
						Answer(answers, known);
						answer(f);
						return;
					}
				}
			};
			timer.Start();
		}

		/// <summary>Mono's message box keeps its text in a field.</summary>
		private static string MessageOf(Form form)
		{
			FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return field == null ? "" : Convert.ToString(field.GetValue(form));
		}

		public static Action<Form> Reply(DialogResult result)
		{
			return f => f.DialogResult = result;
		}

		/// <summary>Clicks the dialog's button kept in the field of that name.</summary>
		public static Action<Form> Press(string button)
		{
			return f => Field<Button>(f, button).PerformClick();
		}

		public static T Field<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
				{
					return (T)field.GetValue(o);
				}
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		public T Field<T>(string name)
		{
			return Field<T>(Form, name);
		}

		private static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				throw new TimeoutException(message);
			}
		}

		/// <summary>
		/// Closes a window a test left open, answering No (nothing is created in the host), so that
		/// the window lets go of the project's events as a closing window does.
		/// </summary>
		public void Dispose()
		{
			// The window's first read of its project sets this; without a blob nothing clears it,
			// and a later project read in this process would update its actions from our maps.
			InnerProject.ForceUpdate = false;
			Form = Form ?? PlugInData.rcp;
			if (thread != null && thread.IsAlive && Form != null)
			{
				try
				{
					IAsyncResult result = Form.BeginInvoke((System.Action)(() =>
					{
						Answer(Reply(DialogResult.No));
						Form.Close();
					}));
					result.AsyncWaitHandle.WaitOne(Timeout);
					// A window that failed on load may refuse to close: its thread's message loops
					// are ended, so that the run does not wait for it at its end.
					if (!thread.Join(Timeout))
					{
						Form.BeginInvoke((System.Action)Application.ExitThread);
						thread.Join(Timeout);
					}
				}
				catch (Exception)
				{
				}
			}
			// The parameter editors keep one control for all grids, made on (and bound to) the
			// first grid that edits: this window's, whose thread has ended.
			foreach (Type editor in new[] { typeof(EditorParameterEnum), typeof(EditorParameterNumeric) })
			{
				foreach (FieldInfo field in editor.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
				{
					if (typeof(Control).IsAssignableFrom(field.FieldType))
					{
						field.SetValue(null, null);
					}
				}
			}
		}

		/// <summary>
		/// A saved project (the blob the host keeps) whose first channel switches, with its object
		/// linked to the external group address 1/0/1 (host id "3") and, when asked, the second
		/// channel's object to 1/0/2 (host id "4").
		/// </summary>
		public static byte[] Blob(bool secondLink)
		{
			return Blob(secondLink, "en-US");
		}

		/// <summary>The same, made in the culture whose language the project takes.</summary>
		public static byte[] Blob(bool secondLink, string culture)
		{
			System.Globalization.CultureInfo before = Thread.CurrentThread.CurrentUICulture;
			Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
			InnerProject.ForceUpdate = false;
			InnerProject project = InnerProject.GetProjectData(Ets, null, 4);
			Thread.CurrentThread.CurrentUICulture = before;
			Link(project, project.RCPDevicesList.Item(0).Channels.Item(0), 0x0801, "3", "alt 1");
			if (secondLink)
			{
				Link(project, project.RCPDevicesList.Item(0).Channels.Item(1), 0x0802, "4", "alt 2");
			}
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, project);
			return stream.ToArray();
		}

		private static void Link(InnerProject project, IChannel channel, int groupAddress, string hostId, string name)
		{
			for (int i = 0; i < channel.Applications.Count; i++)
			{
				if (channel.Applications.Item(i).Name == "Schalten")
				{
					channel.SetApplication(channel.Applications.Item(i));
				}
			}
			IRoom room = project.Project.Domains[0].Rooms[0];
			IAction action;
			int index;
			room.Actions.AddNew(out action, out index);
			action.GroupAddress = groupAddress;
			action.Name = name;
			action.ObjectType = 1;
			((Action)action).ExternalGroupAddressID = hostId;
			room.Actions.Update(action);
			ICommunicationObject communicationObject = channel.Application.CommunicationObjects.Item(0);
			IAssociation association;
			communicationObject.Associations.AddNew(out association, out index);
			association.Action = action;
			association.CommunicationObject = communicationObject;
			association.Send = true;
			communicationObject.Associations.Update(association);
		}

		public static InnerProject Read(byte[] blob)
		{
			return (InnerProject)new BinaryFormatter().Deserialize(new MemoryStream(blob));
		}
	}
}
