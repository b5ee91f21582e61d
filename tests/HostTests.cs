/*
 * Tests the plug-in's host interface by driving a real main window through HostedWindow. Each test
 * hands in host data, changes groups and links with private handlers called by reflection, closes
 * the window with Yes, No or Cancel, and then checks the host calls that HostRecorder recorded,
 * the saved blob, the handle and the paths. Links and RowOf are shared helpers.
 * ChangeGroupsAndLinks needs a window opened on Blob(false), because it deletes that blob's saved
 * link to 1/0/1.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication;
using Xunit;

namespace MELMENEX.rcp.Tests
{
	/// <summary>
	/// The host's jobs: its data reaches the window, Show and ApplicationHandle, the paths, and
	/// the close that hands the changes back (group address and action hosts).
	/// </summary>
	public class HostTests
	{
		/// <summary>
		/// Reads only each channel's currently selected application, so links on other applications
		/// of a channel are not returned; the order is channel, then object, then association.
		/// </summary>
		internal static List<IAssociation> Links(IDevice device)
		{
			List<IAssociation> links = new List<IAssociation>();
			foreach (IChannel channel in device.Channels)
			{
				foreach (ICommunicationObject o in channel.Application.CommunicationObjects)
				{
					foreach (IAssociation a in o.Associations)
					{
						links.Add(a);
					}
				}
			}
			return links;
		}

		/// <summary>The first grid row whose item is <paramref name="tag"/>, after expanding all.</summary>
		internal static int RowOf(GridFunctionView grid, object tag)
		{
			grid.ExpandAll();
			for (int row = 0; row < grid.RowsCount; row++)
			{
				// The match is by reference (==), so the caller must pass the very instance held
				// by the grid item; rows whose item is null are skipped.
				if (grid.GetItem(row) != null && grid.GetItem(row).Tag == tag)
				{
					return row;
				}
			}
			// Throwing instead of returning -1 makes a missing item fail the test with its text.
			throw new ArgumentException("no row for " + tag);
		}

		/// <summary>
		/// In the window: a new sub group 1/0/0 (the next free one) from the tree's menu, the third
		/// key's object linked to it (as a drop does), and the saved link to 1/0/1 deleted from the
		/// grid's menu.
		/// </summary>
		internal static void ChangeGroupsAndLinks(HostedWindow window)
		{
			// Two UI calls are used: the first one ends only after the modal DefineGroup dialog
			// has closed, so the second one sees the new sub group in the tree.
			window.OnUi(() =>
			{
				Addresses addresses = window.Field<Addresses>("addressCtrl");
				addresses.externalAddresses.ExpandAll();
				// The nodes below the root are main group 1 and then middle group 1/0, so the sub
				// group is inserted under 1/0; 1/0/1 and 1/0/2 exist, which leaves 1/0/0 as the
				// next free address.
				addresses.externalAddresses.SelectedNode = addresses.externalAddresses.Nodes[0].Nodes[0].Nodes[0];
				// Must be armed before PerformClick, which blocks in the modal dialog; the answer
				// timer ticks inside that dialog's loop.
				window.Answer(f =>
				{
					((DefineGroup)f).GroupName = "Licht neu";
					HostedWindow.Press("btOK")(f);
				});
				HostedWindow.Field<MenuItem>(addresses, "menuItemInsertSubGroup").PerformClick();
			});
			window.OnUi(() =>
			{
				Addresses addresses = window.Field<Addresses>("addressCtrl");
				GridFunctionView grid = window.Field<FunctionView>("functionView").GridFunctionView;
				IDevice device = window.Form.InnerProject.RCPDevicesList.Item(0);
				// Index 2 is the third key; if none of its applications is named "Schalten", the
				// channel keeps its current application.
				IChannel channel = device.Channels.Item(2);
				foreach (IPDApplication application in channel.Applications)
				{
					if (application.Name == "Schalten")
					{
						channel.SetApplication(application);
					}
				}
				grid.Devices = window.Form.InnerProject.RCPDevicesList;
				ICommunicationObject target = channel.Application.CommunicationObjects.Item(0);
				TreeNode newNode = null;
				// newNode stays null when no child contains the name; when several do, the last
				// one wins.
				foreach (TreeNode node in addresses.externalAddresses.Nodes[0].Nodes[0].Nodes[0].Nodes)
				{
					if (node.Text.Contains("Licht neu"))
					{
						newNode = node;
					}
				}
				// The exact parameter types pick the group-address overload of DoConnect;
				// LinkToHostAction uses the IAction overload.
				typeof(GridFunctionView).GetMethod("DoConnect", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
					new[] { typeof(int), typeof(ICommunicationObject), typeof(GroupAddress), typeof(System.Collections.ArrayList) }, null)
					.Invoke(grid, new object[] { RowOf(grid, target), target, addresses.GetGroupAddress(newNode), window.PlugInData.MainGroups });

				// Channel 0 comes first in Links, so index 0 is the blob's saved link to 1/0/1,
				// not the link just made on channel 2.
				IAssociation saved = Links(device)[0];
				int savedRow = RowOf(grid, saved);
				grid.SetFocusCell(grid[savedRow, grid.GetItem(savedRow).Level]);
				// Yes answers the confirmation that the delete handler asks before removing the
				// focused link.
				window.Answer(HostedWindow.Reply(DialogResult.Yes));
				typeof(GridFunctionView).GetMethod("menuItemAssociationDeleteAssociation_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(grid, new object[] { grid, EventArgs.Empty });
			});
		}

		[Fact]
		public void CloseWithYesHandsTheChangesAndTheBlobToTheHost()
		{
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(false)))
			{
				ChangeGroupsAndLinks(window);
				window.Close(DialogResult.Yes);

				List<string> calls = window.Host.Calls;
				// Index 0 holds HideHostWindow from Show, so created must be greater than 0.
				int created = calls.IndexOf("CreateSubGroup 1/0/0 Licht neu");
				// 101 is the host object and "3" is the host id of 1/0/1.
				int deleted = calls.IndexOf("DeleteAssociation 101 3");
				// "100" is the first id HostRecorder hands out, which is the new sub group's id;
				// the link must come after that group's creation.
				int linked = calls.FindIndex(c => c.StartsWith("CreateAssociation 101 100 "));
				int blob = calls.IndexOf("SetDeviceBlobData");
				// Joining the calls into the message shows the whole recorded sequence when the
				// order check fails.
				Assert.True(0 < created && created < deleted && deleted < linked && linked < blob, string.Join("\n", calls));
				// Only the new sub group is created; no group is deleted.
				Assert.DoesNotContain(calls, c => c.StartsWith("CreateM") || c.StartsWith("DeleteM") || c.StartsWith("DeleteSub"));

				// The blob holds the new link, its action knowing the host's id of the new group.
				IDevice device = HostedWindow.Read(window.Host.Blob.Value).RCPDevicesList.Item(0);
				List<IAssociation> links = Links(device);
				Assert.Single(links);
				// Main group 1 shifted left by 11 bits gives 0x0800, which is 1/0/0; the deleted
				// saved link was 0x0801, or 1/0/1.
				Assert.Equal(0x0800, links[0].Action.GroupAddress);
				Assert.Equal("100", ((MELMENEX.pp.BLogic.Action)links[0].Action).ExternalGroupAddressID);
				Assert.Equal(window.Host.Blob, window.PlugInData.BlobData);
			}
		}

		[Fact]
		public void CloseWithCancelKeepsTheWindowAndWithNoSendsOnlyTheDeletions()
		{
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(false)))
			{
				ChangeGroupsAndLinks(window);
				// Cancel keeps the window open and sends nothing beyond the HideHostWindow that
				// Show already sent.
				window.Close(DialogResult.Cancel);
				Assert.True(window.OnUi(() => window.Form.Visible));
				Assert.Equal(new[] { "HideHostWindow" }, window.Host.Calls);

				// No still sends the deletions, but no creations and no blob.
				window.Close(DialogResult.No);
				List<string> calls = window.Host.Calls;
				Assert.Contains("DeleteAssociation 101 3", calls);
				Assert.DoesNotContain(calls, c => c.StartsWith("Create") || c.StartsWith("Set"));
				Assert.Null(PlugInData.Instance);
			}
		}

		/// <summary>Links the first key's object to the host's action "Licht", as a drop does.</summary>
		private static void LinkToHostAction(HostedWindow window)
		{
			window.OnUi(() =>
			{
				GridFunctionView grid = window.Field<FunctionView>("functionView").GridFunctionView;
				// The first channel's first object is the "Schalten 1" object checked at the end
				// of the test.
				ICommunicationObject target = window.Form.InnerProject.RCPDevicesList.Item(0).Channels.Item(0).Application.CommunicationObjects.Item(0);
				IAction action = window.HostDevice.Room.Actions.Item(0);
				typeof(GridFunctionView).GetMethod("DoConnect", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
					new[] { typeof(int), typeof(ICommunicationObject), typeof(IAction) }, null)
					.Invoke(grid, new object[] { RowOf(grid, target), target, action });
			});
		}

		[Fact]
		public void ActionHostGetsTheNewLinksAndTheBlobOnYesAndNothingOnNo()
		{
			// Each half of the test uses its own window and project, so the No run leaves nothing
			// behind for the Yes run.
			using (HostedWindow window = new HostedWindow())
			{
				window.HandInActionMode();
				window.Show();
				LinkToHostAction(window);
				window.Close(DialogResult.No);
				Assert.Empty(Links(window.HostDevice));
				Assert.Null(window.HostDevice.InnerProjectBlob);
			}
			using (HostedWindow window = new HostedWindow())
			{
				window.HandInActionMode();
				window.Show();
				LinkToHostAction(window);
				window.Close(DialogResult.Yes);
				List<IAssociation> hostLinks = Links(window.HostDevice);
				Assert.Single(hostLinks);
				Assert.Equal("Schalten 1", hostLinks[0].CommunicationObject.Name);
				Assert.Same(window.HostDevice.Room.Actions.Item(0), hostLinks[0].Action);
				List<IAssociation> links = Links(HostedWindow.Read(window.HostDevice.InnerProjectBlob).RCPDevicesList.Item(0));
				Assert.Single(links);
				// 0x0801 is 1/0/1, the address of the host action "Licht".
				Assert.Equal(0x0801, links[0].Action.GroupAddress);
			}
		}

		[Fact]
		public void ShowWaitsForTheWindowUnlessNotModalAndTheHandleIsTheOpenWindows()
		{
			// Opened without Open, so the window stays modal and Show blocks its own thread.
			HostedWindow window = new HostedWindow();
			window.HandIn(null);
			IPlugInData host = window.PlugInData;
			// Clearing rcp lets the wait loop detect the window that this Show creates.
			PlugInData.rcp = null;
			Assert.Equal(0, host.ApplicationHandle);
			Thread show = new Thread(() => host.Show());
			show.Start();
			using (window)
			{
				DateTime end = DateTime.Now.AddSeconds(30);
				// The wait is bounded at 30 seconds, so a window that never opens cannot hang the
				// run.
				while ((PlugInData.rcp == null || !PlugInData.rcp.IsHandleCreated) && DateTime.Now < end)
				{
					Thread.Sleep(50);
				}
				window.Form = PlugInData.rcp;
				// The empty call returns only after the form's Load has run.
				window.OnUi(() => { });
				Assert.Equal(window.OnUi(() => window.Form.Handle.ToInt32()), host.ApplicationHandle);
				Assert.Equal(new[] { "HideHostWindow" }, window.Host.Calls);
				// While the modal window is open, Show has not returned.
				Assert.False(show.Join(500));

				window.OnUi(() =>
				{
					window.Answer(HostedWindow.Reply(DialogResult.No));
					window.Form.Close();
				});
				// Closing with No lets Show return, and the handle reads 0 again.
				Assert.True(show.Join(30000));
				Assert.Equal(0, host.ApplicationHandle);
			}
		}

		[Fact]
		public void WindowClosedAfterTheHostsExitEndsItsThread()
		{
			using (HostedWindow window = HostedWindow.Open(null))
			{
				// Mono's Application.Exit asks the window's close question on the calling thread:
				// Cancel there keeps the window open.
				window.Answer(HostedWindow.Reply(DialogResult.Cancel));
				((IPlugInData)window.PlugInData).Exit();
				// The close question was asked once, and the Cancel answer keeps the window open.
				Assert.Single(window.Dialogs);
				Assert.False(window.IsClosed);

				window.Close(DialogResult.No);
				Assert.True(window.IsClosed);
				Assert.Null(PlugInData.rcp);
			}
		}

		[Fact]
		public void PathsAreTheProgramFolderAndItsProducts()
		{
			IPlugInData host = new PlugInData();
			string folder = System.IO.Path.GetDirectoryName(typeof(PlugInData).Assembly.Location);
			string path;
			host.RcpPath(out path);
			// Both paths end in a backslash, and the product path is the Products subfolder of the
			// assembly's folder.
			Assert.Equal(folder + "\\", path);
			host.RcpProductPath(out path);
			Assert.Equal(folder + "\\Products\\", path);
		}

		[Fact]
		public void HostDataReachesTheWindow()
		{
			using (HostedWindow window = HostedWindow.Open(HostedWindow.Blob(true)))
			{
				// The caption joins the article number, the room and the device address with
				// slashes, as handed in.
				Assert.Equal("6936/30M/Küche/1.1.5", window.OnUi(() => window.Form.Text));
				Addresses addresses = window.Field<Addresses>("addressCtrl");
				string tree = window.OnUi(() =>
				{
					addresses.externalAddresses.ExpandAll();
					TreeNode main = addresses.externalAddresses.Nodes[0].Nodes[0];
					// The nodes read are the main group, the middle group and its two sub groups.
					return main.Text + "|" + main.Nodes[0].Text + "|" + main.Nodes[0].Nodes[0].Text + "|" + main.Nodes[0].Nodes[1].Text;
				});
				Assert.Contains("Licht", tree);
				Assert.Contains("Licht Küche", tree);
				Assert.Contains("Licht Flur", tree);

				// The saved link to 1/0/1 stays, named as the host names it; the host has no link
				// to 1/0/2 any more, so the saved link to it is dropped.
				List<IAssociation> links = window.OnUi(() => Links(window.Form.InnerProject.RCPDevicesList.Item(0)));
				Assert.Single(links);
				Assert.Equal(0x0801, links[0].Action.GroupAddress);
				Assert.Equal("Licht Küche", links[0].Action.Name);
			}
		}
	}
}
