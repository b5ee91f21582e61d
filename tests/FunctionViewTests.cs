/*
 * Tests the function view and the address tree through their user interface. Panel builds a shown
 * form with both controls joined to one new project, and a host group tree holding the single
 * group Light. Ui reaches private handlers and fields by reflection, Mouse sends real X pointer
 * events, and Modal answers the dialogs and drop-downs a handler opens on a timer. Each test
 * focuses a row first and then calls the handler of a context menu item, as a right click followed
 * by a menu choice would. Every Panel keeps a guard Modal that closes and reports any window no
 * test answers, so a forgotten dialog fails the test rather than hanging it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPEnums;
using Microsoft.Win32;
using Xunit;
using Application = System.Windows.Forms.Application;
using Timer = System.Windows.Forms.Timer;

namespace MELMENEX.rcp.Tests.Views
{
	/// <summary>
	/// The address tree and the function view of a new project, joined as MainForm joins them, in a
	/// shown form; the host's tree holds 0/0/1 "Licht".
	/// </summary>
	internal sealed class Panel : IDisposable
	{
		/// <summary>
		/// Field initializers run in order, so the guard is answering windows before the form or
		/// controls exist. Dispose disposes it last.
		/// </summary>
		private readonly Modal guard = Modal.Guard();
		public readonly Form Form = new Form();
		public readonly Addresses Addresses = new Addresses();
		public readonly FunctionView View = new FunctionView();
		public readonly InnerProject Project;
		/// <summary>
		/// The host's group tree: one main group, one middle group and the subgroup Light.
		/// </summary>
		public readonly ArrayList MainGroups = new ArrayList();
		/// <summary>
		/// One table shared by Addresses and View, so a link made in either appears where the tests
		/// check it.
		/// </summary>
		public readonly Hashtable NewAssociations = new Hashtable();
		public readonly SubGroup Light = new SubGroup();
		/// <summary>How often the trees reported a change (MainForm redraws the preview then).</summary>
		public int Changes;

		public Panel() : this(4)
		{
		}

		/// <summary>The same with a new project of a panel of that code.</summary>
		public Panel(int code)
		{
			// The settings key is written before the project and controls are created, so their
			// reads find every value.
			WriteRegistry();
			Project = InnerProject.GetProjectData("ETS3 PROFESSIONAL", null, code);
			MainGroup main = new MainGroup();
			main.name = "Haupt";
			main.middleGroups = new ArrayList();
			MiddleGroup middle = new MiddleGroup();
			middle.name = "Mitte";
			middle.subGroups = new ArrayList();
			main.middleGroups.Add(middle);
			Light.id = "{11111111-1111-1111-1111-111111111111}";
			Light.address = 1;
			Light.groupAddress = 1;
			Light.name = "Licht";
			// Type and objectSize -1 leave the group without a size. One test sets both to 0 to
			// give it one-bit links.
			Light.type = -1;
			Light.objectSize = -1;
			middle.subGroups.Add(Light);
			MainGroups.Add(main);

			Addresses.SetFunctionView(View);
			Addresses.NewAssociations = NewAssociations;
			View.NewAssociations = NewAssociations;
			View.MainApplication = MainApplication.Ets;
			// Level 3 matches the depth passed to InsertAddresses below.
			View.AddressLevel = 3;
			View.MainGroups = MainGroups;
			View.InternalAddresses = Project.InternalAddresses;
			View.GridFunctionView.MediumType = MediumType.TP0;
			View.NewProject = Project.NewProject;
			View.Devices = Project.RCPDevicesList;
			View.Project = Project.Project;
			Form.Size = new Size(1000, 700);
			Addresses.Dock = DockStyle.Left;
			View.Dock = DockStyle.Fill;
			Form.Controls.Add(View);
			Form.Controls.Add(Addresses);
			Form.Show();
			// The handlers are attached before the tree is filled, so any change those calls
			// report is counted too.
			Addresses.ProjectChanged += delegate { Changes++; };
			View.ProjectChanged += delegate { Changes++; };
			Addresses.Project = Project.Project;
			Addresses.InsertAddresses(MainGroups, 3);
			Addresses.InternalAddresses = Project.InternalAddresses;
		}

		public GridFunctionView Grid
		{
			get { return View.GridFunctionView; }
		}

		public IRoom Room
		{
			get { return Project.Project.Domains[0].Rooms[0]; }
		}

		/// <summary>
		/// Writes the program's settings key with every value its first load writes, so that a
		/// window opened later in this run finds the key whole.
		/// </summary>
		public static void WriteRegistry()
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BelveRix Elektro\Raum Control Panel");
			key.SetValue("SplitterPos", 170);
			key.SetValue("SplitterPosAddress", 450);
			key.SetValue("SplitterPosFunction", 480);
			key.SetValue("SplitterPosFunctionColumnHeader", 240);
			key.SetValue("SplitterPosParameterColumnHeader", 240);
			key.SetValue("AutoSave", 1);
			key.SetValue("AutoSaveTime", 1);
			key.SetValue("AutoMove", 0);
			key.Close();
		}

		/// <summary>The grid row whose item matches, e.g. the n-th object or channel.</summary>
		public int Row(Predicate<object> match)
		{
			// Only rows present in the grid are scanned, so an object whose row is collapsed,
			// hidden or removed gives -1, which several tests check for. The first match wins.
			for (int row = 0; row < Grid.RowsCount; row++)
			{
				Item item = Grid.GetItem(row);
				if (item != null && match(item.Tag))
				{
					return row;
				}
			}
			return -1;
		}

		public int Row(object tag)
		{
			// Matches by reference, not by Equals.
			return Row(delegate (object o) { return o == tag; });
		}

		/// <summary>Focuses the row's text cell (a link's text sits in the column of its level).</summary>
		public void Focus(int row)
		{
			Item item = Grid.GetItem(row);
			(Grid[row, item.Level + 1] ?? Grid[row, item.Level]).Focus();
		}

		public IChannel Channel(int device, int channel)
		{
			// Both indices start at 0: the device in the project's list, then the channel within
			// that device.
			return Project.RCPDevicesList.Item(device).Channels.Item(channel);
		}

		public TreeNode LightNode
		{
			// Follows the first node on each of four levels of the external tree, which in this
			// panel ends at Light's node.
			get { return Addresses.externalAddresses.Nodes[0].Nodes[0].Nodes[0].Nodes[0]; }
		}

		/// <summary>Links the object through its context menu's connect dialog, choosing 0/0/1.</summary>
		public IAssociation Link(ICommunicationObject communicationObject)
		{
			return Link(communicationObject, Light);
		}

		public IAssociation Link(ICommunicationObject communicationObject, SubGroup subGroup)
		{
			// The menu handler works on the focused row, so the object's row is focused first.
			Focus(Row(communicationObject));
			// The connect dialog is answered from inside: its own address tree is set to the
			// subgroup's node, its OK handler runs, and OK closes it.
			using (new Modal(delegate (Form form)
			{
				Addresses tree = Ui.Field<Addresses>(form, "addresses");
				tree.externalAddresses.SelectedNode = Ui.Find(tree.externalAddresses.Nodes, subGroup);
				Ui.Call(form, "btOK_Click", null, EventArgs.Empty);
				return DialogResult.OK;
			}))
			{
				Ui.Call(Grid, "menuItemObjectConnectExternal_Click", null, EventArgs.Empty);
			}
			// The new link is taken to be the last entry in the object's associations.
			return communicationObject.Associations.Item(communicationObject.Associations.Count - 1);
		}

		public void Dispose()
		{
			// All enum cells of the program share one static combo box; it must outlive this window.
			Control comboBox = (Control)typeof(EditorParameterEnum).GetField("comboBox", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			// The combo box is detached so that disposing the form does not dispose it along with
			// the form's controls.
			if (comboBox != null && comboBox.Parent != null)
			{
				comboBox.Parent.Controls.Remove(comboBox);
			}
			Form.Dispose();
			// The guard is disposed after the form, so windows opened while the form closes are
			// still handled. Disposing it throws if it had to close a window.
			guard.Dispose();
		}
	}

	/// <summary>Reflection on the private handlers the menus and buttons call.</summary>
	internal static class Ui
	{
		public static object Call(object target, string name, params object[] args)
		{
			// Walks from the runtime type up through every base type. DeclaredOnly lists each
			// method once, at the level that declares it, which also finds private handlers of
			// base classes.
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A method is chosen by name, parameter count and argument types, and the
					// first one that fits is called.
					if (method.Name == name && method.GetParameters().Length == args.Length && Fits(method.GetParameters(), args))
					{
						try
						{
							return method.Invoke(target, args);
						}
						catch (TargetInvocationException ex)
						{
							// The handler's own exception is rethrown with its stack, so a test's
							// Assert.Throws sees it rather than TargetInvocationException.
							System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
						}
					}
				}
			}
			throw new MissingMethodException(target.GetType().Name, name);
		}

		private static bool Fits(ParameterInfo[] parameters, object[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				// A null argument fits any parameter type.
				if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i]))
				{
					return false;
				}
			}
			return true;
		}

		public static T Field<T>(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				// Private fields of a base class are not returned through a derived type, so each
				// type in the chain is asked in turn.
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (field != null)
				{
					return (T)field.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		public static void SetText(object form, string textBox, string text)
		{
			Field<TextBox>(form, textBox).Text = text;
		}

		public static TreeNode Find(TreeNodeCollection nodes, object tag)
		{
			foreach (TreeNode node in nodes)
			{
				// Depth-first search comparing tags by reference, returning the first node that
				// matches.
				if (node.Tag == tag)
				{
					return node;
				}
				TreeNode found = Find(node.Nodes, tag);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// The mouse of the virtual display, moved and pressed through the X server (XTest), so the
	/// program gets the events a user's mouse gives, grabs included.
	/// </summary>
	internal static class Mouse
	{
		/// <summary>
		/// X button numbers: 1 is the left button and 3 the right.
		/// </summary>
		public const uint Left = 1, Right = 3;

		[DllImport("libX11.so.6")]
		private static extern IntPtr XOpenDisplay(IntPtr name);

		[DllImport("libX11.so.6")]
		private static extern int XFlush(IntPtr display);

		[DllImport("libXtst.so.6")]
		private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);

		[DllImport("libXtst.so.6")]
		private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, UIntPtr delay);

		/// <summary>
		/// Opened once, on the display named by the DISPLAY environment variable, and shared by
		/// every call.
		/// </summary>
		private static readonly IntPtr display = XOpenDisplay(IntPtr.Zero);

		/// <summary>Presses and releases the button at the point (screen coordinates).</summary>
		public static void Click(Point point, uint button)
		{
			// Screen -1 moves the pointer on the current screen. A delay of zero sends each event
			// at once.
			XTestFakeMotionEvent(display, -1, point.X, point.Y, UIntPtr.Zero);
			XTestFakeButtonEvent(display, button, true, UIntPtr.Zero);
			XTestFakeButtonEvent(display, button, false, UIntPtr.Zero);
			// XFlush sends the queued requests to the server. The program only sees the events
			// when its message loop runs, for example in Wait.
			XFlush(display);
		}

		/// <summary>The middle of the cell's left part, on the screen.</summary>
		public static Point At(GridFunctionView grid, SourceGrid2.Cells.Real.Cell cell)
		{
			// Scrolls the cell into view first, so its display rectangle lies on the screen.
			grid.ShowCell(cell);
			Rectangle bounds = (Rectangle)Ui.Call(grid, "CellDisplayRectangle", cell);
			// Five pixels in from the left edge, halfway down. For example, bounds at (100, 40)
			// with height 20 give (105, 50) before the point is converted to screen coordinates.
			return grid.PointToScreen(new Point(bounds.X + 5, bounds.Y + bounds.Height / 2));
		}

		/// <summary>Handles the window's events for a while.</summary>
		public static void Wait(int milliseconds)
		{
			// Pumps messages about every 10 ms until the time is up, so timers, X events and
			// pending redraws get processed.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}
	}

	/// <summary>
	/// Answers every modal window (dialog or message box) and drop-down list that opens while it
	/// is alive (a drop-down is hidden after its answer); each Panel keeps a guard that closes
	/// windows nobody answers. A window still open 5 s after its answer is closed, so no test can
	/// hang. Dispose fails the test if an answer threw.
	/// </summary>
	internal sealed class Modal : IDisposable
	{
		/// <summary>
		/// A Windows Forms timer, so Tick runs on the UI thread, also inside a dialog's modal loop.
		/// </summary>
		private readonly Timer timer = new Timer();
		private readonly Func<Form, DialogResult> answer;
		/// <summary>
		/// When each window was answered. This is used to close windows still open 5 s later.
		/// </summary>
		private readonly Dictionary<Form, DateTime> answered = new Dictionary<Form, DateTime>();
		/// <summary>
		/// When each window was first seen, compared with delay before answering it.
		/// </summary>
		private readonly Dictionary<Form, DateTime> shown = new Dictionary<Form, DateTime>();
		/// <summary>
		/// Zero for the Modals tests create, and 10 s for a Panel's guard.
		/// </summary>
		private readonly TimeSpan delay;
		public readonly List<string> Seen = new List<string>();
		/// <summary>
		/// The last failure seen. It is rethrown from Dispose, not from Tick, so the test fails
		/// where the Modal ends.
		/// </summary>
		private Exception error;

		public Modal(Func<Form, DialogResult> answer) : this(answer, TimeSpan.Zero)
		{
		}

		private Modal(Func<Form, DialogResult> answer, TimeSpan delay)
		{
			this.answer = answer;
			this.delay = delay;
			timer.Interval = 50;
			timer.Tick += Tick;
			timer.Start();
		}

		/// <summary>Answers every window with the same result.</summary>
		public Modal(DialogResult result) : this(delegate (Form form) { return result; })
		{
		}

		/// <summary>Closes, and fails the test for, any window nobody answered within 10 s.</summary>
		public static Modal Guard()
		{
			return new Modal(delegate (Form form) { throw new InvalidOperationException("unexpected window " + Describe(form)); }, TimeSpan.FromSeconds(10));
		}

		private void Tick(object sender, EventArgs e)
		{
			// Copied first because answering closes or hides forms, which changes
			// Application.OpenForms.
			List<Form> forms = new List<Form>();
			foreach (Form open in Application.OpenForms)
			{
				forms.Add(open);
			}
			foreach (Form form in forms)
			{
				// A borderless window is taken to be a drop-down list.
				bool popup = form.FormBorderStyle == FormBorderStyle.None;
				// Hidden windows and ordinary non-modal forms, such as the Panel's own form, are
				// skipped.
				if (!form.Visible || !(form.Modal || popup))
				{
					continue;
				}
				if (!shown.ContainsKey(form))
				{
					shown[form] = DateTime.Now;
				}
				if (!answered.ContainsKey(form))
				{
					// Holds back the guard, so a Modal created by a test always answers first. The
					// guard acts only on windows left open for 10 s.
					if (DateTime.Now - shown[form] < delay)
					{
						continue;
					}
					answered[form] = DateTime.Now;
					Seen.Add(Describe(form));
					// Cancel is used when the answer throws, so the window still closes. The
					// guard's answer always throws, so a window it answers is cancelled and its
					// Describe text is recorded as the error.
					DialogResult result = DialogResult.Cancel;
					try
					{
						result = answer(form);
					}
					catch (Exception ex)
					{
						error = ex;
					}
					// A drop-down has no dialog result to end it, so it is hidden. Setting
					// DialogResult on a modal form ends its ShowDialog with that result.
					if (popup)
					{
						form.Hide();
					}
					else
					{
						form.DialogResult = result;
					}
				}
				else if (DateTime.Now - answered[form] > TimeSpan.FromSeconds(5))
				{
					error = new TimeoutException(Describe(form) + " did not close");
					form.Close();
				}
			}
		}

		/// <summary>The window's caption and, for a message box, its text.</summary>
		private static string Describe(Form form)
		{
			string text = form.Text;
			// Appends the value of every private string field declared by the form's own class.
			// For a message box, this adds its text to the caption.
			foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (field.FieldType == typeof(string) && field.DeclaringType == form.GetType())
				{
					text += "|" + field.GetValue(form);
				}
			}
			// Gives the type name, a colon, the caption, and then each field value after a bar.
			return form.GetType().Name + ":" + text;
		}

		public void Dispose()
		{
			// The timer is stopped before any throw, so it answers nothing after this Modal ends.
			timer.Stop();
			timer.Dispose();
			if (error != null)
			{
				// Wraps the recorded failure so the test's message names the window or the answer
				// that failed.
				throw new Exception("answering a modal window failed", error);
			}
		}
	}

	public class FunctionViewTests
	{
		/// <summary>
		/// A settings key that holds no position of the function view's splitters (neither has
		/// been moved yet): the view opens, restores its header splitter after its timer, and
		/// keeps where the user then moves it.
		/// </summary>
		[Fact]
		public void ViewOpensWithASettingsKeyWithoutItsSplitterPositions()
		{
			const string Key = @"Software\BelveRix Elektro\Raum Control Panel";
			// The key is written whole first, and then the two splitter values of the function
			// view are removed.
			Panel.WriteRegistry();
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key, true))
			{
				key.DeleteValue("SplitterPosFunction");
				key.DeleteValue("SplitterPosFunctionColumnHeader");
			}
			Exception error = null;
			// Exceptions thrown in the view's event handlers are raised through
			// Application.ThreadException rather than in the test, so they are captured here and
			// asserted below.
			ThreadExceptionEventHandler failed = delegate (object sender, ThreadExceptionEventArgs e) { error = e.Exception; };
			Application.ThreadException += failed;
			try
			{
				using (Form form = new Form())
				{
					FunctionView view = new FunctionView();
					view.Dock = DockStyle.Fill;
					form.Controls.Add(view);
					form.Show();
					Splitter header = Ui.Field<HeaderColumns>(view.Functions, "headerColumns").Splitter;
					object saved = null;
					DateTime end = DateTime.Now.AddSeconds(20);
					// The move to 200 is repeated until the header value appears in the settings
					// key, for up to 20 s. This covers the restore that runs after the view's
					// timer.
					while (saved == null && DateTime.Now < end)
					{
						header.SplitPosition = 200;
						Mouse.Wait(50);
						using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
						{
							saved = key.GetValue("SplitterPosFunctionColumnHeader");
						}
					}
					Assert.Null(error);
					Assert.NotNull(saved);
				}
			}
			finally
			{
				Application.ThreadException -= failed;
				// Writes the whole key again, so later tests find both values.
				Panel.WriteRegistry();
			}
		}

		[Fact]
		public void ExpandAllShowsEveryLevelAndCollapseAllOnlyTheDevices()
		{
			using (Panel panel = new Panel())
			{
				// A new Panel shows one row per device, as the last assertion confirms.
				int devices = panel.Grid.RowsCount;
				panel.View.ExpandAll();
				// Cast to the concrete Channel to reach its nested channels. The object of the
				// first sub-channel has a row only once every level is expanded.
				Assert.True(panel.Row(((MELMENEX.pp.BLogic.Channel)panel.Channel(4, 0)).Channels.Item(0).Application.CommunicationObjects.Item(0)) > 0);
				panel.View.CollapseAll();
				Assert.Equal(devices, panel.Grid.RowsCount);
				Assert.Equal(panel.Project.RCPDevicesList.Count, devices);
			}
		}

		[Fact]
		public void HiddenDeviceGetsNoHeightUnlessOneOfItsRowsIsSelected()
		{
			using (Panel panel = new Panel())
			{
				IDevicesList devices = panel.Project.RCPDevicesList;
				panel.View.ExpandAll();
				// Hiding returns true, gives the device row a height of 0 and takes its channels
				// out of the grid, so their rows give -1.
				Assert.True(panel.Grid.HideDevice(devices.Item(1), devices.Item(2), true));
				Assert.Equal(0, panel.Grid.Rows[panel.Row(devices.Item(1))].Height);
				Assert.Equal(-1, panel.Row(panel.Channel(1, 0)));
				Assert.True(panel.Grid.HideDevice(devices.Item(1), devices.Item(2), false));
				// Showing the device again gives back the row height of 20.
				Assert.Equal(20, panel.Grid.Rows[panel.Row(devices.Item(1))].Height);

				int row = panel.Row(devices.Item(2));
				// With one of its rows selected, hiding device 2 is refused with exactly one
				// message box, whose text the assertion checks, and its row keeps its height.
				panel.Grid[row, 0].Select = true;
				using (Modal modal = new Modal(DialogResult.OK))
				{
					Assert.False(panel.Grid.HideDevice(devices.Item(2), devices.Item(3), true));
					Assert.Contains("Raumklima", Assert.Single(modal.Seen));
				}
				Assert.NotEqual(0, panel.Grid.Rows[panel.Row(devices.Item(2))].Height);
			}
		}

		[Fact]
		public void HidingADeviceLeavesTheOtherDevicesNames()
		{
			using (Panel panel = new Panel())
			{
				IDevicesList devices = panel.Project.RCPDevicesList;
				Color shown = Name(panel, devices.Item(0)).ForeColor;
				Assert.True(panel.Grid.HideDevice(devices.Item(1), devices.Item(2), true));
				// The hidden device's name is drawn in its own background color, and the names of
				// its neighbours keep the color they had before.
				Assert.Equal(Name(panel, devices.Item(1)).BackColor, Name(panel, devices.Item(1)).ForeColor);
				Assert.Equal(shown, Name(panel, devices.Item(0)).ForeColor);
				Assert.Equal(shown, Name(panel, devices.Item(2)).ForeColor);
			}
		}

		private static SourceGrid2.Cells.Real.Cell Name(Panel panel, IDevice device)
		{
			int row = panel.Row(device);
			// The name cell is one column right of the row's level, the same cell Panel.Focus
			// prefers.
			return (SourceGrid2.Cells.Real.Cell)panel.Grid[row, panel.Grid.GetItem(row).Level + 1];
		}

		[Fact]
		public void JumpToChannelExpandsItsDeviceAndShowsItsApplication()
		{
			using (Panel panel = new Panel())
			{
				object shown = null;
				// The sender of SelectionChanged is recorded as the object the view was told to
				// show.
				panel.Grid.SelectionChanged += delegate (object sender, EventArgs e) { shown = sender; };
				IChannel channel = panel.Channel(1, 2);
				// Selecting a channel expands its device, so the channel gets a row and becomes
				// the selected object.
				panel.Grid.SelectObject(channel);
				Assert.True(panel.Row(channel) > 0);
				Assert.Same(channel, panel.Grid.GetSelectedObject());
				Assert.Same(channel, shown);

				panel.Grid.SelectObject(panel.Project.RCPDevicesList.Item(3));
				Assert.Same(panel.Project.RCPDevicesList.Item(3), panel.Grid.GetSelectedObject());
				Assert.Same(panel.Project.RCPDevicesList.Item(3), shown);
			}
		}

		[Fact]
		public void LinkByConnectDialogCreatesTheRoomActionAndSendsFirst()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				ICommunicationObject switching = panel.Channel(0, 0).Application.CommunicationObjects.Item(0);
				IAssociation link = panel.Link(switching);

				Assert.Equal(1, switching.Associations.Count);
				Assert.Equal(1, link.Action.GroupAddress);
				Assert.Equal("Licht", link.Action.Name);
				Assert.True(link.Send);
				Assert.True(panel.NewAssociations.ContainsKey(link.ItemID));
				// The new link's row sits right below its object's row.
				Assert.Equal(panel.Row(switching) + 1, panel.Row(link));

				ICommunicationObject second = panel.Channel(0, 1).Application.CommunicationObjects.Item(0);
				IAssociation other = panel.Link(second);
				// A second link to the same group reuses the room's action instead of creating
				// another, so the room holds one external action for address 1.
				Assert.Same(link.Action, other.Action);
				Assert.Equal(1, CountActions(panel.Room, 1));
				Assert.True(panel.Changes > 0);
			}
		}

		[Fact]
		public void DropIsRefusedForTheSameAddressTwiceAndForAnotherSize()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				ICommunicationObject switching = panel.Channel(1, 0).Application.CommunicationObjects.Item(0);
				ICommunicationObject text = panel.Channel(1, 0).Application.CommunicationObjects.Item(1);
				ICommunicationObject other = panel.Channel(0, 0).Application.CommunicationObjects.Item(0);
				// A host group whose links are one bit, as the host reports it.
				panel.Light.type = 0;
				panel.Light.objectSize = 0;
				panel.Link(switching);
				// The drag data uses a string format name and carries the group address object the
				// tree gives for Light's node.
				DataObject light = new DataObject("MELMENEX.rcp.Controls.GroupAddress", panel.Addresses.GetGroupAddress(panel.LightNode));
				// The object already linked to 0/0/1 is refused, as is the text object, whose size
				// differs from one bit. The unlinked switching object of another channel is
				// accepted. The same group offered under the action format is refused.
				Assert.False((bool)Ui.Call(panel.Grid, "CanConnect", light, switching));
				Assert.False((bool)Ui.Call(panel.Grid, "CanConnect", light, text));
				Assert.True((bool)Ui.Call(panel.Grid, "CanConnect", light, other));
				Assert.False((bool)Ui.Call(panel.Grid, "CanConnect", new DataObject("MELMENEX.pp.BLogic.Action", light.GetData("MELMENEX.rcp.Controls.GroupAddress")), other));
			}
		}

		private static int CountActions(IRoom room, int groupAddress)
		{
			int count = 0;
			foreach (IAction action in room.Actions)
			{
				// Actions of internal addresses are not counted.
				if (action.GroupAddress == groupAddress && !((MELMENEX.pp.BLogic.Action)action).InternalAddress)
				{
					count++;
				}
			}
			return count;
		}

		[Fact]
		public void LinkByDropOnTheObjectRow()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				ICommunicationObject text = panel.Channel(1, 0).Application.CommunicationObjects.Item(1);
				int row = panel.Row(text);
				GroupAddress light = panel.Addresses.GetGroupAddress(panel.LightNode);
				DataObject data = new DataObject("MELMENEX.rcp.Controls.GroupAddress", light);
				SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)panel.Grid[row, panel.Grid.GetItem(row).Level + 1];
				// The real cursor is moved over the object's name cell, and DragEventArgs is given
				// the cursor's screen position, as a real drag would be.
				Cursor.Position = Mouse.At(panel.Grid, cell);
				Application.DoEvents();
				DragEventArgs drop = new DragEventArgs(data, 0, Cursor.Position.X, Cursor.Position.Y, DragDropEffects.Link, DragDropEffects.Link);
				Ui.Call(panel.Grid, "GridFunctionView_DragOver", panel.Grid, drop);
				Assert.Equal(DragDropEffects.Link, drop.Effect);
				Ui.Call(panel.Grid, "GridFunctionView_DragDrop", panel.Grid, drop);

				Assert.Equal(1, text.Associations.Count);
				Assert.Equal(1, text.Associations.Item(0).Action.GroupAddress);
			}
		}

		[Fact]
		public void SearchHighlightsTheDeviceUsingTheAddressAndSearchingAgainEndsIt()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IAssociation link = panel.Link(panel.Channel(1, 0).Application.CommunicationObjects.Item(0));
				IDevice display = panel.Project.RCPDevicesList.Item(1);
				IDevice keys = panel.Project.RCPDevicesList.Item(0);
				// The search works on the node selected in the external tree.
				panel.Addresses.externalAddresses.SelectedNode = panel.LightNode;

				// The same menu item turns search mode on, and calling it again turns it off.
				Ui.Call(panel.Addresses, "menuItemSearchExternalAddress_Click", null, EventArgs.Empty);
				Assert.True(panel.Addresses.IsSearchMode);
				Assert.True(panel.Grid.IsSearchMode);
				Assert.True(((Device)display).IsSelected);
				Assert.True(((MELMENEX.pp.BLogic.Channel)panel.Channel(1, 0)).IsSelected);
				Assert.True(((MELMENEX.pp.BLogic.Association)link).IsSelected);
				// Only the display device uses the address, so the keys device is not highlighted.
				Assert.False(((Device)keys).IsSelected);

				Ui.Call(panel.Addresses, "menuItemSearchExternalAddress_Click", null, EventArgs.Empty);
				Assert.False(panel.Addresses.IsSearchMode);
				Assert.False(((Device)display).IsSelected);
				Assert.False(((MELMENEX.pp.BLogic.Association)link).IsSelected);
			}
		}

		[Fact]
		public void RemovingALinkAsksFirstAndQueuesItForTheHost()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				ICommunicationObject switching = panel.Channel(0, 0).Application.CommunicationObjects.Item(0);
				IAssociation link = panel.Link(switching);
				panel.Focus(panel.Row(link));
				// Answering No asks exactly one question and keeps the link.
				using (Modal modal = new Modal(DialogResult.No))
				{
					Ui.Call(panel.Grid, "menuItemAssociationDeleteAssociation_Click", null, EventArgs.Empty);
					Assert.Single(modal.Seen);
				}
				Assert.Equal(1, switching.Associations.Count);

				panel.Focus(panel.Row(link));
				using (new Modal(DialogResult.Yes))
				{
					Ui.Call(panel.Grid, "menuItemAssociationDeleteAssociation_Click", null, EventArgs.Empty);
				}
				Assert.Equal(0, switching.Associations.Count);
				Assert.Equal(0, link.Action.Associations.Count);
				Assert.Equal(-1, panel.Row(link));
				Assert.False(panel.NewAssociations.ContainsKey(link.ItemID));
				// A removed link leaves NewAssociations and is recorded in the grid's
				// RemovedAssociations.
				Assert.True(panel.Grid.RemovedAssociations.ContainsKey(link.ItemID));
			}
		}

		[Fact]
		public void RightClickedLinkIsTheOneTheContextMenuRemoves()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IAssociation first = panel.Link(panel.Channel(0, 0).Application.CommunicationObjects.Item(0));
				IAssociation second = panel.Link(panel.Channel(0, 1).Application.CommunicationObjects.Item(0));
				panel.Focus(panel.Row(second));
				int row = panel.Row(first);
				// A point in the level column of the first link's row, while the second link's row
				// has the focus.
				Point point = Mouse.At(panel.Grid, (SourceGrid2.Cells.Real.Cell)panel.Grid[row, panel.Grid.GetItem(row).Level]);
				// The menu's own loop runs no timers; a click beside the window closes it.
				Thread closer = new Thread(delegate () { Thread.Sleep(1500); Mouse.Click(new Point(1270, 1010), Mouse.Left); });
				closer.Start();
				// A right click selects the first link, so the menu item must remove that link and
				// not the focused one.
				Mouse.Click(point, Mouse.Right);
				// Pumps messages for 3 s, longer than the closer thread's 1.5 s wait, and Join
				// then makes sure the click outside was sent.
				Mouse.Wait(3000);
				closer.Join();
				using (new Modal(DialogResult.Yes))
				{
					Ui.Call(panel.Grid, "menuItemAssociationDeleteAssociation_Click", null, EventArgs.Empty);
				}
				Assert.Equal(-1, panel.Row(first));
				Assert.NotEqual(-1, panel.Row(second));
			}
		}

		[Fact]
		public void SendAndGroupSpeakerAreSetOnExternalLinksOnly()
		{
			using (Panel panel = new Panel())
			{
				// Internal address 5 is added to the project and handed to the tree, so the
				// internal connect dialog can offer it.
				panel.Project.InternalAddresses.Add(new InternalAddress(5, "Intern"));
				panel.Addresses.InternalAddresses = panel.Project.InternalAddresses;
				panel.View.ExpandAll();
				IAssociation link = panel.Link(panel.Channel(0, 0).Application.CommunicationObjects.Item(0));
				// Send is cleared first, so the menu item has something to set.
				link.Send = false;
				panel.Focus(panel.Row(link));
				Ui.Call(panel.Grid, "menuItemAssociationSetSendOption_Click", null, EventArgs.Empty);
				Assert.True(link.Send);
				panel.Focus(panel.Row(link));
				Ui.Call(panel.Grid, "menuItemAssociationSetGroupSpeaker_Click", null, EventArgs.Empty);
				Assert.True(link.GroupSpeaker);
				panel.Focus(panel.Row(link));
				Ui.Call(panel.Grid, "menuItemAssociationDeleteGroupSpeaker_Click", null, EventArgs.Empty);
				Assert.False(link.GroupSpeaker);

				ICommunicationObject other = panel.Channel(0, 1).Application.CommunicationObjects.Item(0);
				panel.Focus(panel.Row(other));
				using (new Modal(delegate (Form form)
				{
					Addresses tree = Ui.Field<Addresses>(form, "addresses");
					// The first child of the internal tree's first node is taken to be address 5,
					// as the assertion below confirms.
					tree.internalAddresses.SelectedNode = tree.internalAddresses.Nodes[0].Nodes[0];
					Ui.Call(form, "btOK_Click", null, EventArgs.Empty);
					return DialogResult.OK;
				}))
				{
					Ui.Call(panel.Grid, "menuItemObjectConnectInternal_Click", null, EventArgs.Empty);
				}
				Assert.Equal(1, other.Associations.Count);
				IAssociation inner = other.Associations.Item(0);
				Assert.Equal(5, inner.Action.GroupAddress);
				panel.Focus(panel.Row(inner));
				Ui.Call(panel.Grid, "menuItemAssociationSetGroupSpeaker_Click", null, EventArgs.Empty);
				// The group speaker item leaves a link to an internal address unchanged.
				Assert.False(inner.GroupSpeaker);
			}
		}

		[Fact]
		public void ObjectSettingsWriteTheChosenFlagsOnOkOnly()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				ICommunicationObject switching = panel.Channel(0, 0).Application.CommunicationObjects.Item(0);
				// Starting flags: the object can send and receive, while read and update are off.
				switching.CanSend = true;
				switching.Read = false;
				switching.CanReceive = true;
				switching.Receive = false;
				panel.Focus(panel.Row(switching));
				using (new Modal(delegate (Form form)
				{
					SourceGrid2.Grid grid = Ui.Field<SourceGrid2.Grid>(form, "grid");
					// The dialog's own private row index and state text are used to turn send off
					// in its grid. Cancel then must write nothing back.
					grid[Ui.Field<int>(form, "sendRow"), 1].Value = Ui.Field<string>(form, "stateOff");
					return DialogResult.Cancel;
				}))
				{
					Ui.Call(panel.Grid, "menuItemObjectSettings_Click", null, EventArgs.Empty);
				}
				Assert.True(switching.CanSend);

				using (new Modal(delegate (Form form)
				{
					SourceGrid2.Grid grid = Ui.Field<SourceGrid2.Grid>(form, "grid");
					grid[Ui.Field<int>(form, "sendRow"), 1].Value = Ui.Field<string>(form, "stateOff");
					grid[Ui.Field<int>(form, "readRow"), 1].Value = Ui.Field<string>(form, "stateOn");
					Ui.Call(form, "btOK_Click", null, EventArgs.Empty);
					return DialogResult.OK;
				}))
				{
					Ui.Call(panel.Grid, "menuItemObjectSettings_Click", null, EventArgs.Empty);
				}
				// After OK, send is off and read is on, while the receive rows, which were not
				// touched, keep their values.
				Assert.False(switching.CanSend);
				Assert.True(switching.Read);
				// Rows left alone keep their flags, the update flag apart from the write flag.
				Assert.True(switching.CanReceive);
				Assert.False(switching.Receive);
			}
		}

		[Fact]
		public void ChoosingAnotherApplicationReplacesItAndDropsTheLinks()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IChannel channel = panel.Channel(0, 0);
				IAssociation link = panel.Link(channel.Application.CommunicationObjects.Item(0));
				int row = panel.Row(channel);
				string other = channel.Applications.Item(1).Name;
				using (new Modal(delegate (Form form)
				{
					// The drop-down's first control is its list, and the other application is
					// selected in it before OK.
					ListBox list = (ListBox)form.Controls[0];
					list.SelectedIndex = list.Items.IndexOf(other);
					return DialogResult.OK;
				}))
				{
					// Focusing the last column of the channel's row opens the application
					// drop-down, which the Modal answers and hides.
					panel.Grid[row, panel.Grid.ColumnsCount - 1].Focus();
				}
				Assert.Equal(other, channel.Application.Name);
				Assert.True(panel.Grid.RemovedAssociations.ContainsKey(link.ItemID));
				Assert.Equal(-1, panel.Row(link));
			}
		}

		[Fact]
		public void ApplicationIsChosenWithTheMouse()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IChannel channel = panel.Channel(0, 0);
				string other = channel.Applications.Item(1).Name;
				// The drop-down is answered with a real click: every 300 ms the timer looks for a
				// visible borderless form with controls, stops, and clicks the other application's
				// item in its list.
				Timer timer = new Timer();
				timer.Interval = 300;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						if (form.Visible && form.FormBorderStyle == FormBorderStyle.None && form.Controls.Count > 0)
						{
							timer.Stop();
							ListBox list = (ListBox)form.Controls[0];
							Rectangle item = list.GetItemRectangle(list.Items.IndexOf(other));
							Mouse.Click(list.PointToScreen(new Point(item.X + 5, item.Y + item.Height / 2)), Mouse.Left);
							return;
						}
					}
				};
				timer.Start();
				// A left click on the channel's last cell opens the drop-down. The wait that
				// follows pumps messages for the timer and the clicks.
				Mouse.Click(Mouse.At(panel.Grid, (SourceGrid2.Cells.Real.Cell)panel.Grid[panel.Row(channel), panel.Grid.ColumnsCount - 1]), Mouse.Left);
				Mouse.Wait(3000);
				timer.Stop();
				Assert.Equal(other, channel.Application.Name);
			}
		}

		[Fact]
		public void CopyingFromASiblingTakesItsValuesAndOptionallyItsLinks()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IChannel source = panel.Channel(0, 1);
				IChannel target = panel.Channel(0, 0);
				source.Application.Parameters.Item(0).Value = 2;
				IAssociation link = panel.Link(source.Application.CommunicationObjects.Item(0));
				panel.Focus(panel.Row(target));
				// The menu item's text names the source channel. With false, the parameter values
				// are copied but the links are not.
				Ui.Call(panel.Grid, "DoTransferChannelSettings", new MenuItem(source.Name), false);
				Assert.Equal(2, target.Application.Parameters.Item(0).Value);
				Assert.Equal(0, target.Application.CommunicationObjects.Item(0).Associations.Count);

				panel.Focus(panel.Row(target));
				// With true, the link is copied too and shares the source's room action.
				Ui.Call(panel.Grid, "DoTransferChannelSettings", new MenuItem(source.Name), true);
				IAssociations copied = target.Application.CommunicationObjects.Item(0).Associations;
				Assert.Equal(1, copied.Count);
				Assert.Same(link.Action, copied.Item(0).Action);
				panel.Focus(panel.Row(target));
				// A name that matches no sibling throws ApplicationException, which Ui.Call passes
				// through unwrapped.
				Assert.Throws<ApplicationException>(() => Ui.Call(panel.Grid, "DoTransferChannelSettings", new MenuItem("keiner"), false));
			}
		}

		[Fact]
		public void ResetChannelAsksFirstThenRestoresDefaultsAndDropsLinks()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IChannel channel = panel.Channel(0, 0);
				IAssociation link = panel.Link(channel.Application.CommunicationObjects.Item(0));
				// The default value, remembered before it is changed to 2.
				object before = channel.Application.Parameters.Item(0).Value;
				channel.Application.Parameters.Item(0).Value = 2;
				panel.Focus(panel.Row(channel));
				using (new Modal(DialogResult.No))
				{
					Ui.Call(panel.Grid, "menuItemChannelParametersReset_Click", null, EventArgs.Empty);
				}
				Assert.Equal(2, channel.Application.Parameters.Item(0).Value);

				panel.Focus(panel.Row(channel));
				using (new Modal(DialogResult.Yes))
				{
					Ui.Call(panel.Grid, "menuItemChannelParametersReset_Click", null, EventArgs.Empty);
				}
				Assert.Equal(before, channel.Application.Parameters.Item(0).Value);
				Assert.Equal(0, channel.Application.CommunicationObjects.Item(0).Associations.Count);
				Assert.Equal(-1, panel.Row(link));
				// After the reset, the channel is the selected object again.
				Assert.Same(channel, panel.Grid.GetSelectedObject());
			}
		}

		[Fact]
		public void ResetChannelSelectsItAgainBelowACollapsedSibling()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IChannel channel = panel.Channel(0, 1);
				panel.Focus(panel.Row(panel.Channel(0, 0)));
				// All rows are collapsed from the first channel, and the channel below it is then
				// focused and reset.
				Ui.Call(panel.Grid, "menuItemBaseFunctionCollapseAll_Click", null, EventArgs.Empty);
				object shown = null;
				panel.Grid.SelectionChanged += delegate (object sender, EventArgs e) { shown = sender; };
				panel.Focus(panel.Row(channel));
				using (new Modal(DialogResult.Yes))
				{
					Ui.Call(panel.Grid, "menuItemChannelParametersReset_Click", null, EventArgs.Empty);
				}
				Assert.Same(channel, panel.Grid.GetSelectedObject());
				Assert.Same(channel, shown);
			}
		}

		[Fact]
		public void ResetDeviceRestoresEveryChannelAndDropsItsLinks()
		{
			using (Panel panel = new Panel())
			{
				panel.View.ExpandAll();
				IChannel second = panel.Channel(0, 1);
				object before = second.Application.Parameters.Item(0).Value;
				second.Application.Parameters.Item(0).Value = 2;
				IAssociation link = panel.Link(panel.Channel(0, 0).Application.CommunicationObjects.Item(0));
				// A link on another device, which resetting device 0 must not remove.
				IAssociation kept = panel.Link(panel.Channel(1, 0).Application.CommunicationObjects.Item(0));
				panel.Focus(panel.Row(panel.Project.RCPDevicesList.Item(0)));
				using (new Modal(DialogResult.Yes))
				{
					// Resets every channel of the focused device 0, once the question is answered
					// Yes.
					Ui.Call(panel.Grid, "menuItemBaseFunctionResetAll_Click", null, EventArgs.Empty);
				}
				Assert.Equal(before, second.Application.Parameters.Item(0).Value);
				Assert.Equal(0, panel.Channel(0, 0).Application.CommunicationObjects.Item(0).Associations.Count);
				Assert.True(panel.Grid.RemovedAssociations.ContainsKey(link.ItemID));
				Assert.False(panel.Grid.RemovedAssociations.ContainsKey(kept.ItemID));
				// The device itself is the selected object after its reset.
				Assert.Same(panel.Project.RCPDevicesList.Item(0), panel.Grid.GetSelectedObject());
			}
		}
	}
}
