/*
 * Tests the main window as the host drives it, through the HostedWindow helper: menu and button
 * handlers are clicked, modal dialogs are answered by callbacks queued with each click, and the
 * results are read from the form, the files on disk, the registry and the host's recorded calls.
 * The dialogs a test opens pile up in window.Dialogs across clicks, so the expected counts and
 * indexes grow through a test. Projects are serialized with BinaryFormatter and read back with
 * HostedWindow.Read, which is how templates and backups are made and checked. Auto-save settings
 * live in a registry key under the current user, which the auto-save and load tests write and read
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.RCPData;
using Microsoft.Win32;
using Xunit;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// The window's file, view and dialog jobs, started as the host starts it.
	/// </summary>
	public class MainFormTests
	{
		/// <summary>
		/// The window's settings key under HKEY_CURRENT_USER, holding AutoSave, AutoSaveTime and
		/// SplitterPos.
		/// </summary>
		private const string Key = @"Software\BelveRix Elektro\Raum Control Panel";

		/// <summary>The backup file of the test device: %TEMP%\_haus_6936_30m_0101005.paf.</summary>
		private static readonly string Backup = Path.GetTempPath() + "_haus_6936_30m_0101005.paf";

		/// <summary>The window's text in the host's language (1033).</summary>
		private static string English(string key)
		{
			// The thread's UI culture is switched for the lookup and restored in the finally
			// block, so the rest of the test keeps its culture even if the lookup throws.
			System.Globalization.CultureInfo before = System.Threading.Thread.CurrentThread.CurrentUICulture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(1033);
			try
			{
				return ResourceFactory.RManager.GetString(key);
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = before;
			}
		}

		private static GridFunctionView Grid(HostedWindow window)
		{
			return window.Field<FunctionView>("functionView").GridFunctionView;
		}

		/// <summary>
		/// A collapsed or hidden row has height 0, so only rows with a positive height are counted.
		/// </summary>
		private static int VisibleRows(GridFunctionView grid)
		{
			int count = 0;
			for (int row = 0; row < grid.RowsCount; row++)
			{
				if (grid.Rows[row].Height > 0)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Answers a file dialog as its user does: notes the proposed name, types the file's name
		/// and presses its Save or Open button.
		/// </summary>
		private static Action<Form> ChooseFile(FileDialog dialog, string file, List<string> proposed)
		{
			// The returned callback answers whichever form opens; the dialog it acts on is the one
			// passed in.
			return f =>
			{
				ComboBox name = HostedWindow.Field<ComboBox>(dialog, "fileNameComboBox");
				// The name in the box before typing is the name the window proposed, which the
				// save test checks.
				proposed.Add(name.Text);
				name.Text = file;
				HostedWindow.Field<Button>(dialog, "openSaveButton").PerformClick();
			};
		}

		/// <summary>
		/// A template: the saved project with the fourth key set to blinds and its first link's
		/// address changed.
		/// </summary>
		private static byte[] Template(byte[] blob, int groupAddress)
		{
			MELMENEX.rcp.RCPData.InnerProject project = HostedWindow.Read(blob);
			project.Project.Domains[0].Rooms[0].Actions.Item(0).GroupAddress = groupAddress;
			IChannel channel = project.RCPDevicesList.Item(0).Channels.Item(3);
			// Every application named Jalousie is set on the channel; if none has that name the
			// key keeps its application.
			foreach (IPDApplication application in channel.Applications)
			{
				if (application.Name == "Jalousie")
				{
					channel.SetApplication(application);
				}
			}
			MemoryStream stream = new MemoryStream();
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, project);
			return stream.ToArray();
		}

		private static void SetAutoSave(int on, int minutes)
		{
			// AutoSave and AutoSaveTime are written after WriteRegistry, so these values are the
			// ones left in the key.
			Views.Panel.WriteRegistry();
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
			{
				key.SetValue("AutoSave", on);
				key.SetValue("AutoSaveTime", minutes);
			}
		}

		[Fact]
		public void SaveAsksForTheFileOnceAndWritesTheProject()
		{
			string file = Path.Combine(Path.GetTempPath(), "rcp-save-test.rcp");
			File.Delete(file);
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(false)))
			{
				List<string> proposed = new List<string>();
				window.Click("mainMenuSave_Click", ChooseFile(window.Field<SaveFileDialog>("saveFileDialog"), file, proposed));
				// The window proposes the device's name with .rcp as the file name, and asks
				// exactly once.
				Assert.Equal(new[] { "haus_6936_30m_0101005.rcp" }, proposed);
				IDevice saved = HostedWindow.Read(File.ReadAllBytes(file)).RCPDevicesList.Item(0);
				Assert.Equal("Schalten", saved.Channels.Item(0).Application.Name);

				// The second save goes to the same file without asking.
				File.Delete(file);
				// The toolbar's save after a save under a name writes to the same file, so the
				// dialog list keeps only the first save dialog.
				window.Click("buttonSave_Click");
				Assert.True(File.Exists(file));
				Assert.Single(window.Dialogs);
				// Saving hands nothing to the host.
				Assert.Equal(new[] { "HideHostWindow" }, window.Host.Calls);
			}
			File.Delete(file);
		}

		[Fact]
		public void SavingTwiceKeepsTheNewLinksForTheHost()
		{
			string file = Path.Combine(Path.GetTempPath(), "rcp-save-twice-test.rcp");
			File.Delete(file);
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(false)))
			{
				// Makes the group and link changes of HostTests, so the session has a new link to
				// hand over at the close.
				HostTests.ChangeGroupsAndLinks(window);
				window.Click("mainMenuSave_Click", ChooseFile(window.Field<SaveFileDialog>("saveFileDialog"), file, new List<string>()));
				window.Click("buttonSave_Click");
				window.Close(DialogResult.Yes);
				// The link made in this session still reaches the host after the second save.
				Assert.Contains(window.Host.Calls, c => c.StartsWith("CreateAssociation 101 100 "));
			}
			File.Delete(file);
		}

		[Fact]
		public void OpenTemplateWithoutGroupAddressesKeepsItsSettingsButNotItsLinks()
		{
			string file = Path.Combine(Path.GetTempPath(), "rcp-open-test.rcp");
			// A template built from the blob with links, with its first link's address set to
			// 0x0801.
			File.WriteAllBytes(file, Template(HostedWindow.Blob(true), 0x0801));
			using (HostedWindow window = HostedWindow.Open(null))
			{
				List<string> proposed = new List<string>();
				// The second callback answers the import dialog, asking for an import without
				// group addresses.
				window.Click("mainMenuOpen_Click",
					ChooseFile(window.Field<OpenFileDialog>("openFileDialog"), file, proposed),
					f =>
					{
						((DlgImport)f).SetImportWithoutGroupAddressState(true);
						f.DialogResult = DialogResult.OK;
					});
				IDevice device = window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Item(0));
				Assert.Equal("Jalousie", device.Channels.Item(3).Application.Name);
				// The keys' settings are taken but none of the template's links are.
				Assert.Empty(HostTests.Links(device));
			}
			File.Delete(file);
		}

		[Fact]
		public void OpenRefusesATemplateInAnotherLanguageOrWithAnAddressTheHostLacks()
		{
			string file = Path.Combine(Path.GetTempPath(), "rcp-open-test.rcp");
			// A template in German, so its language differs from the window's.
			byte[] german = Template(HostedWindow.Blob(false, "de-DE"), 0x0801);
			// With group addresses: 1/0/1 is the host's, 1/0/7 is not.
			byte[] missing = Template(HostedWindow.Blob(false), 0x0807);
			using (HostedWindow window = HostedWindow.Open(null))
			{
				File.WriteAllBytes(file, german);
				// Three dialogs: the open dialog, then two OK replies, the second of which is the
				// language message at index 2.
				window.Click("mainMenuOpen_Click",
					ChooseFile(window.Field<OpenFileDialog>("openFileDialog"), file, new List<string>()),
					HostedWindow.Reply(DialogResult.OK),
					HostedWindow.Reply(DialogResult.OK));
				Assert.EndsWith(English("msgBoxProjectsLanguageNotCompatible_#Die Sprache stimmen nicht überein.{n}Die Vorlagendatei kann daher nicht eingelesen werden."), window.Dialogs[2]);

				// The second template keeps the window's language but links 0x0807, shown as
				// 1/0/7, which the host lacks.
				File.WriteAllBytes(file, missing);
				window.Click("mainMenuOpen_Click",
					ChooseFile(window.Field<OpenFileDialog>("openFileDialog"), file, new List<string>()),
					f =>
					{
						((DlgImport)f).SetImportWithGroupAddressState(true);
						f.DialogResult = DialogResult.OK;
					},
					HostedWindow.Reply(DialogResult.OK));
				// Three more dialogs: open, import with group addresses and the message naming the
				// missing address at index 5.
				Assert.Equal(6, window.Dialogs.Count);
				Assert.Contains(" 1/0/7 ", window.Dialogs[5]);
				IDevice device = window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Item(0));
				// The import was refused as a whole, so the fourth key keeps its application.
				Assert.NotEqual("Jalousie", device.Channels.Item(3).Application.Name);

				// A file that is no project is refused with its message.
				File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
				// Three bytes do not deserialize as a project; the refusal again adds three
				// dialogs, for nine in all.
				window.Click("mainMenuOpen_Click",
					ChooseFile(window.Field<OpenFileDialog>("openFileDialog"), file, new List<string>()),
					HostedWindow.Reply(DialogResult.OK),
					HostedWindow.Reply(DialogResult.OK));
				Assert.Equal(9, window.Dialogs.Count);
			}
			File.Delete(file);
		}

		[Fact]
		public void AutoSaveBacksUpChangesOnlyWhileSwitchedOn()
		{
			File.Delete(Backup);
			// Auto-save on with one minute, so the interval is 1 * 60000 ms.
			SetAutoSave(1, 1);
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(false)))
			{
				Timer timer = window.Field<Timer>("timerAutoSave");
				Assert.True(window.OnUi(() => timer.Enabled));
				Assert.Equal(60000, window.OnUi(() => timer.Interval));

				// Nothing changed: no backup.
				window.Click("timerAutoSave_Tick");
				// A tick with no change since the last save writes no backup.
				Assert.False(File.Exists(Backup));

				HostTests.ChangeGroupsAndLinks(window);
				window.Click("timerAutoSave_Tick");
				// After the group and link changes the backup holds the new link, with group
				// address 0x0800.
				IDevice device = HostedWindow.Read(File.ReadAllBytes(Backup)).RCPDevicesList.Item(0);
				Assert.Equal(0x0800, HostTests.Links(device)[0].Action.GroupAddress);

				// Switched off in the settings: the registry says so and no backup is made.
				File.Delete(Backup);
				// Unchecking auto-save and pressing OK stops the timer and writes 0 for AutoSave
				// to the registry.
				window.Click("mainMenuSettings_Click", f =>
				{
					HostedWindow.Field<CheckBox>(f, "cbAutoSave").Checked = false;
					HostedWindow.Press("btOK")(f);
				});
				Assert.False(window.OnUi(() => timer.Enabled));
				Assert.Equal(0, Registry.CurrentUser.OpenSubKey(Key).GetValue("AutoSave"));
				// Closing without saving leaves no backup either, since the timer is off.
				window.Close(DialogResult.No);
				Assert.False(File.Exists(Backup));
			}
			SetAutoSave(1, 1);
		}

		[Fact]
		public void AutoSaveSettingsTakeTheIntervalInMinutes()
		{
			SetAutoSave(0, 1);
			using (HostedWindow window = HostedWindow.Open(null))
			{
				Timer timer = window.Field<Timer>("timerAutoSave");
				Assert.False(window.OnUi(() => timer.Enabled));
				window.Click("mainMenuSettings_Click", f =>
				{
					HostedWindow.Field<CheckBox>(f, "cbAutoSave").Checked = true;
					HostedWindow.Field<NumericUpDown>(f, "nudAutoSaveTime").Value = 5;
					HostedWindow.Press("btOK")(f);
				});
				Assert.True(window.OnUi(() => timer.Enabled));
				// Five minutes become 5 * 60000 = 300000 ms, and the registry keeps the minutes.
				Assert.Equal(300000, window.OnUi(() => timer.Interval));
				Assert.Equal(5, Registry.CurrentUser.OpenSubKey(Key).GetValue("AutoSaveTime"));

				// Cancel changes nothing.
				window.Click("mainMenuSettings_Click", f =>
				{
					HostedWindow.Field<CheckBox>(f, "cbAutoSave").Checked = false;
					f.DialogResult = DialogResult.Cancel;
				});
				// Cancel leaves both the running timer and AutoSave at 1 in the registry.
				Assert.True(window.OnUi(() => timer.Enabled));
				Assert.Equal(1, Registry.CurrentUser.OpenSubKey(Key).GetValue("AutoSave"));
			}
			SetAutoSave(1, 1);
		}

		[Fact]
		public void RecoverTakesTheBackupAndQueuesItsLinksForTheHost()
		{
			File.Delete(Backup);
			using (HostedWindow window = HostedWindow.Open(null))
			{
				// No backup: nothing happens.
				window.Click("mainMenuRecover_Click");
				// With no backup file the project stays without links and no dialog is asked for.
				Assert.Empty(HostTests.Links(window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Item(0))));

				// The blob with links placed where the window looks for this device's backup.
				File.WriteAllBytes(Backup, HostedWindow.Blob(true));
				window.Click("mainMenuRecover_Click");
				IDevice device = window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Item(0));
				// Both links of the backup arrive without a dialog.
				Assert.Equal(2, HostTests.Links(device).Count);
				Assert.Empty(window.Dialogs);

				// The host already links 1/0/1 with object 101; 1/0/2 gets the first free one-bit object.
				window.Close(DialogResult.Yes);
				List<string> calls = window.Host.Calls;
				// 1/0/2 goes to object 4; the host already had 1/0/1 on object 101, so no
				// association with object 3 is made.
				Assert.Contains("CreateAssociation 101 4 1 0", calls);
				// Checks that no CreateAssociation call names object 3.
				Assert.DoesNotContain(calls, c => c.StartsWith("CreateAssociation") && c.Contains(" 3 "));
				Assert.Equal(2, HostTests.Links(HostedWindow.Read(window.Host.Blob.Value).RCPDevicesList.Item(0)).Count);
			}
			File.Delete(Backup);
		}

		[Fact]
		public void RecoverListsTheAddressesOfInternalActionsTheBackupHasNot()
		{
			InnerProject project = HostedWindow.Read(HostedWindow.Blob(false));
			IRoom room = project.Project.Domains[0].Rooms[0];
			// Two actions with group addresses 1 and 2, each marked as internal, go into the
			// backup.
			for (int address = 1; address <= 2; address++)
			{
				IAction action;
				int index;
				room.Actions.AddNew(out action, out index);
				action.GroupAddress = address;
				action.Name = "Intern " + address;
				((MELMENEX.pp.BLogic.Action)action).InternalAddress = true;
				room.Actions.Update(action);
			}
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, project);
			File.WriteAllBytes(Backup, stream.ToArray());
			try
			{
				using (HostedWindow window = HostedWindow.Open(null))
				{
					window.Click("mainMenuRecover_Click");
					InternalAddresses addresses = window.OnUi(() => window.Form.InnerProject.InternalAddresses);
					// The recovered project lists exactly these two addresses as internal, in this
					// order, without a dialog.
					Assert.Equal(new uint[] { 1, 2 }, addresses.Cast<InternalAddress>().Select(a => a.Address));
					Assert.Empty(window.Dialogs);
				}
			}
			finally
			{
				File.Delete(Backup);
			}
		}

		[Fact]
		public void RecoverThatCannotTakeTheBackupKeepsCountingTheFreeCharacters()
		{
			// The backup of a panel of code 7 (Unicode texts and font).
			string backup = Path.GetTempPath() + "_haus_6136_30m_101_0101005.paf";
			// A backup that is no project (or of an older format), then one of another panel.
			byte[][] backups = { new byte[] { 1, 2, 3 }, HostedWindow.Blob(false) };
			// The German language stub is set before the window is built; Renew(null) in the
			// finally block takes it away again.
			SymbolAndFontTests.Renew(new SymbolAndFontTests.German());
			// Built step by step instead of with Open, so the article number can be set between
			// handing in and showing.
			HostedWindow window = new HostedWindow();
			try
			{
				// Handed no blob; the article number set next makes this the code 7 panel whose
				// backup path is the one above.
				window.HandIn(null);
				((MELMENEX.rcp.PlugInCommunication.IPlugInData)window.PlugInData).SetArtNumber("6136/30M-101");
				// Shown only after the article number is set, so the window is built for that
				// panel.
				window.Show();
				TextBox free = window.Field<TextBox>("tbFreeChararcters");
				char next = '\u20ac';
				// Each is refused with a message, and a text's new character still shows in the count.
				for (int i = 0; i < backups.Length; i++)
				{
					// The first backup is not a project; the second is a project of another panel.
					File.WriteAllBytes(backup, backups[i]);
					window.Click("mainMenuRecover_Click", HostedWindow.Reply(DialogResult.OK));
					// Each refusal adds one message, answered by the queued OK.
					Assert.Equal(i + 1, window.Dialogs.Count);
					// Opening the backup with FileShare.None throws if the recover still holds the
					// file open.
					using (new FileStream(backup, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
					{
					}
					string before = window.OnUi(() => free.Text);
					// Adding a new character to the font has to change the free-character count
					// shown, so the count is still wired up after the failed recover.
					Assert.True(window.OnUi(() => InnerProject.RCPFont.AddString(next.ToString())));
					Assert.NotEqual(before, window.OnUi(() => free.Text));
					// The next pass adds the following character, one the font does not have yet.
					next++;
				}
			}
			finally
			{
				window.Dispose();
				File.Delete(backup);
				SymbolAndFontTests.Renew(null);
			}
		}

		[Fact]
		public void ResetRemovesAllLinksAndTheHostLosesThemAtTheClose()
		{
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(false)))
			{
				// Answering No keeps the device's single link.
				window.Click("mainMenuReset_Click", HostedWindow.Reply(DialogResult.No));
				IDevice device = window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Item(0));
				Assert.Single(HostTests.Links(device));

				// Answering Yes removes all links from the device.
				window.Click("mainMenuReset_Click", HostedWindow.Reply(DialogResult.Yes));
				device = window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Item(0));
				Assert.Empty(HostTests.Links(device));

				window.Close(DialogResult.No);
				// Closing without saving still hands the removal over to the host.
				Assert.Contains("DeleteAssociation 101 3", window.Host.Calls);
			}
		}

		[Fact]
		public void ExpandAndCollapseShowAndHideTheRowsBelowTheDevices()
		{
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(false)))
			{
				GridFunctionView grid = Grid(window);
				int devices = window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Count);
				// Collapsed, only one row per device is visible.
				window.Click("buttonCollapseAll_Click");
				Assert.Equal(devices, window.OnUi(() => VisibleRows(grid)));
				window.Click("mainMenuExpand_Click");
				int expanded = window.OnUi(() => VisibleRows(grid));
				// Expanding shows at least one row below the devices.
				Assert.True(expanded > devices);
				window.Click("mainMenuCollapse_Click");
				Assert.Equal(devices, window.OnUi(() => VisibleRows(grid)));
				window.Click("buttonExpandAll_Click");
				Assert.Equal(expanded, window.OnUi(() => VisibleRows(grid)));
			}
		}

		/// <summary>
		/// Raises the address tree's DragOver for a drag of the text over the node that
		/// <paramref name="node"/> picks (null: below the nodes), with all nodes expanded.
		/// </summary>
		private static void DragOver(HostedWindow window, string text, Func<TreeView, TreeNode> node)
		{
			// The handler is private, so it is found by name and invoked directly with a drag
			// built here.
			MethodInfo dragOver = typeof(MainForm).GetMethod("externalAddresses_DragOver", BindingFlags.NonPublic | BindingFlags.Instance);
			window.OnUi(() =>
			{
				TreeView tree = window.Field<Addresses>("addressCtrl").externalAddresses;
				// Expanding all nodes first gives the nested nodes bounds to aim at.
				tree.ExpandAll();
				TreeNode target = node(tree);
				// DragEventArgs carries screen coordinates, so the point inside the tree is
				// converted; with no node it is one pixel in from the tree's bottom left, below
				// the nodes.
				System.Drawing.Point point = tree.PointToScreen(target == null
					? new System.Drawing.Point(1, tree.ClientSize.Height - 1)
					: new System.Drawing.Point(target.Bounds.X + target.Bounds.Width / 2, target.Bounds.Y + target.Bounds.Height / 2));
				dragOver.Invoke(window.Form, new object[] { tree,
					new DragEventArgs(new DataObject(DataFormats.Text, text), 0, point.X, point.Y, DragDropEffects.Copy, DragDropEffects.None) });
			});
		}

		/// <summary>How many Tick handlers the timer that expands the hovered node has.</summary>
		private static int TickHandlers(HostedWindow window)
		{
			return window.OnUi(() =>
			{
				// Reads the timer's Tick delegate; null means no handler is attached.
				EventHandler tick = HostedWindow.Field<EventHandler>(window.Field<Timer>("timer"), "Tick");
				return tick == null ? 0 : tick.GetInvocationList().Length;
			});
		}

		[Fact]
		public void DraggingOverTheAddressTreeKeepsOneHandlerOnTheExpandTimer()
		{
			using (HostedWindow window = HostedWindow.Open(null))
			{
				// A new sub group held over the middle group 1/0, then moved onto its sub group 1/0/1.
				for (int pass = 0; pass < 3; pass++)
				{
					// Three drags over the same node.
					DragOver(window, "buttonAddSubGroup", tree => tree.Nodes[0].Nodes[0].Nodes[0]);
				}
				// Repeated drags over the same node leave one handler, not one per drag.
				Assert.Equal(1, TickHandlers(window));
				DragOver(window, "buttonAddSubGroup", tree => tree.Nodes[0].Nodes[0].Nodes[0].Nodes[0]);
				// Moving on to another node takes the handler off again.
				Assert.Equal(0, TickHandlers(window));
			}
			using (HostedWindow window = new HostedWindow())
			{
				// A new action held over the host's room, then moved off the nodes.
				window.HandInActionMode();
				// This window is in action mode, so the tree holds the host's room.
				window.Show();
				for (int pass = 0; pass < 3; pass++)
				{
					DragOver(window, "buttonAddAction", tree => tree.Nodes[0].Nodes[0]);
				}
				Assert.Equal(1, TickHandlers(window));
				// A drag below all nodes also takes the handler off.
				DragOver(window, "buttonAddAction", tree => null);
				Assert.Equal(0, TickHandlers(window));
			}
		}

		[Fact]
		public void FunctionViewMenuHidesAndShowsADevice()
		{
			using (HostedWindow window = HostedWindow.Open(null))
			{
				GridFunctionView grid = Grid(window);
				MenuItem functionView = window.Field<MenuItem>("mainMenuFunctionView");
				ToolBar toolBar = window.Field<ToolBar>("toolBarBottom");
				int rows = window.OnUi(() => VisibleRows(grid));

				// Item 3 is the second device ("Anzeige"): its row and its two buttons go.
				MenuItem second = functionView.MenuItems[3];
				// The first device is selected, so hiding the second is allowed.
				window.OnUi(() => grid.SelectFirstDevice());
				window.OnUi(() => second.PerformClick());
				Assert.False(second.Checked);
				Assert.Equal(rows - 1, window.OnUi(() => VisibleRows(grid)));
				// The hidden device's toolbar button goes along with its row.
				Assert.False(toolBar.Buttons[2].Visible);

				// "Show all functions" brings it back.
				window.OnUi(() => functionView.MenuItems[0].PerformClick());
				Assert.True(second.Checked);
				Assert.Equal(rows, window.OnUi(() => VisibleRows(grid)));
				Assert.True(toolBar.Buttons[2].Visible);

				// The selected device is not hidden.
				MenuItem first = functionView.MenuItems[2];
				// The reply is queued on the UI thread before the click, since the click opens a
				// message.
				window.OnUi(() =>
				{
					window.Answer(HostedWindow.Reply(DialogResult.OK));
					first.PerformClick();
				});
				// The click is refused with a message, and the device stays checked and visible.
				Assert.True(first.Checked);
				Assert.Equal(rows, window.OnUi(() => VisibleRows(grid)));
			}
		}

		[Fact]
		public void BottomToolbarDropDownReachesThePagesAndTheirElements()
		{
			using (HostedWindow window = HostedWindow.Open(null))
			{
				ToolBar toolBar = window.Field<ToolBar>("toolBarBottom");
				ContextMenu menu = window.Field<ContextMenu>("contextMenuToolBarBottom");
				// The bottom toolbar here has exactly one drop-down button, and Single fails if
				// there are more.
				ToolBarButton button = window.OnUi(() => toolBar.Buttons.Cast<ToolBarButton>().Single(b => b.Style == ToolBarButtonStyle.DropDownButton));
				// The button's Tag holds the device whose channels the drop-down lists.
				IDevice pages = (IDevice)button.Tag;
				Assert.Equal("Bedienseiten", pages.TextItem);
				MethodInfo dropDown = typeof(MainForm).GetMethod("toolBarBottom_ButtonDropDown", BindingFlags.NonPublic | BindingFlags.Instance);
				// The drop-down handler is private, so it is invoked by reflection to fill the
				// context menu.
				window.OnUi(() => dropDown.Invoke(window.Form, new object[] { toolBar, new ToolBarButtonClickEventArgs(button) }));
				Assert.Equal(new[] { "Seite 1", "Seite 2" }, window.OnUi(() => new[] { menu.MenuItems[0].Text, menu.MenuItems[1].Text }));

				// Seite 2 > Seite 2 selects the page; Seite 1 > Element 2 (after the separator) selects the element.
				window.OnUi(() => menu.MenuItems[1].MenuItems[0].PerformClick());
				Assert.Same(pages.Channels.Item(1), window.OnUi(() => Grid(window).GetSelectedObject()));
				// Index 3 of the first page's submenu is Element 2, with the separator counted
				// among the items.
				MenuItem element = menu.MenuItems[0].MenuItems[3];
				Assert.Equal("Element 2", element.Text);
				window.OnUi(() => element.PerformClick());
				Assert.Same(((Channel)pages.Channels.Item(0)).Channels.Item(1), window.OnUi(() => Grid(window).GetSelectedObject()));
			}
		}

		[Fact]
		public void BottomToolbarDropDownListsTheChannelsOfItsOwnDevice()
		{
			using (HostedWindow window = HostedWindow.Open(null))
			{
				ToolBar toolBar = window.Field<ToolBar>("toolBarBottom");
				ContextMenu menu = window.Field<ContextMenu>("contextMenuToolBarBottom");
				IDevice keys = window.OnUi(() => window.Form.InnerProject.RCPDevicesList.Item(0));
				Assert.Equal("Tastenfeld", keys.TextItem);
				// With the key panel a complex device too, the function view's new rows give the
				// toolbar two drop-downs: the keys' first, the pages' last.
				typeof(Product).GetField("<Type>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(keys.Product, ProductType.ComplexDevice);
				// Assigning the device list again rebuilds the rows and toolbar buttons with the
				// key panel now complex.
				window.OnUi(() => Grid(window).Devices = window.Form.InnerProject.RCPDevicesList);
				// First picks the keys' drop-down, since it comes before the pages' button.
				ToolBarButton button = window.OnUi(() => toolBar.Buttons.Cast<ToolBarButton>().First(b => b.Style == ToolBarButtonStyle.DropDownButton));
				Assert.Same(keys, button.Tag);

				MethodInfo dropDown = typeof(MainForm).GetMethod("toolBarBottom_ButtonDropDown", BindingFlags.NonPublic | BindingFlags.Instance);
				window.OnUi(() => dropDown.Invoke(window.Form, new object[] { toolBar, new ToolBarButtonClickEventArgs(button) }));
				Assert.Equal("Taste 1", window.OnUi(() => menu.MenuItems[0].Text));
				// The menu lists the key panel's channels, eight items starting with Taste 1.
				Assert.Equal(8, window.OnUi(() => menu.MenuItems.Count));
				// Taste 2 > Taste 2 selects the second key.
				window.OnUi(() => menu.MenuItems[1].MenuItems[0].PerformClick());
				Assert.Same(keys.Channels.Item(1), window.OnUi(() => Grid(window).GetSelectedObject()));
			}
		}

		[Fact]
		public void DeviceSettingsRefuseAnAddressTheHostHasAndHandTheNewOneOver()
		{
			using (HostedWindow window = new HostedWindow())
			{
				window.HandInActionMode();
				// The host reports 0x1109 as taken.
				window.Host.TakenAddresses.Add(0x1109);
				window.Show();
				bool[] valid = new bool[2];
				window.Click("mainMenuChangeAddress_Click", f =>
					{
						TextBox address = HostedWindow.Field<TextBox>(f, "tbAddress");
						// The dialog opens with the current address 0x1105 as 1.1.5 and its
						// location.
						Assert.Equal("1.1.5", address.Text);
						Assert.Equal("Flur", HostedWindow.Field<TextBox>(f, "tbLocation").Text);
						address.Text = "1.1.9";
						// Validating 1.1.9 fails, since the host has that address.
						valid[0] = f.ValidateChildren();
						address.Text = "1.1.7";
						HostedWindow.Field<TextBox>(f, "tbLocation").Text = "Bad";
						// 1.1.7 is free, so validation passes, with the location changed to Bad.
						valid[1] = f.ValidateChildren();
						HostedWindow.Press("btOK")(f);
					},
					HostedWindow.Reply(DialogResult.OK));
				// The first validation failed and the second passed.
				Assert.Equal(new[] { false, true }, valid);
				Assert.EndsWith(English("msgBoxOpenWarning_#Die physikalische Adresse ist bereits vergeben."), window.Dialogs[1]);
				Assert.Equal("6936/30M/Küche/1.1.7", window.OnUi(() => window.Form.Text));
				// Both the plug-in data and the host device hold 0x1107 afterwards.
				Assert.Equal(0x1107, window.PlugInData.PhysAddress);
				Assert.Equal(0x1107, window.HostDevice.PhysAddr);
				// Probing puts the host back to the old address; OK sets the new one and the place.
				List<string> calls = window.Host.Calls;
				// The first call is left out; in decimal 4361 is 0x1109, 4357 is 0x1105 and 4359
				// is 0x1107, so the refused probe of 1.1.9 is followed by one restore to 1.1.5 and
				// one set of 1.1.7 for each later validation.
				Assert.Equal(new[] { "SetPhysAddr 4361 False", "SetPhysAddr 4357 True", "SetPhysAddr 4359 True", "SetPhysAddr 4357 True", "SetPhysAddr 4359 True", "SetInstallationPlace Bad" },
					calls.GetRange(1, calls.Count - 1));
			}
		}

		[Fact]
		public void DeviceSettingsRefuseAnAddressOutsideTheirRangeWithoutAskingTheHost()
		{
			using (HostedWindow window = new HostedWindow())
			{
				window.HandInActionMode();
				window.Show();
				bool valid = true;
				window.Click("mainMenuChangeAddress_Click", f =>
					{
						// 9.9.9 is outside the range the dialog accepts.
						HostedWindow.Field<TextBox>(f, "tbAddress").Text = "9.9.9";
						valid = f.ValidateChildren();
						HostedWindow.Press("btCancel")(f);
					},
					HostedWindow.Reply(DialogResult.OK));
				Assert.False(valid);
				Assert.EndsWith(English("msgBoxFormatWarning_#Bitte überprüfen Sie das Format bzw. den Gültigkeitsbereich der eingegebenen physikalischen Adresse."), window.Dialogs[1]);
				// The range check refuses the address before the host is asked about it.
				Assert.DoesNotContain(window.Host.Calls, call => call.StartsWith("SetPhysAddr"));
				// The host keeps 1.1.5.
				Assert.Equal(0x1105, window.HostDevice.PhysAddr);
			}
		}

		[Fact]
		public void AboutBoxOpensTheLicence()
		{
			using (HostedWindow window = HostedWindow.Open(null))
			{
				window.Click("mainMenuAbout_Click", f =>
					{
						// The licence button opens a second dialog from inside the about box.
						HostedWindow.Press("btLicenses")(f);
						f.DialogResult = DialogResult.OK;
					},
					HostedWindow.Reply(DialogResult.OK));
				// The about box and then the licence, both recorded in that order.
				Assert.Equal(2, window.Dialogs.Count);
				Assert.StartsWith(English("dlgAboutBox_#Info über ..."), window.Dialogs[0]);
				Assert.StartsWith(English("license_Title_#Lizenzbedingungen"), window.Dialogs[1]);
			}
		}

		[Fact]
		public void LoadCreatesTheSettingsAndDeletesThePrintImages()
		{
			// Deleting the settings key first makes the window create its defaults on load.
			Registry.CurrentUser.DeleteSubKeyTree(Key, false);
			string folder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
			foreach (string name in new[] { "image1.bmp", "image2.bmp", "image4.bmp" })
			{
				// Empty print images numbered 1, 2 and 4, next to the window's assembly.
				File.WriteAllText(Path.Combine(folder, name), "");
			}
			using (HostedWindow window = HostedWindow.Open(null))
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(Key);
				// The defaults written on load: splitter position 170, auto-save on with one
				// minute, and LCDType 0 under a second settings key.
				Assert.Equal(170, key.GetValue("SplitterPos"));
				Assert.Equal(1, key.GetValue("AutoSave"));
				Assert.Equal(1, key.GetValue("AutoSaveTime"));
				Assert.Equal(0, Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Settings").GetValue("LCDType"));
				// Numbered from 1 up to the first gap.
				Assert.False(File.Exists(Path.Combine(folder, "image1.bmp")));
				Assert.False(File.Exists(Path.Combine(folder, "image2.bmp")));
				// image1 and image2 are deleted; the count stops at the missing image3, so image4
				// stays.
				Assert.True(File.Exists(Path.Combine(folder, "image4.bmp")));
			}
			// The test deletes image4 itself, since the window leaves it.
			File.Delete(Path.Combine(folder, "image4.bmp"));
		}
	}
}
