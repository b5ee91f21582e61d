/*
 * Drives the address tree, its group and internal address dialogs and the action dialog through
 * their private handlers, then checks the group lists, tree nodes, room actions and links that
 * result. The helpers Enter, Check and Ok type into a dialog and replay what leaving the number
 * box and pressing OK would do. Every call that can open a dialog runs inside a Modal, which is
 * given either a fixed DialogResult or a delegate that fills the form in and returns a result.
 * Group numbers are tested against a three-level split (main 0..15, middle 0..7, sub 0..255) and a
 * two-level split (0..15 and 0..2047). Internal numbers are tested against 1..32767.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPEnums;
using Microsoft.Win32;
using Xunit;

namespace MELMENEX.rcp.Tests.Views
{
	/// <summary>
	/// The address tree's jobs: group addresses and internal addresses with their dialogs.
	/// </summary>
	public class AddressTests
	{
		/// <summary>Types number and name, leaves the number box and presses OK if it was accepted.</summary>
		private static DialogResult Enter(Form form, string number, string name)
		{
			// The name is typed before the number is checked, so the OK button's state read next
			// already takes the name into account; the range tests show that an empty name leaves
			// OK disabled.
			Ui.SetText(form, "tbName", name);
			// When the number was rejected or OK is disabled, this returns Cancel without pressing
			// OK, so a Modal delegate reports a cancelled dialog instead of submitting bad input.
			return Check(form, number) == "" && Ui.Field<Button>(form, "btOK").Enabled ? Ok(form) : DialogResult.Cancel;
		}

		private static DialogResult Ok(Form form)
		{
			// The click handler is called directly, and OK is reported whatever the handler does;
			// a failure inside it shows up only as a message that the surrounding Modal records.
			Ui.Call(form, "btOK_Click", null, EventArgs.Empty);
			return DialogResult.OK;
		}

		/// <summary>The error the number box shows after leaving it with this text.</summary>
		private static string Check(Form form, string number)
		{
			// The text is set straight on the box, without focus, so only the two handlers below
			// react to it.
			TextBox box = Ui.Field<TextBox>(form, "tbAddress");
			box.Text = number;
			// Replays the order WinForms uses when focus leaves a box: Validating first, then
			// Validated only if no handler set Cancel. The error provider's text is the result,
			// and an empty string means the number was accepted.
			CancelEventArgs leave = new CancelEventArgs();
			Ui.Call(form, "tbNumber_Validating", box, leave);
			if (!leave.Cancel)
			{
				Ui.Call(form, "tbNumber_Validated", box, EventArgs.Empty);
			}
			return Ui.Field<ErrorProvider>(form, "errorProvider").GetError(box);
		}

		private static IAction RoomAction(Panel panel, int groupAddress, bool internalAddress)
		{
			foreach (IAction action in panel.Room.Actions)
			{
				// Both the number and the InternalAddress flag must match, because an internal
				// address and a group address can carry the same number. The first match in room
				// order wins, and null means none exists.
				if (action.GroupAddress == groupAddress && ((MELMENEX.pp.BLogic.Action)action).InternalAddress == internalAddress)
				{
					return action;
				}
			}
			return null;
		}

		private static SubGroup AddSubGroup(Panel panel, string number, string name)
		{
			// The middle group is the parent node of the light's node, so selecting it makes
			// IncludeExternalAddress create a sub group inside it.
			TreeNode middle = panel.LightNode.Parent;
			panel.Addresses.externalAddresses.SelectedNode = middle;
			using (new Modal(delegate (Form form) { return Enter(form, number, name); }))
			{
				panel.Addresses.IncludeExternalAddress();
			}
			// The group is read from the middle node's last child. The callers that use this
			// result add 7, which sorts after the light's own number 1.
			return (SubGroup)middle.Nodes[middle.Nodes.Count - 1].Tag;
		}

		[Fact]
		public void SortingAGroupOrdersItsChildrenByAddress()
		{
			using (Panel panel = new Panel())
			{
				SubGroup seven = AddSubGroup(panel, "7", "Sieben");
				AddSubGroup(panel, "3", "Drei");
				TreeNode middle = panel.LightNode.Parent;
				((MiddleGroup)middle.Tag).subGroups.Reverse();
				panel.Addresses.externalAddresses.SelectedNode = middle;

				Ui.Call(panel.Addresses, "menuItemSortExternalAddresses_Click", null, EventArgs.Empty);

				Assert.Equal(new[] { 1, 3, 7 }, Array.ConvertAll(((MiddleGroup)middle.Tag).subGroups.ToArray(), g => ((SubGroup)g).address));
				Assert.Equal(3, middle.Nodes.Count);
				// The light still owns the first node, so the tree nodes are reordered together
				// with the list.
				Assert.Same(panel.Light, middle.Nodes[0].Tag);

				// After sorting the root, a menu command still runs once.
				panel.Addresses.externalAddresses.SelectedNode = panel.Addresses.externalAddresses.Nodes[0];
				Ui.Call(panel.Addresses, "menuItemSortExternalAddresses_Click", null, EventArgs.Empty);
				panel.Addresses.externalAddresses.SelectedNode = Ui.Find(panel.Addresses.externalAddresses.Nodes, seven);
				using (Modal modal = new Modal(DialogResult.Cancel))
				{
					// Opening one dialog after the root sort must show exactly one window; Single
					// fails if the menu click runs its dialog more than once.
					Ui.Field<MenuItem>(panel.Addresses, "menuItemChangeAddress").PerformClick();
					Assert.Single(modal.Seen);
				}
			}
		}

		[Fact]
		public void SortingTwoLevelGroupsKeepsTheirSubGroupNumbers()
		{
			using (Panel panel = new Panel())
			{
				// Main 0, middle 2, sub 52 shows as 564 in a two-level tree.
				((MiddleGroup)panel.LightNode.Parent.Tag).address = 2;
				panel.Light.address = 52;
				Addresses tree = new Addresses();
				panel.Form.Controls.Add(tree);
				// With level 2 the sub number is rebuilt as middle times 256 plus sub: 2 * 256 +
				// 52 = 564, the two-level lower part under main 0.
				tree.InsertAddresses(panel.MainGroups, 2);
				Assert.Equal(564, panel.Light.address);

				tree.externalAddresses.SelectedNode = tree.externalAddresses.Nodes[0].Nodes[0];
				Ui.Call(tree, "menuItemSortExternalAddresses_Click", null, EventArgs.Empty);
				tree.externalAddresses.SelectedNode = tree.externalAddresses.Nodes[0];
				// Sorting the middle node and then the root must leave 564 in address, in
				// groupAddress and in the node label.
				Ui.Call(tree, "menuItemSortExternalAddresses_Click", null, EventArgs.Empty);

				Assert.Equal(564, panel.Light.address);
				Assert.Equal(564, panel.Light.groupAddress);
				Assert.StartsWith("[564]", Ui.Find(tree.externalAddresses.Nodes, panel.Light).Text);
			}
		}

		[Fact]
		public void NewGroupsGoIntoTheSortedListsTheTreeAndTheRoom()
		{
			using (Panel panel = new Panel())
			{
				SubGroup added = AddSubGroup(panel, "7", "Neu");
				MiddleGroup middle = (MiddleGroup)panel.LightNode.Parent.Tag;
				// The new sub 7 is placed after the light (1), recorded in NewSubGroups, and added
				// as a room action named after it.
				Assert.Equal(new object[] { panel.Light, added }, middle.subGroups.ToArray());
				Assert.Equal(7, added.address);
				Assert.Equal("Neu", added.name);
				Assert.Equal(1, panel.Addresses.NewSubGroups.Count);
				Assert.Equal("Neu", RoomAction(panel, 7, false).Name);

				panel.Addresses.externalAddresses.SelectedNode = panel.Addresses.externalAddresses.Nodes[0];
				using (Modal modal = new Modal(delegate (Form form)
				{
					// The panel starts with main group 0 alone, so with the root selected the
					// dialog proposes 1, the first free main number.
					Assert.Equal("1", Ui.Field<TextBox>(form, "tbAddress").Text);
					return Enter(form, "3", "Zentral");
				}))
				{
					panel.Addresses.IncludeExternalAddress();
					Assert.Single(modal.Seen);
				}
				Assert.Equal(2, panel.MainGroups.Count);
				Assert.Equal(3, ((MainGroup)panel.MainGroups[1]).address);
				Assert.Equal(1, panel.Addresses.NewMainGroups.Count);
			}
		}

		[Fact]
		public void NoFreeMainGroupIsReportedInsteadOfTheDialog()
		{
			using (Panel panel = new Panel())
			{
				// Mains 1 to 15 join the panel's main 0, which takes all sixteen main numbers. The
				// include then shows a message instead of the dialog, and the count stays at 16.
				for (int address = 1; address <= 15; address++)
				{
					MainGroup main = new MainGroup();
					main.address = address;
					main.middleGroups = new ArrayList();
					panel.MainGroups.Add(main);
				}
				panel.Addresses.externalAddresses.SelectedNode = panel.Addresses.externalAddresses.Nodes[0];
				using (Modal modal = new Modal(DialogResult.OK))
				{
					panel.Addresses.IncludeExternalAddress();
					Assert.Contains("keine freien Adressen", Assert.Single(modal.Seen));
				}
				Assert.Equal(16, panel.MainGroups.Count);
			}
		}

		[Fact]
		public void DefineGroupRefusesNumbersOutOfRangeInUseOrAllZero()
		{
			using (Panel panel = new Panel())
			using (DefineGroup sub = new DefineGroup())
			using (DefineGroup main = new DefineGroup())
			{
				sub.NewAddress = true;
				sub.AddressLevel = 3;
				sub.GroupAddressType = GroupAddressType.Sub;
				sub.GroupAddress = new GroupAddress(2, 3);
				sub.SubGroups = ((MiddleGroup)panel.LightNode.Parent.Tag).subGroups;
				sub.Show();
				Assert.Equal("sub (2)", sub.GroupName);
				// Level 3 limits sub numbers to 0..255: 256 is out of range, 1 belongs to the
				// light, 0 is refused with the same message, text gives some error and 255 passes.
				Assert.Contains("nicht erlaubt", Check(sub, "256"));
				Assert.Contains("existiert bereits", Check(sub, "1"));
				Assert.Contains("nicht erlaubt", Check(sub, "0"));
				Assert.NotEqual("", Check(sub, "x"));
				Assert.Equal("", Check(sub, "255"));
				sub.GroupName = "";
				Assert.False(Ui.Field<Button>(sub, "btOK").Enabled);

				main.NewAddress = true;
				main.AddressLevel = 3;
				main.GroupAddressType = GroupAddressType.Main;
				// 0x0800 is main 1, since the main part starts at bit 11 (1 << 11). Mains run
				// 0..15 and 0 is the panel's own, so 16 fails, 0 is taken and 15 passes.
				main.GroupAddress = new GroupAddress(0x0800, 3);
				main.MainGroups = panel.MainGroups;
				main.Show();
				Assert.Contains("nicht erlaubt", Check(main, "16"));
				Assert.Contains("existiert bereits", Check(main, "0"));
				Assert.Equal("", Check(main, "15"));
			}
		}

		[Fact]
		public void DefineGroupLetsAnEditedGroupTakeBackItsOwnNumber()
		{
			using (Panel panel = new Panel())
			using (DefineGroup main = new DefineGroup())
			using (DefineGroup middle = new DefineGroup())
			using (DefineGroup sub = new DefineGroup())
			{
				AddSubGroup(panel, "7", "Sieben");
				MainGroup mainGroup = (MainGroup)panel.MainGroups[0];
				MiddleGroup middleGroup = (MiddleGroup)mainGroup.middleGroups[0];

				// Without NewAddress the dialog edits an existing group, so the number that group
				// already holds counts as free, along with free numbers such as 1.
				main.AddressLevel = 3;
				main.GroupAddressType = GroupAddressType.Main;
				main.GroupAddress = new GroupAddress(3);
				main.MainGroups = panel.MainGroups;
				main.MiddleGroups = mainGroup.middleGroups;
				main.GroupName = mainGroup.name;
				main.Show();
				Assert.Equal("", Check(main, "1"));
				Assert.Equal("", Check(main, "0"));

				middle.AddressLevel = 3;
				middle.GroupAddressType = GroupAddressType.Middle;
				middle.GroupAddress = new GroupAddress(3);
				middle.MiddleGroups = mainGroup.middleGroups;
				middle.SubGroups = middleGroup.subGroups;
				middle.GroupName = middleGroup.name;
				middle.Show();
				Assert.Equal("", Check(middle, "1"));
				Assert.Equal("", Check(middle, "0"));

				sub.AddressLevel = 3;
				sub.GroupAddressType = GroupAddressType.Sub;
				sub.GroupAddress = new GroupAddress(panel.Light.address, 3);
				sub.SubGroups = middleGroup.subGroups;
				sub.GroupName = panel.Light.name;
				sub.Show();
				// For the sub, 7 belongs to the group added above and is refused, while the
				// light's own 1 and the free 2 pass.
				Assert.Contains("existiert bereits", Check(sub, "7"));
				Assert.Equal("", Check(sub, "2"));
				Assert.Equal("", Check(sub, "1"));
			}
		}

		[Fact]
		public void EditingANewSubGroupRenumbersAndRenamesItsRoomAction()
		{
			using (Panel panel = new Panel())
			{
				SubGroup added = AddSubGroup(panel, "7", "Neu");
				TreeNode node = Ui.Find(panel.Addresses.externalAddresses.Nodes, added);
				panel.Addresses.externalAddresses.SelectedNode = node;
				using (new Modal(delegate (Form form)
				{
					Assert.Equal("7", Ui.Field<TextBox>(form, "tbAddress").Text);
					return Enter(form, "9", "Flur");
				}))
				{
					// Editing a newly added sub rewrites the group object in place, moves its room
					// action from group 7 to 9 under the new name, and updates the same tree
					// node's text.
					panel.Addresses.ChangeExternalAddress();
				}
				Assert.Equal(9, added.address);
				Assert.Equal("Flur", added.name);
				Assert.Null(RoomAction(panel, 7, false));
				Assert.Equal("Flur", RoomAction(panel, 9, false).Name);
				Assert.Contains("Flur", node.Text);
			}
		}

		[Fact]
		public void DeletingALinkedNewSubGroupAsksAndThenDropsItsLinks()
		{
			using (Panel panel = new Panel())
			{
				SubGroup added = AddSubGroup(panel, "7", "Neu");
				panel.View.ExpandAll();
				ICommunicationObject switching = panel.Channel(0, 0).Application.CommunicationObjects.Item(0);
				IAssociation link = panel.Link(switching, added);
				MiddleGroup middle = (MiddleGroup)panel.LightNode.Parent.Tag;
				panel.Addresses.externalAddresses.SelectedNode = Ui.Find(panel.Addresses.externalAddresses.Nodes, added);
				// Answering No keeps both the group and its link. Answering Yes then removes the
				// group, its node, the association, the room action, and the link's grid row,
				// which Row reports as -1.
				using (Modal modal = new Modal(DialogResult.No))
				{
					Ui.Call(panel.Addresses, "deleteExternal_Address", null, EventArgs.Empty);
					Assert.Contains("verknüpft", Assert.Single(modal.Seen));
				}
				Assert.Contains(added, middle.subGroups.ToArray());
				Assert.Equal(1, switching.Associations.Count);

				using (new Modal(DialogResult.Yes))
				{
					Ui.Call(panel.Addresses, "deleteExternal_Address", null, EventArgs.Empty);
				}
				Assert.DoesNotContain(added, middle.subGroups.ToArray());
				Assert.Null(Ui.Find(panel.Addresses.externalAddresses.Nodes, added));
				Assert.Equal(0, switching.Associations.Count);
				Assert.Null(RoomAction(panel, 7, false));
				Assert.Equal(-1, panel.Row(link));

				panel.Addresses.externalAddresses.SelectedNode = panel.LightNode;
				// No Modal is set up here; deleting the light's node leaves the light in its
				// middle group.
				Ui.Call(panel.Addresses, "deleteExternal_Address", null, EventArgs.Empty);
				Assert.Contains(panel.Light, middle.subGroups.ToArray());
			}
		}

		[Fact]
		public void NewInternalAddressTakesTheSmallestFreeNumber()
		{
			using (Panel panel = new Panel())
			{
				// Inserting 3 before 1 shows that the proposal is the smallest gap, 2, and neither
				// the highest number plus one nor the insertion order.
				panel.Project.InternalAddresses.Add(new InternalAddress(3, "Drei"));
				panel.Project.InternalAddresses.Add(new InternalAddress(1, "Eins"));
				panel.Addresses.InternalAddresses = panel.Project.InternalAddresses;
				using (new Modal(delegate (Form form)
				{
					Assert.Equal("2", Ui.Field<TextBox>(form, "tbAddress").Text);
					return Enter(form, "2", "Zwei");
				}))
				{
					panel.Addresses.internalAddresses.SelectedNode = panel.Addresses.internalAddresses.Nodes[0];
					panel.Addresses.IncludeInternalAddress();
				}
				Assert.Equal(3, panel.Project.InternalAddresses.Count);
				Assert.Equal("Zwei", panel.Project.InternalAddresses.GetInternalAddress(2).Name);
				Assert.Equal(3, panel.Addresses.internalAddresses.Nodes[0].Nodes.Count);
				Assert.Equal("Zwei", RoomAction(panel, 2, true).Name);

				// With no internal node selected (a click in the other tree clears it), the new
				// address goes to the end of the list.
				panel.Addresses.internalAddresses.SelectedNode = null;
				using (new Modal(delegate (Form form) { return Enter(form, "4", "Vier"); }))
				{
					panel.Addresses.IncludeInternalAddress();
				}
				// The fourth node, at index 3, holds address 4, so with nothing selected the
				// address is appended at the end.
				Assert.Equal(4, panel.Addresses.internalAddresses.Nodes[0].Nodes.Count);
				Assert.Same(panel.Project.InternalAddresses.GetInternalAddress(4), panel.Addresses.internalAddresses.Nodes[0].Nodes[3].Tag);
				Assert.Equal("Vier", RoomAction(panel, 4, true).Name);
			}
		}

		[Fact]
		public void DefineInternalAddressRefusesZeroTooLargeTextAndDuplicates()
		{
			using (DefineInternalAddress dialog = new DefineInternalAddress())
			{
				InternalAddresses used = new InternalAddresses();
				used.Add(new InternalAddress(1, "Eins"));
				dialog.NewAddress = true;
				dialog.InternalAddresses = used;
				dialog.Address.Address = 2;
				dialog.Show();
				// Both 0 and 40000 are refused with a message naming 32767, the upper limit. 70000
				// and letters give some error, 1 is taken, and 32767 passes.
				Assert.Contains("32767", Check(dialog, "0"));
				Assert.Contains("32767", Check(dialog, "40000"));
				Assert.NotEqual("", Check(dialog, "70000"));
				Assert.NotEqual("", Check(dialog, "abc"));
				Assert.Contains("existiert bereits", Check(dialog, "1"));
				Assert.Equal("", Check(dialog, "32767"));
				Ui.SetText(dialog, "tbName", "");
				Assert.False(Ui.Field<Button>(dialog, "btOK").Enabled);
			}
		}

		[Fact]
		public void DefineInternalAddressShowsAndKeepsTheNameOfTheEditedAddress()
		{
			using (DefineInternalAddress dialog = new DefineInternalAddress())
			{
				InternalAddress address = new InternalAddress(5, "Flur");
				dialog.InternalAddresses = new InternalAddresses();
				dialog.Address = address;
				dialog.Show();
				Assert.Equal("Flur", Ui.Field<TextBox>(dialog, "tbName").Text);
				// OK is pressed without typing, so the name shown from the edited address is
				// written back to it unchanged.
				Ok(dialog);
				Assert.Equal("Flur", address.Name);
			}
		}

		[Fact]
		public void DeletingALinkedInternalAddressAsksAndThenDropsItsLinks()
		{
			using (Panel panel = new Panel())
			{
				InternalAddress address = new InternalAddress(5, "Intern");
				panel.Project.InternalAddresses.Add(address);
				panel.Addresses.InternalAddresses = panel.Project.InternalAddresses;
				panel.View.ExpandAll();
				ICommunicationObject switching = panel.Channel(0, 0).Application.CommunicationObjects.Item(0);
				// The grid row of the first channel's first object is focused, so that the
				// connect-internal command links that object to the address picked in its dialog.
				panel.Focus(panel.Row(switching));
				using (new Modal(delegate (Form form)
				{
					Addresses tree = Ui.Field<Addresses>(form, "addresses");
					tree.internalAddresses.SelectedNode = tree.internalAddresses.Nodes[0].Nodes[0];
					return Ok(form);
				}))
				{
					// Inside the dialog the delegate picks the first internal address from the
					// dialog's own tree before pressing OK.
					Ui.Call(panel.Grid, "menuItemObjectConnectInternal_Click", null, EventArgs.Empty);
				}
				Assert.Equal(1, switching.Associations.Count);
				// The object model of stubs/pp gives a new internal action no size, so the size a
				// linked address has in the real project is set here (one bit).
				address.ObjectSize = 0;
				panel.Addresses.internalAddresses.SelectedNode = panel.Addresses.internalAddresses.Nodes[0].Nodes[0];
				// No keeps the address. Yes below removes it from the project list and the tree,
				// drops the association and removes its room action.
				using (new Modal(DialogResult.No))
				{
					Ui.Call(panel.Addresses, "deleteInternal_Address", null, EventArgs.Empty);
				}
				Assert.Equal(1, panel.Project.InternalAddresses.Count);

				using (new Modal(DialogResult.Yes))
				{
					Ui.Call(panel.Addresses, "deleteInternal_Address", null, EventArgs.Empty);
				}
				Assert.Equal(0, panel.Project.InternalAddresses.Count);
				Assert.Equal(0, panel.Addresses.internalAddresses.Nodes[0].Nodes.Count);
				Assert.Equal(0, switching.Associations.Count);
				Assert.Null(RoomAction(panel, 5, true));
			}
		}

		[Fact]
		public void MovedSplittersAreKeptInTheRegistry()
		{
			using (Panel panel = new Panel())
			{
				Splitter addresses = Ui.Field<Splitter>(panel.Addresses, "splitter2");
				Splitter functions = Ui.Field<Splitter>(panel.View, "splitter1");
				addresses.SplitPosition = 200;
				functions.SplitPosition = 300;
				// The moved handlers are called directly after the positions are set; the values
				// are then read back from the current user's registry key, so running this test
				// writes to that key.
				Ui.Call(panel.Addresses, "splitter2_SplitterMoved", addresses, new SplitterEventArgs(0, 0, 0, 0));
				Ui.Call(panel.View, "splitter1_SplitterMoved", functions, new SplitterEventArgs(0, 0, 0, 0));
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel");
				Assert.Equal(addresses.SplitPosition, key.GetValue("SplitterPosAddress"));
				Assert.Equal(functions.SplitPosition, key.GetValue("SplitterPosFunction"));
				key.Close();
			}
		}

		[Fact]
		public void NewActionIsAddedOnceWhenOkIsPressedAgainAfterAnError()
		{
			using (Panel panel = new Panel())
			using (DefineAction dialog = new DefineAction())
			{
				dialog.Device = panel.Channel(0, 0).Device;
				dialog.AddressLevel = 3;
				dialog.NewAddress = true;
				dialog.GroupAddress = new GroupAddress(5, 3);
				dialog.Show();
				int actions = panel.Room.Actions.Count;
				// 0/8/5 fails on middle 8, outside 0..7, and the failure is reported in one
				// message box naming the middle group. The dialog stays open, and the second OK
				// with 0/0/5 must add exactly one room action, the dialog's Action at group 5.
				Ui.SetText(dialog, "tbNumber", "0/8/5");
				using (Modal modal = new Modal(DialogResult.OK))
				{
					Ok(dialog);
					Assert.Contains("Mittelgruppe", Assert.Single(modal.Seen));
				}
				Ui.SetText(dialog, "tbNumber", "0/0/5");
				Ok(dialog);
				Assert.Equal(actions + 1, panel.Room.Actions.Count);
				Assert.Same(dialog.Action, RoomAction(panel, 5, false));
			}
		}

		[Fact]
		public void ActionNumbersAreCheckedPartByPart()
		{
			// Three levels place main at bit 11 and middle at bit 8: 1/2/5 gives 0x0800 + 0x0200 +
			// 5 = 0x0A05. Two levels give 1/5 as 0x0800 + 5 = 0x0805.
			Assert.Equal(0x0A05, new GroupAddress("1/2/5", 3).Number);
			Assert.Equal(0x0805, new GroupAddress("1/5", 2).Number);
			// Four parts are invalid. Each out-of-range part is named in the exception message:
			// main 16, middle 8, sub 256, the two-level upper part 16 and lower part 2048. A
			// non-numeric part throws FormatException instead.
			Assert.Contains("ungültig", Assert.Throws<ArgumentOutOfRangeException>(() => new GroupAddress("1/2/3/4", 3)).Message);
			Assert.Contains("Hauptgruppe", Assert.Throws<ArgumentOutOfRangeException>(() => new GroupAddress("16/0/1", 3)).Message);
			Assert.Contains("Mittelgruppe", Assert.Throws<ArgumentOutOfRangeException>(() => new GroupAddress("0/8/1", 3)).Message);
			Assert.Contains("Untergruppe", Assert.Throws<ArgumentOutOfRangeException>(() => new GroupAddress("0/0/256", 3)).Message);
			Assert.Contains("Domänadresse", Assert.Throws<ArgumentOutOfRangeException>(() => new GroupAddress("16/1", 2)).Message);
			Assert.Contains("Unteradresse", Assert.Throws<ArgumentOutOfRangeException>(() => new GroupAddress("0/2048", 2)).Message);
			Assert.Throws<FormatException>(() => new GroupAddress("a/0/1", 3));
		}
	}
}
