/*
 * Shows a project's devices as a tree in a SourceGrid2 grid: devices, channels and sub-channels,
 * the communication objects of each channel's application, and the associations that link objects
 * to actions or addresses. InsertNode adds one row and, for nodes remembered as expanded or during
 * an expand-all, calls ExpandNode, which inserts children below and advances a row index passed by
 * ref. Each row's TagCol cell holds a Node or Item whose Tag is the model object, and lookups walk
 * the rows to find an owner. Connections and deletions are collected in NewAssociations and
 * RemovedAssociations. Database change events are noted in ParametersChangedHandler and applied in
 * ParametersChangedFinishedHandler.
 */
using System;
using SourceGrid2;
using SourceLibrary.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using MELMENEX.pp.Utilities;
using MELMENEX.rcp.RCPEnums;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.PlugInCommunication.PP;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPData;
using SourceGrid2.Cells.Virtual;
using SourceGrid2.VisualModels;
using SourceGrid2.BehaviorModels;
using SourceGrid2.Cells.Real;
using SourceGrid2.Cells;
using SourceGrid2.DataModels;

using System.Windows.Forms;
using System.Diagnostics;

using SourceLibrary;
using Action = MELMENEX.pp.BLogic.Action;

[assembly: CLSCompliant(true)]
namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Builds on GridTree, whose TagCol, Nodes, GetNode, GetItem, CollapseNode and node visual
	/// models are used throughout. This class adds the model-specific rows, menus, drag and drop,
	/// and association editing.
	/// </summary>
	public class GridFunctionView : GridTree
	{
		#region Variables
		/// <summary>
		/// Indicates the main application
		/// </summary>
		private MainApplication mainApplication;

		/// <summary>
		/// Indicates wether we are in a search mode
		/// </summary>
		private bool isSearchMode;

		/// <summary>
		/// Associations which will be removed with the next save operation in the main
		/// application
		/// </summary>
		private Hashtable removedAssociations;

		/// <summary>
		/// Set false at the start of CompareType and true once a pass completes.
		/// ParametersChangedFinishedHandler reads it to choose between redisplaying the device and
		/// re-checking association sizes.
		/// </summary>
		private bool isCompareTypeFinished;

		/// <summary>
		/// New project
		/// </summary>
		private bool newProject;

		/// <summary>
		/// Gesetzte Adressen (z.B. im Suchen- Modus)
		/// </summary>
		private Addresses addressCtrl;

		/// <summary>
		/// New associations which will be created with the next save operation in the main
		/// application.
		/// </summary>
		private Hashtable newAssociations;

		/// <summary>
		/// Background color of the items
		/// </summary>
		private Color backColor;

		/// <summary>
		/// The currently displayed database
		/// </summary>
		private PrjDatabase database;

		/// <summary>
		/// Shared visual models for all device rows and all channel rows, built lazily by
		/// VisualModelDevice and VisualModelChannel. Every other row gets a model of its own so
		/// that SetImage can change one row's image alone.
		/// </summary>
		private Common visualModelDevice;
		private Common visualModelChannel;

		/// <summary>
		/// The device and channel last reported through SelectionChanged by FunctionViewClick. At
		/// most one of them is non-null after a click, and a repeated click on the same row raises
		/// no event.
		/// </summary>
		private IDevice actualDevice;
		public IChannel actualChannel;
		private MediumType mediumType;
		public FunctionView functionView;
		/// <summary>
		/// While true, InsertNode expands every node that has children, not only those recorded as
		/// expanded in Nodes. It is set only around BaseFunctionExpandAll and ExpandAll.
		/// </summary>
		private bool expandAllNodes;
		/// <summary>
		/// Passed to GroupAddress.FormatAddress for external association labels and to the connect
		/// dialogs.
		/// </summary>
		private int addressLevel;
		/// <summary>
		/// List of MainGroup objects. In search mode, DoTransfer and DoConnect walk its middle
		/// groups and subgroups to find the subgroup whose groupAddress matches a new link.
		/// </summary>
		private ArrayList mainGroups;
		private RoomView rv;
		private IDevice device;
		private IProject project;
		private InternalAddresses internalAddresses;
		private IRoom room;

		/// <summary>
		/// Indicates that you can dragscroll
		/// </summary>
		private bool canDragScroll;

		/// <summary>
		/// Bounds used by CalculateApplicationColumnWidth for the application column; a computed
		/// width below minWidth is raised to it.
		/// </summary>
		private int minWidth;
		private int maxWidth;
		#endregion

		/// <summary>
		/// Builds the template context menus and enables dropping, then hooks drag-over, drop and
		/// key-up. The Delete key goes to the same handler as the association delete menu item.
		/// </summary>
		public GridFunctionView()
		{
			InitializeComponent();
			this.DragOver += new DragEventHandler(this.GridFunctionView_DragOver);
			this.DragDrop += new DragEventHandler(this.GridFunctionView_DragDrop);
			this.KeyUp += new KeyEventHandler(this.GridFunctionView_KeyUp);
		}

		/// <summary>
		/// Delete acts only when the focused row holds an association, because the handler returns
		/// early otherwise and also asks for confirmation.
		/// </summary>
		private void GridFunctionView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				menuItemAssociationDeleteAssociation_Click(this, null);
		}

		/// <summary>
		/// Returns the cell's existing CustomEvents behavior and adds a new one only when none
		/// exists. Later adding or removing of the Node_Click handler therefore targets the same
		/// behavior object that received it first.
		/// </summary>
		private SourceGrid2.BehaviorModels.CustomEvents GetCustomEvents(SourceGrid2.Cells.Real.Cell cell)
		{
			SourceGrid2.BehaviorModels.BehaviorModelCollection models = cell.Behaviors;
			int intCount = models.Count;
			for (int i=0; i<intCount; i++)
			{
				if (models[i] is SourceGrid2.BehaviorModels.CustomEvents)
					return (SourceGrid2.BehaviorModels.CustomEvents)models[i];
			}
			SourceGrid2.BehaviorModels.CustomEvents customEvents = new SourceGrid2.BehaviorModels.CustomEvents();
			cell.Behaviors.Add(customEvents);
			return customEvents;
		}

		#region Handle Unicode-Strings
		/// <summary>
		/// Removes the channel's UTF-8 text values from the font string pool. It is paired with
		/// AddStringsToPool around every step that replaces a channel's values, such as a reset or
		/// a settings copy.
		/// </summary>
		public void RemovStringsFromPool(IChannel channel)
		{
			ChangePool(channel, ChangePoolType.delete);
		}

		/// <summary>
		/// Adds the channel's current UTF-8 text values to the pool. It is called after a new
		/// application or copied settings are in place, and does nothing without Unicode support.
		/// </summary>
		public void AddStringsToPool(IChannel channel)
		{
			if (!MELMENEX.rcp.RCPData.InnerProject.RCPSupports.SupportsUnicode)
			{
				return;
			}
			ChangePool(channel, ChangePoolType.add);
		}

		private enum ChangePoolType {add, delete}

		/// <summary>
		/// Applies change to each parameter of a visible channel and of its visible sub-channels
		/// through the parameter overload. Nothing happens unless the project's RCP reports Unicode
		/// support.
		/// </summary>
		private void ChangePool(IChannel channel, ChangePoolType change)
		{
			if (!MELMENEX.rcp.RCPData.InnerProject.RCPSupports.SupportsUnicode)
			{
				return;
			}
			// Only visible channels are processed. Their own parameters and each visible
			// sub-channel are handled, one level deep.
			if (!channel.Visible)
			{
				return;
			}

			foreach (IParameter parameter in channel.Application.Parameters)
			{
				ChangePool(parameter, change);
			}

			// Sub-channels are read through the concrete Channel class. A sub-channel that has its
			// own sub-channels is passed back into this method.
			IChannelsList channels = ((Channel)channel).Channels;
			foreach (IChannel currentChannel in channels)
			{
				if (currentChannel.Visible)
				{
					foreach (IParameter parameter in currentChannel.Application.Parameters)
					{
						ChangePool(parameter, change);
					}
					if (((Channel)currentChannel).HasSubChannels)
						ChangePool(currentChannel, change);
				}
			}
		}

		/// <summary>
		/// Adds or removes one parameter's string and then recurses into its child parameters,
		/// whatever the parent's type. Only the three UTF-8 text types count. A value still equal
		/// to its initial string, as judged by GridParameterStandard.IsInitialString, is skipped,
		/// so initial strings are neither added nor removed here.
		/// </summary>
		private void ChangePool(IParameter parameter, ChangePoolType change)
		{
			if (!MELMENEX.rcp.RCPData.InnerProject.RCPSupports.SupportsUnicode)
			{
				return;
			}
			if ((parameter.Type == ParamType.ptUTF8_EditText)
				|| (parameter.Type == ParamType.ptUTF8_SelectableText)
				|| (parameter.Type == ParamType.ptUTF8_StaticText))
			{
				if (!GridParameterStandard.IsInitialString(parameter, parameter.StringValue))
				{
					switch(change)
					{
						case ChangePoolType.delete:
							MELMENEX.rcp.RCPData.InnerProject.RCPFont.RemoveString(parameter.StringValue);
							break;
						case ChangePoolType.add:
							MELMENEX.rcp.RCPData.InnerProject.RCPFont.AddString(parameter.StringValue);
							break;
						default:
							throw new ApplicationException("GridFunctionView.ChangePool: unbekannte Änderungsoption.");
					}
				}
			}

			foreach (IParameter p in parameter.Parameters)
			{
				ChangePool(p, change);
			}
		}

		#endregion

		#region Tree building
		/// <summary>
		/// Called after a channel's application changed. It raises ProjectChanged for the device,
		/// then fixes the expander of the currently selected row, because the new application may
		/// add or remove all of its children. A node cell without an image that now has children
		/// gets the collapsed picture and Node_Click. One with an image but no children loses both.
		/// Finally SelectionChanged is raised for the channel.
		/// </summary>
		public void ApplicationSelectionChanged(IChannel channel)
		{
			Cursor.Current = Cursors.WaitCursor;
			OnProjectChanged(channel.Device, EventArgs.Empty);
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)GetCell(base.Selection[0].Start);
			Node node = GetNode(cell.Row);
			SourceGrid2.Cells.Real.Cell nodeCell = (SourceGrid2.Cells.Real.Cell)base[cell.Row, node.Level];
			Common visualModel = (Common)nodeCell.VisualModel;
			bool hasChildren = HasNodeChildren(node.Tag);
			if (hasChildren && (visualModel.Image == null))
			{
				nodeCell.VisualModel = VisualModelNodeCollapsed;
				SourceGrid2.BehaviorModels.CustomEvents customEvents = GetCustomEvents(nodeCell);
				customEvents.Click += new PositionEventHandler(Node_Click);
				this.RefreshGridLayout();
			}
			else if (!hasChildren && (visualModel.Image != null))
			{
				nodeCell.VisualModel = VisualModelNeutral;
				SourceGrid2.BehaviorModels.CustomEvents customEvents = GetCustomEvents(nodeCell);
				// Removing a new delegate instance detaches the handler added earlier, because
				// delegates compare equal by target and method.
				customEvents.Click -= new PositionEventHandler(Node_Click);
				this.RefreshGridLayout();
			}
			OnSelectionChanged(channel, EventArgs.Empty);
		}

		/// <summary>
		/// Attaches or detaches the database's cancel and finished callbacks. Devices uses it so
		/// that only the database of the current device list stays hooked.
		/// </summary>
		private void AddRemoveEvents(PrjDatabase db, bool add)
		{
			if (add)
			{
				db.OnClientCancel += new ClientCancelDelegate(ParametersChangedHandler);
				db.OnFinished += new ParametersChangedFinishedDelegate(ParametersChangedFinishedHandler);
				return;
			}
			db.OnClientCancel -= new ClientCancelDelegate(ParametersChangedHandler);
			db.OnFinished -= new ParametersChangedFinishedDelegate(ParametersChangedFinishedHandler);
		}

		/// <summary>
		/// Rebuilds the whole tree from a device list. It unhooks the previous database, sorts by
		/// display order, clears all rows and inserts one node per device. With NewProject set,
		/// devices whose product is not Released are left out. The database of the first inserted
		/// device is hooked for change events. Parameter-change events are blocked while rows are
		/// built, and clearing the block in finally runs ParametersChangedFinishedHandler once.
		/// </summary>
		public IDevicesList Devices
		{
			set
			{
				if (database != null)
				{
					// Clearing ChangedDevice drops any pending rebuild request that came from the
					// old database.
					ChangedDevice = null;
					AddRemoveEvents(database, false);
				}
				IDevicesList devices = value;
				devices.SortByDisplayOrder(MELMENEX.pp.PDBEnums.SortOrder.Ascending);
				base.Redim(0, ColumnCount);
				base.AutoSizeMinWidth = 10;
				// row starts at -1 because each device increments it before insertion. InsertNode
				// leaves it on the last row used by that device and its expanded children, so the
				// next device goes directly after them.
				int row = -1;
				int level = 0;
				bool firstDevice = true;
				try
				{
					BlockParameterChangedEvent = true;
					foreach (IDevice currentDevice in devices)
					{
						if (!NewProject || (currentDevice.Product.Status == Status.Released))
						{
							if (firstDevice)
							{
								Trace.WriteLine("Device.Database: " + ((Data)currentDevice).Database.GetHashCode().ToString());
								database = ((Data)currentDevice).Database;
								AddRemoveEvents(database, true);
								firstDevice = false;
							}
							row++;
							InsertNode(ref row, level, currentDevice, currentDevice.Product.Name, ImageList.Images[2]);
						}
					}
					if (devices.Count > 0)
					{
						OnSelectionChanged(devices.Item(0), EventArgs.Empty);
					}
					else
					{
						OnSelectionChanged(null, EventArgs.Empty);
					}
					ResizeColumn(HeaderColumnSplitter);
				}
				finally
				{
					BlockParameterChangedEvent = false;
				}
			}
		}

		/// <summary>
		/// Collapsing removes rows, so the application column width is recomputed afterwards.
		/// </summary>
		internal override void CollapseNode(SourceGrid2.Cells.Real.Cell cell, bool byUser)
		{
			base.CollapseNode(cell, byUser);
			CalculateApplicationColumnWidth();
		}

		/// <summary>
		/// Inserts the children of the node at cell directly below it and leaves row on the last
		/// inserted row, including rows added by recursive expansion in InsertNode. Devices get
		/// their visible channels, each with an application combo box. Channels get their visible
		/// sub-channels and then their application's visible communication objects. Communication
		/// objects get their associations as leaf items. An expanded node is left alone, which is
		/// why callers collapse first to rebuild. The new state is stored in Nodes, so a later
		/// rebuild opens it again.
		/// </summary>
		internal void ExpandNode(ref int row, SourceGrid2.Cells.Real.Cell cell)
		{
			Cursor.Current = Cursors.WaitCursor;
			Node node = GetNode(cell.Row);
			if (node.State == NodeState.Expanded)
				return;

			bool redraw = base.Redraw;
			try
			{
				base.Redraw = false;
				int col = cell.Column;
				if (node.Tag is IDevice)
				{
					IDevice currentDevice = (IDevice)node.Tag;
					foreach (IChannel channel in currentDevice.Channels)
					{
						if (channel.Visible)
						{
							// Children sit one column deeper than the parent's node column.
							// channelRow is captured before InsertNode because row may advance
							// past the channel's own expanded children before the combo box is
							// placed on the channel's row.
							int channelCol = col + 1;
							row = row + 1;
							int channelRow = row;
							InsertNode(ref row, channelCol, channel, channel.Name, ImageList.Images[3]);
							InsertApplicationComboBox(channelRow, channelCol, channel);
						}
					}
					// In search mode the rows from the device down to the last inserted child are
					// recolored by their selection state.
					if (IsSearchMode)
						ViewSelectedItems(cell.Row, row);
				}
				else if (node.Tag is IChannel)
				{
					IChannel channel = (IChannel)node.Tag;
					if (((Channel)channel).HasSubChannels)
					{
						foreach (IChannel subChannel in ((Channel)channel).Channels)
						{
							if (subChannel.Visible)
							{
								int channelCol = col + 1;
								row = row + 1;
								int channelRow = row;
								InsertNode(ref row, channelCol, subChannel, subChannel.Name, ImageList.Images[3]);
								InsertApplicationComboBox(channelRow, channelCol, subChannel);
							}
						}
						if (IsSearchMode)
							ViewSelectedItems(cell.Row, row);
					}
					IApplication application = channel.Application;
					foreach (ICommunicationObject communicationObject in application.CommunicationObjects)
					{
						if (communicationObject.Visible)
						{
							if (!communicationObject.CanSend && !communicationObject.CanReceive && communicationObject.Visible)
							{
								Trace.WriteLine(string.Format("***Das Kommunikationsobjekt '{0}' ist sichtbar, sendet und empfängt nicht",
									communicationObject.Name));
							}
							Image image = GetImage(communicationObject);
							row = row + 1;
							InsertNode(ref row, col + 1, communicationObject, communicationObject.Name, image);
						}
					}
				}
				else if (node.Tag is ICommunicationObject)
				{
					ICommunicationObject communicationObject = (ICommunicationObject)node.Tag;
					IAssociations associations = communicationObject.Associations;
					foreach (IAssociation association in associations)
					{
						Image image = GetImage(association);
						row = row + 1;
						// Internal actions are labeled with FormatInternalAddress, using the
						// address as an unsigned value. External actions are labeled with
						// FormatAddress at the configured AddressLevel.
						if (((Action)association.Action).InternalAddress)
						{
							InsertItem(ref row, col + 1, association, GroupAddress.FormatInternalAddress(association.Action.Name,
								(uint)association.Action.GroupAddress), image);
						}
						else
						{
							InsertItem(ref row, col + 1, association, GroupAddress.FormatAddress(association.Action.Name,
								association.Action.GroupAddress, AddressLevel), image);
						}
					}
				}
			}
			finally
			{
				// Runs even if insertion throws, so Redraw is restored and the node is marked
				// expanded in both the Node and Nodes. The splitter layout is then reapplied to
				// the new rows.
				base.Redraw = redraw;
				node.State = NodeState.Expanded;
				this.Nodes[node.ItemID] = NodeState.Expanded;
				ResizeColumn(HeaderColumnSplitter);
			}
		}

		/// <summary>
		/// Returns the ItemID of any object that can appear as a tree row. Any other type throws,
		/// which SelectObject and InsertNode rely on to stop on unexpected tags.
		/// </summary>
		private Guid GetItemID(object o)
		{
			if (o is IDevice)
				return ((IDevice)o).ItemID;
			if (o is IChannel)
				return ((IChannel)o).ItemID;
			if (o is ICommunicationObject)
				return ((ICommunicationObject)o).ItemID;
			if (o is IAssociation)
				return ((IAssociation)o).ItemID;
			throw new ApplicationException("Unerwarteter Typ in GetItemID()");
		}

		/// <summary>
		/// Decides whether a node gets an expander. A channel has children when it has sub-channels
		/// or at least one visible communication object. A communication object has children when
		/// it has any association. A device has children when HasChannels says so. Any other
		/// object, associations included, has none. Example: a channel with three hidden objects
		/// and no sub-channels returns false.
		/// </summary>
		private bool HasNodeChildren(object o)
		{
			if (o is IDevice)
			{
				Device currentDevice = (Device)o;
				return currentDevice.HasChannels();
			}
			if (o is IChannel)
			{
				IChannel channel = (IChannel)o;
				if ((channel.Application.CommunicationObjects.Count == 0) && !((Channel)channel).HasSubChannels)
					return false;
				if (((Channel)channel).HasSubChannels)
					return true;
				return HasVisibleObjects(channel.Application.CommunicationObjects);
			}
			if (o is CommunicationObject)
			{
				ICommunicationObject communicationObject = (ICommunicationObject)o;
				return communicationObject.Associations.Count > 0;
			}
			return false;
		}

		private bool HasVisibleObjects(ICommunicationObjectsList communicationObjects)
		{
			foreach (ICommunicationObject communicationObject in communicationObjects)
			{
				if (communicationObject.Visible)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Inserts one node row at row, with the expander in column col and the name in col + 1. If
		/// Nodes remembers the node as expanded, or expandAllNodes is set, the node is expanded in
		/// place. When col differs from TagCol, the TagCol cell still holds the Node, gets a
		/// neutral look and spans col columns when col &gt; 1. A device raises CreateDevice before
		/// its row exists. Only nodes with children get Node_Click, and the expander picture is set
		/// last, from the final state.
		/// </summary>
		private void InsertNode(ref int row, int col, object o, string name, Image imageObject)
		{
			if (o is IDevice)
			{
				OnCreateDevice((IDevice)o, EventArgs.Empty);
			}
			base.Rows.Insert(row);
			Node node = new Node(o, GetItemID(o), NodeState.Collapsed, col);
			base[row, TagCol] = new SourceGrid2.Cells.Real.Cell();
			base[row, TagCol].Tag = node;
			SetVisualDefaults((SourceGrid2.Cells.Real.Cell)base[row, TagCol]);
			if (TagCol == col)
			{
				base[row, TagCol].VisualModel = VisualModelNodeCollapsed;
			}
			else
			{
				base[row, TagCol].VisualModel = VisualModelNeutral;
				if (col > 1)
					base[row, TagCol].ColumnSpan = col;
				base[row, col] = new SourceGrid2.Cells.Real.Cell();
				SetVisualDefaults((SourceGrid2.Cells.Real.Cell)base[row, col]);
				base[row, col].VisualModel = VisualModelNodeCollapsed;
			}

			bool hasChildren;
			SourceGrid2.BehaviorModels.CustomEvents nodeEvents = new SourceGrid2.BehaviorModels.CustomEvents();
			base[row, col].Behaviors.Add(nodeEvents);
			if (HasNodeChildren(o))
			{
				hasChildren = true;
				nodeEvents.Click += new PositionEventHandler(Node_Click);
			}
			else
			{
				hasChildren = false;
			}

			base[row, col + 1] = new SourceGrid2.Cells.Real.Cell();
			SourceGrid2.BehaviorModels.CustomEvents textEvents = new SourceGrid2.BehaviorModels.CustomEvents();
			textEvents.ContextMenuPopUp += new PositionContextMenuEventHandler(baseFunctions_ContextMenuPopUp);
			textEvents.Click += new PositionEventHandler(FunctionView_Click);
			textEvents.DoubleClick += new PositionEventHandler(FunctionView_DoubleClick);
			base[row, col + 1].Behaviors.Add(textEvents);
			// The name stretches up to the application column. With ColumnCount 10 the application
			// column is 9, so a channel name at column 2 spans 7 columns.
			base[row, col + 1].ColumnSpan = ColSpan(col + 1);
			base[row, col + 1].Value = name;
			base[row, col + 1].VisualModel = GetVisualModel(o, imageObject);
			// Each inserted node sets its own node column to twice MinNodeWidth, so expander
			// columns keep one width at every depth.
			base.Columns[col].Width = 2 * MinNodeWidth;
			// Names containing a newline get a row of MinHeight, 30, so both lines fit.
			if (name.IndexOf("\n") > -1)
			{
				base.Rows[row].Height = MinHeight;
			}

			if (hasChildren)
			{
				Guid itemID = GetItemID(o);
				// Expanding here recurses. ExpandNode advances row past the inserted children,
				// which tells the caller where this subtree ends.
				if ((this.Nodes[itemID] == NodeState.Expanded) || expandAllNodes)
				{
					base[row, col].VisualModel = VisualModelNodeExpanded;
					ExpandNode(ref row, (SourceGrid2.Cells.Real.Cell)base[row, col]);
					return;
				}
				base[row, col].VisualModel = VisualModelNodeCollapsed;
				return;
			}
			base[row, col].VisualModel = VisualModelNeutral;
		}

		/// <summary>
		/// Devices and channels share one cached model each. Every other row gets a fresh model
		/// that carries its own image, because SetImage later changes the image on a row's model in
		/// place.
		/// </summary>
		private Common GetVisualModel(object o, Image imageObject)
		{
			if (o is IDevice)
				return VisualModelDevice;
			if (o is IChannel)
				return VisualModelChannel;

			Common visualModel = new Common(false);
			InitVisualModel(visualModel);
			visualModel.Image = imageObject;
			return visualModel;
		}

		/// <summary>
		/// Built on first use with image 2 and a 10-point font in the cell font's family, then
		/// reused for every device row.
		/// </summary>
		private Common VisualModelDevice
		{
			get
			{
				if (visualModelDevice == null)
				{
					visualModelDevice = new Common(false);
					InitVisualModel(visualModelDevice);
					visualModelDevice.Image = ImageList.Images[2];
					visualModelDevice.Font = new Font(visualModelDevice.GetCellFont().FontFamily, 10f);
				}
				return visualModelDevice;
			}
		}

		/// <summary>
		/// Built on first use with image 3 and reused for every channel row. It keeps the default
		/// font.
		/// </summary>
		private Common VisualModelChannel
		{
			get
			{
				if (visualModelChannel == null)
				{
					visualModelChannel = new Common(false);
					InitVisualModel(visualModelChannel);
					visualModelChannel.Image = ImageList.Images[3];
				}
				return visualModelChannel;
			}
		}

		/// <summary>
		/// Inserts a leaf row, used for associations, at row with the text in column col. It is
		/// wired to the same click, double-click and context-menu handlers as node names. The Item
		/// stored in TagCol has no expander, and row is not advanced because nothing is inserted
		/// below a leaf.
		/// </summary>
		private void InsertItem(ref int row, int col, object o, string name, Image image)
		{
			base.Rows.Insert(row);
			Item item = new Item(o, col);
			base[row, TagCol] = new SourceGrid2.Cells.Real.Cell();
			base[row, TagCol].Tag = item;
			SetVisualDefaults((SourceGrid2.Cells.Real.Cell)base[row, TagCol]);
			if (TagCol == col)
			{
				base[row, TagCol].VisualModel = GetVisualModel(o, image);
			}
			else
			{
				base[row, TagCol].VisualModel = VisualModelNeutral;
				if (col > 1)
					base[row, TagCol].ColumnSpan = col;
				base[row, col] = new SourceGrid2.Cells.Real.Cell();
				base[row, col].VisualModel = GetVisualModel(o, image);
			}
			SourceGrid2.BehaviorModels.CustomEvents customEvents = new SourceGrid2.BehaviorModels.CustomEvents();
			base[row, col].Behaviors.Add(customEvents);
			customEvents.ContextMenuPopUp += new PositionContextMenuEventHandler(baseFunctions_ContextMenuPopUp);
			customEvents.Click += new PositionEventHandler(FunctionView_Click);
			customEvents.DoubleClick += new PositionEventHandler(FunctionView_DoubleClick);
			base[row, col].ColumnSpan = ColSpan(col);
			base[row, col].Value = name;
			if (name.IndexOf("\n") > -1)
			{
				base.Rows[row].Height = MinHeight;
			}
		}

		/// <summary>
		/// Places an application chooser for the channel in the application column of row. Only
		/// Released applications are added. names has one slot per application, and the slots of
		/// non-released ones stay null. The entry whose name equals the channel's current PD
		/// application name is preselected; otherwise the value stays empty. The editor control is
		/// attached only long enough to reach its ComboBox and hook DropDownClosed, so a choice is
		/// applied in cb_DropDownClosed.
		/// </summary>
		private void InsertApplicationComboBox(int row, int nodeCol, IChannel channel)
		{
			ApplicationCell applicationCell = new ApplicationCell(nodeCol);
			IApplication currentApplication = channel.Application;
			int count = channel.Applications.Count;
			string[] names = new string[count];
			string selectedName = "";
			for (int i=0; i<count; i++)
			{
				if (channel.Applications.Item(i).Status == Status.Released)
				{
					string name = channel.Applications.Item(i).Name;
					applicationCell.Add(channel.Applications.Item(i));
					names[i] = name;
					IPDApplication pdApplication = ((MELMENEX.pp.BLogic.Application)currentApplication).PDApplication;
					if (name.Equals(pdApplication.Name))
					{
						selectedName = name;
					}
				}
			}
			applicationCell.Value = selectedName;
			EditorApplicationEnum editor = new EditorApplicationEnum(typeof(string), names, false);
			applicationCell.StandardValues = names;
			applicationCell.DataModel = editor;
			applicationCell.EditableMode = EditableMode.Focus | EditableMode.AnyKey | EditableMode.SingleClick | EditableMode.F2Key;
			int applicationColumn = ApplicationColumn;
			applicationCell.ColumnSpan = ColumnSpanForComboBox;
			applicationCell.Tag = channel;
			applicationCell.VisualModel = VisualModelEditor;
			((EditorComboBox)applicationCell.DataModel).AttachEditorControl(base.ScrollablePanel);
			ComboBoxTyped comboBox = ((EditorComboBox)applicationCell.DataModel).GetEditorComboBox(base.ScrollablePanel);
			comboBox.DropDownClosed += new EventHandler(cb_DropDownClosed);
			base[row, applicationColumn] = applicationCell;
			SourceGrid2.BehaviorModels.CustomEvents customEvents = new SourceGrid2.BehaviorModels.CustomEvents();
			customEvents.Click += new PositionEventHandler(FunctionView_Click);
			((EditorComboBox)applicationCell.DataModel).DetachEditorControl(base.ScrollablePanel);
			base[row, applicationColumn].Behaviors.Add(customEvents);
		}

		/// <summary>
		/// The last ColumnSpanForComboBox columns hold the application combo box. With 10 columns
		/// and a span of 1, this is column 9.
		/// </summary>
		private int ApplicationColumn
		{
			get {return base.ColumnsCount - ColumnSpanForComboBox;}
		}

		/// <summary>
		/// Applies a new application choice. It acts only when focus is on an ApplicationCell, and
		/// EndEdit(false) commits the value and reports success. If the channel's node is open, it
		/// is collapsed and expanded again so its children match the new application. Focus then
		/// moves to the cell left of the combo box. The block flag is cleared without running
		/// ParametersChangedFinishedHandler.
		/// </summary>
		private void cb_DropDownClosed(object sender, EventArgs e)
		{
			if ((base.FocusCell == null) || !(base.FocusCell is ApplicationCell))
				return;

			ApplicationCell applicationCell = (ApplicationCell)base.FocusCell;
			int row = applicationCell.Row;
			int col = applicationCell.Column;
			if (applicationCell.EndEdit(false))
			{
				IChannel channel = (IChannel)applicationCell.Tag;
				Node node = GetNode(row);
				SourceGrid2.Cells.Real.Cell nodeCell = (SourceGrid2.Cells.Real.Cell)base[row, node.Level];
				this.ChangeMouseCell(Position.Empty);
				if (node.State == NodeState.Expanded)
				{
					CollapseNode(nodeCell, false);
					int expandRow = row;
					ExpandNode(ref expandRow, nodeCell);
				}
				ApplicationSelectionChanged(channel);
				AddStringsToPool(channel);
			}
			base.SetFocusCell(base[row, col - 1]);
			SetBlockParameterChangedEvent(false);
		}

		/// <summary>
		/// Column count used by Devices when it redimensions the grid. ApplicationColumn and
		/// ColSpan derive from the resulting ColumnsCount.
		/// </summary>
		public int ColumnCount
		{
			get {return 10;}
		}

		private int ColumnSpanForComboBox
		{
			get {return 1;}
		}

		/// <summary>
		/// Number of columns from col up to, but not including, the application column. Example:
		/// col 3 gives 9 - 3 = 6.
		/// </summary>
		private int ColSpan(int col)
		{
			return ApplicationColumn - col;
		}

		private int MinHeight
		{
			get {return 30;}
		}
		#endregion

		/// <summary>
		/// Ermittelt die x-Position der Mitte der Zelle an Position (col, row)
		/// </summary>
		/// <param name="row">Zeile</param>
		/// <param name="col">Spalte</param>
		/// <returns>x-Position der Mitte der Zelle</returns>
		public int XClickPositionOfCell(int row, int col)
		{
			// Midpoint by integer division. Example: Left 40 and Right 101 give 40 + 61 / 2 = 70.
			ColumnInfo columnInfo = Columns[col];
			return  columnInfo.Left + (columnInfo.Right - columnInfo.Left) / 2;
		}

		/// <summary>
		/// Ermittelt die y-Position der Mitte der Zelle an Position (col, row)
		/// </summary>
		/// <param name="row">Zeile</param>
		/// <param name="col">Spalte</param>
		/// <returns>y-Position der Mitte der Zelle</returns>
		public int YClickPositionOfCell(int row, int col)
		{
			// Same midpoint rule for rows. Example: Top 20 and Bottom 45 give 20 + 25 / 2 = 32.
			RowInfo rowInfo = Rows[row];
			return rowInfo.Top + (rowInfo.Bottom - rowInfo.Top) / 2;
		}

		/// <summary>
		/// Returns the Tag of the focused row's node. It returns null when nothing has focus or
		/// when the node lookup throws.
		/// </summary>
		public object GetSelectedObject()
		{
			if (base.FocusCell == null)
				return null;

			try
			{
				Node rowNode = GetNode(base.FocusCell.Row);

				return rowNode.Tag;
			}
			catch (Exception)
			{
				return null;
			}
		}

		// Indicates if events are processed
		public override bool BlockParameterChangedEvent
		{
			get { return blockParameterChangedEvent; }
			set
			{
				// Clearing the flag runs ParametersChangedFinishedHandler once, so the view is
				// brought up to date in one pass after a blocked phase.
				// SetBlockParameterChangedEvent changes the flag without that pass.
				blockParameterChangedEvent = value;
				if (!value)
				{
					ParametersChangedFinishedHandler(null, null);
				}
			}
		}

		/// <summary>
		/// Setzt die BlockParameterChangedEvent. Ohne den BlockParameterChangedFinishedHandler auszuführen.
		/// </summary>
		/// <param name="val"></param>
		public void SetBlockParameterChangedEvent(bool val)
		{
			// Used where the caller has already rebuilt the rows itself, as cb_DropDownClosed
			// does.
			blockParameterChangedEvent = val;
		}

		public Addresses AddressCtrl
		{
			get{return addressCtrl;}
			set{addressCtrl = value;} 
		}

		public bool NewProject
		{
			get{ return newProject; }
			set{ newProject = value; } 
		}

		public Hashtable RemovedAssociations
		{
			get
			{ 
				// Created on first read, so callers can always add to it. Setting null makes the
				// next read create a fresh table.
				if (removedAssociations == null)
					removedAssociations = new Hashtable();
				return removedAssociations; 
			}
			set{ removedAssociations = value; } 
		}

		public bool IsSearchMode
		{
			get{ return isSearchMode; }
			set{ isSearchMode = value; }
		}

		public MainApplication MainApplication
		{
			get{ return mainApplication; }
			set{ mainApplication = value; }
		}

		/// <summary>
		/// Unlike RemovedAssociations, this table is not created on first read. CreateAssociation
		/// and the removal paths expect it to be assigned beforehand.
		/// </summary>
		public Hashtable NewAssociations
		{
			get{return newAssociations;}
			set{newAssociations = value;}
		}

		#region ProjectChanged
		public event System.EventHandler ProjectChanged;

		/// <summary>
		/// Raises ProjectChanged with a device, channel or null as sender. The event is invoked
		/// without a null check, so a subscriber must be attached before any call.
		/// </summary>
		private void OnProjectChanged(object sender, System.EventArgs e)
		{
			ProjectChanged(sender, e);
		}

		#endregion

		#region CreateDevice
		public event System.EventHandler CreateDevice;
		/// <summary>
		/// Raised by InsertNode with the device as sender just before the device's row is created,
		/// each time the tree is built.
		/// </summary>
		internal void OnCreateDevice(IDevice device, System.EventArgs e)
		{
			if (CreateDevice != null)
				CreateDevice(device, e);
		}

		#endregion

		#region Menüs InitComponent

		/// <summary>
		/// Builds four template menus: device (expand, collapse, reset), channel (copy settings
		/// from a sibling with or without associations, and reset), communication object (connect
		/// external, connect internal, settings) and association (delete, change address, send, set
		/// and clear group speaker). Popups show copies of these templates. Object and association
		/// texts are replaced from resources before each popup.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// contextMenuBaseFunctions
			//
			this.contextMenuBaseFunctions = new System.Windows.Forms.ContextMenu();
			this.menuItemBaseFunctionExpandAll = new System.Windows.Forms.MenuItem();
			this.menuItemBaseFunctionCollapseAll = new System.Windows.Forms.MenuItem();
			this.menuItemBaseFunctionResetAll = new System.Windows.Forms.MenuItem();
			this.contextMenuBaseFunctions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{
                                                                                                    this.menuItemBaseFunctionExpandAll,
                                                                                                    this.menuItemBaseFunctionCollapseAll,
                                                                                                    this.menuItemBaseFunctionResetAll});
			// 
			// contextMenuChannel
			// 
			this.contextMenuChannel = new System.Windows.Forms.ContextMenu();
			this.menuItemChannelAssumeParameterSettings = new System.Windows.Forms.MenuItem();
			this.menuItemChannelAssumeParameterAndAssociationSettings = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemChannelParametersReset = new System.Windows.Forms.MenuItem();
			this.contextMenuChannel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{
                                                                                               this.menuItemChannelAssumeParameterSettings,
                                                                                               this.menuItemChannelAssumeParameterAndAssociationSettings,
                                                                                               this.menuItem4,
                                                                                               this.menuItemChannelParametersReset});
			// 
			// contextMenuObject
			// 
			this.contextMenuObject = new System.Windows.Forms.ContextMenu();
			this.menuItemObjectConnectExternal = new System.Windows.Forms.MenuItem();
			this.menuItemObjectConnectInternal = new System.Windows.Forms.MenuItem();
			this.menuItemObjectSettings = new System.Windows.Forms.MenuItem();
			this.contextMenuObject.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{
                                                                                              this.menuItemObjectConnectExternal,
                                                                                              this.menuItemObjectConnectInternal,
                                                                                              this.menuItemObjectSettings});
			// 
			// contextMenuAssociation
			// 
			this.contextMenuAssociation = new System.Windows.Forms.ContextMenu();
			this.menuItemAssociationDeleteAssociation = new System.Windows.Forms.MenuItem();
			this.menuItemAssociationChangeAddress = new System.Windows.Forms.MenuItem();
			this.menuItemAssociationSetSendOption = new System.Windows.Forms.MenuItem();
			this.menuItemAssociationSetGroupSpeaker = new System.Windows.Forms.MenuItem();
			this.menuItemAssociationDeleteGroupSpeaker = new System.Windows.Forms.MenuItem();
			this.contextMenuAssociation.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{
                                                                                                   this.menuItemAssociationDeleteAssociation,
                                                                                                   this.menuItemAssociationChangeAddress,
                                                                                                   this.menuItemAssociationSetSendOption,
                                                                                                   this.menuItemAssociationSetGroupSpeaker,
                                                                                                   this.menuItemAssociationDeleteGroupSpeaker});
			this.contextMenuAssociation.Popup +=new EventHandler(contextMenuAssociation_Popup);
            
			// 
			// menuItemBaseFunctionExpandAll
			// 
			this.menuItemBaseFunctionExpandAll.Index = 0;
			this.menuItemBaseFunctionExpandAll.Text = "Grundfunktion ausklappen";
			this.menuItemBaseFunctionExpandAll.Click += new System.EventHandler(this.menuItemBaseFunctionExpandAll_Click);
			// 
			// menuItemBaseFunctionCollapseAll
			// 
			this.menuItemBaseFunctionCollapseAll.Index = 1;
			this.menuItemBaseFunctionCollapseAll.Text = "Grundfunktion einklappen";
			this.menuItemBaseFunctionCollapseAll.Click += new System.EventHandler(this.menuItemBaseFunctionCollapseAll_Click);
			// 
			// menuItemBaseFunctionResetAll
			// 
			this.menuItemBaseFunctionResetAll.Index = 2;
			this.menuItemBaseFunctionResetAll.Text = "Grundfunktion zurücksetzen";
			this.menuItemBaseFunctionResetAll.Click += new System.EventHandler(this.menuItemBaseFunctionResetAll_Click);
			this.menuItemBaseFunctionResetAll.Visible = true;

			// 
			// menuItemChannelAssumeParameterSettings
			// 
			this.menuItemChannelAssumeParameterSettings.Index = 0;
			this.menuItemChannelAssumeParameterSettings.Text = "Parametereinstellungen übernehmen von...";
			// 
			// menuItemChannelAssumeParameterAndAssociationSettings
			// 
			this.menuItemChannelAssumeParameterAndAssociationSettings.Index = 1;
			this.menuItemChannelAssumeParameterAndAssociationSettings.Text = "Parametereinstellungen/Zuweisungen übernehmen von...";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			this.menuItem4.Visible = true;
			// 
			// menuItemChannelParametersReset
			// 
			this.menuItemChannelParametersReset.Index = 3;
			this.menuItemChannelParametersReset.Text = "zurücksetzen";
			this.menuItemChannelParametersReset.Click += new System.EventHandler(this.menuItemChannelParametersReset_Click);
			this.menuItemChannelParametersReset.Visible = true;
			// 
			// menuItemObjectConnectExternal
			// 
			this.menuItemObjectConnectExternal.Index = 0;
			this.menuItemObjectConnectExternal.Text = "extern verbinden";
			this.menuItemObjectConnectExternal.Click += new System.EventHandler(this.menuItemObjectConnectExternal_Click);
			// 
			// menuItemObjectConnectInternal
			// 
			this.menuItemObjectConnectInternal.Index = 1;
			this.menuItemObjectConnectInternal.Text = "intern verbinden";
			this.menuItemObjectConnectInternal.Click += new System.EventHandler(this.menuItemObjectConnectInternal_Click);
			// 
			// menuItemObjectSettings
			// 
			this.menuItemObjectSettings.DefaultItem = true;
			this.menuItemObjectSettings.Index = 2;
			this.menuItemObjectSettings.Text = "Objekteinstellungen";
			this.menuItemObjectSettings.Click += new System.EventHandler(this.menuItemObjectSettings_Click);
			// 
			// menuItemAssociationDeleteAssociation
			// 
			this.menuItemAssociationDeleteAssociation.Index = 0;
			this.menuItemAssociationDeleteAssociation.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.menuItemAssociationDeleteAssociation.Text = "Adresse löschen";
			this.menuItemAssociationDeleteAssociation.Click += new System.EventHandler(this.menuItemAssociationDeleteAssociation_Click);
			// 
			// menuItemAssociationChangeAddress
			// 
			this.menuItemAssociationChangeAddress.DefaultItem = true;
			this.menuItemAssociationChangeAddress.Index = 1;
			this.menuItemAssociationChangeAddress.Text = "Adresse ändern";
			this.menuItemAssociationChangeAddress.Click += new System.EventHandler(this.menuItemAssociationChangeAddress_Click);
			// 
			// menuItemAssociationSetSendOption
			// 
			this.menuItemAssociationSetSendOption.Index = 2;
			this.menuItemAssociationSetSendOption.Text = "Adresse sendend setzen";
			this.menuItemAssociationSetSendOption.Click += new System.EventHandler(this.menuItemAssociationSetSendOption_Click);
			// 
			// menuItemAssociationSetGroupSpeaker
			// 
			this.menuItemAssociationSetGroupSpeaker.Index = 3;
			this.menuItemAssociationSetGroupSpeaker.Text = "Gruppensprecher setzen";
			this.menuItemAssociationSetGroupSpeaker.Click += new System.EventHandler(this.menuItemAssociationSetGroupSpeaker_Click);
			// 
			// menuItemAssociationDeleteGroupSpeaker
			// 
			this.menuItemAssociationDeleteGroupSpeaker.Index = 4;
			this.menuItemAssociationDeleteGroupSpeaker.Text = "Gruppensprecher löschen";
			this.menuItemAssociationDeleteGroupSpeaker.Click += new System.EventHandler(this.menuItemAssociationDeleteGroupSpeaker_Click);

			this.AllowDrop = true;
		}

		#endregion

		#region Fields
		/// <summary>
		/// Template menus and items. Only copies made with CloneMenu are shown, so the visibility
		/// and text changes made to these before a popup decide what the user sees.
		/// </summary>
		private ContextMenu contextMenuBaseFunctions;
		private MenuItem menuItemBaseFunctionExpandAll;
		private MenuItem menuItemBaseFunctionCollapseAll;
		private MenuItem menuItemBaseFunctionResetAll;

		private ContextMenu contextMenuChannel;
		private MenuItem menuItemChannelAssumeParameterSettings;
		private MenuItem menuItemChannelAssumeParameterAndAssociationSettings;
		private MenuItem menuItemChannelParametersReset;
		private MenuItem menuItem4;

		private ContextMenu contextMenuObject;
		private MenuItem menuItemObjectConnectExternal;
		private MenuItem menuItemObjectConnectInternal;
		private MenuItem menuItemObjectSettings;

		private ContextMenu contextMenuAssociation;
		private MenuItem menuItemAssociationChangeAddress;
		private MenuItem menuItemAssociationSetSendOption;
		private MenuItem menuItemAssociationDeleteAssociation;
		private MenuItem menuItemAssociationSetGroupSpeaker;
		private MenuItem menuItemAssociationDeleteGroupSpeaker;
		#endregion

		/// <summary>
		/// Indicates the device which function had been changed
		/// </summary>
		private IDevice changedDevice;

		/// <summary>
		/// ChangedDevice
		/// </summary>
		private IDevice ChangedDevice
		{
			get {return changedDevice;}
			set {changedDevice = value;}
		}

		/// <summary>
		/// Removes associations of the communication object and the corresponding action
		/// and the entries in the hash tables.
		/// </summary>
		/// <param name="obj"></param>
		public void RemoveAssociations(ICommunicationObject obj)
		{
			if (obj.Associations.Count == 0)
				return;

			// Iterates from the last association down, because each pass deletes the current one
			// from obj.Associations and lower indices must stay valid. Each removed link leaves
			// NewAssociations and, only under MainApplication.ETS, is recorded in
			// RemovedAssociations.
			for (int i=obj.Associations.Count; i>0; i--)
			{
				// Remove from collections, RoomView and hash table
				IAssociation association = obj.Associations.Item(i-1);
				if (NewAssociations.ContainsKey(association.ItemID))
				{
					NewAssociations.Remove(association.ItemID);
				}
				if (MainApplication == MainApplication.ETS)
				{
					if (!RemovedAssociations.ContainsKey(association.ItemID))
					{
						RemovedAssociations.Add(association.ItemID, association);
					}
				}
				IAction action = association.Action;

				// If the link is highlighted in search mode, the address control's search mode and
				// the action's mode are switched before the deletion. They are switched back after
				// it.
				bool obInSuchmodusReset= false;
                if (this.AddressCtrl.IsSearchMode)
                {
					if (((MELMENEX.pp.BLogic.Association)association).IsSelected)
					{
						this.AddressCtrl.ChangeSearchMode();
						AddressCtrl.ChangeActionsModus(action);
						obInSuchmodusReset= true;
					}
                }

				action.Associations.Delete(association);
				association.CommunicationObject.Associations.Delete(association);
				
				// In ETS mode, an external action with no links left gets its object type reset
				// from its subgroup. An internal action with no links left has its size recomputed
				// through SetNewObjectSize.
				if (MainApplication == MainApplication.ETS && action.Associations.Count == 0)
				{
					ChangeObjectType(action);
				}
				if (IsInternal(association.Action) && association.Action.Associations.Count == 0)
				{
					SetNewObjectSize(association.Action);
				}
                if (obInSuchmodusReset)
                {
					this.AddressCtrl.ChangeSearchMode();
					AddressCtrl.ChangeActionsModus(action);
                }
            }
        }

		/// <summary>
		/// Handler called by PP40 when attributes of a parameter are changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="description"></param>
		public bool ParametersChangedHandler(object sender, IDescription description)
		{
			// Parameter content changes release what the current value holds before anything else,
			// even while events are blocked. ptCUTouch_Icon values and user-defined bitmap images
			// drop one reference in the project's bitmap table, and UTF-8 texts leave the string
			// pool.
			if ((description.Data != null) && (description.Data is Parameter))
			{
				// Referenzzähler von CUTouch-Bitmaps verringern
                if (description.ChangeType == Description.ChangeType.ContentChanged)
                {
					IParameter parameter = (IParameter)description.Data;
					if (parameter.Type == ParamType.ptCUTouch_Icon)
					{
						InnerProject.RCPUserBitmaps.RemoveReference((int)parameter.Value);
					}
					if (parameter.Type == ParamType.ptImage)
					{
						if (((Parameter)parameter).SubType == ParameterSubType.pstUserDefinedBitmap)
						{
							InnerProject.RCPUserBitmaps.RemoveReference((int)((Parameter)parameter).ImageValue);
                        }
                    }
                    if ((parameter.Type == ParamType.ptUTF8_EditText)
                        || (parameter.Type == ParamType.ptUTF8_SelectableText)
                        || (parameter.Type == ParamType.ptUTF8_StaticText))
                    {
						ChangePool(parameter, ChangePoolType.delete);
                    }
				}
			}

			// While blocked, nothing further is recorded. The handler returns false on every path.
			if (BlockParameterChangedEvent) return false;

			// A channel whose content changed loses every association of its application's
			// communication objects.
			if ((description.Data != null) && (description.Data is Channel))
			{
				if (description.ChangeType == Description.ChangeType.ContentChanged)
				{
					foreach (ICommunicationObject communicationObject in ((IChannel)description.Data).Application.CommunicationObjects)
					{
						RemoveAssociations(communicationObject);
					}
				}
			}

			// Only the first change after a rebuild sets ChangedDevice, and parameter changes
			// never set it. ParametersChangedFinishedHandler later rebuilds that device's rows and
			// clears it.
			if ((ChangedDevice == null) && !(description.Data is Parameter))
			{
				if (description.Data is Channel)
					ChangedDevice = ((IChannel)description.Data).Device;
				else if (description.Data is CommunicationObject)
					ChangedDevice = ((ICommunicationObject)description.Data).Channel.Device;
			}
			return false;
		}

		/// <summary>
		/// Returns the node of the device and the parent device cell.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="deviceCell"></param>
		/// <returns></returns>
		private Node GetDeviceNode(int row, out SourceGrid2.Cells.Real.Cell deviceCell)
		{
			// Walks upward from row to the nearest row whose tag is a device. If no device row is
			// found at or above row, it returns null and sets the cell to null.
			for (int inspectedRow = row; inspectedRow >=0; inspectedRow--)
			{
				if (((Item)base[inspectedRow, TagCol].Tag).Tag is IDevice)
				{
					deviceCell = (SourceGrid2.Cells.Real.Cell)base[inspectedRow, TagCol];
					return GetNode(inspectedRow);
				}
			}
			deviceCell = null;
			return null;
		}

		/// <summary>
		/// Get the device which is active
		/// </summary>
		/// <returns></returns>
		public IDevice GetActiveDevice()
		{
			// With no selection, the first device is selected first, so Selection[0] below refers
			// to a real cell whenever the grid has rows.
			if ((base.Selection == null) || (base.Selection.Count == 0))
			{
				SelectFirstDevice();
			}
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)GetCell(base.Selection[0].Start);
			if (cell == null) return null;

			SourceGrid2.Cells.Real.Cell devicecell = null;
			// The device cell is the TagCol cell of the owning device row, and the Tag of its Item
			// is the device.
			GetDeviceNode(cell.Row, out devicecell);
			return (IDevice)((Item)devicecell.Tag).Tag;
		}

		/// <summary>
		/// Removes associations whose action size no longer fits the object, for the channel and,
		/// recursively, its sub-channels. For the numeric types listed, an action may be smaller
		/// than the object but not larger; every other type needs an exact match. Sizes are
		/// compared as unsigned, so an action size of -1 reads as 4294967295 and counts as larger.
		/// Associations are scanned last to first because DeleteAssociation removes them from the
		/// list being read.
		/// </summary>
		private void CompareType(IChannel channel)
		{
			try
			{
				IsCompareTypeFinished = false;
				foreach (IChannel currentChannel in ((Channel)channel).Channels)
				{
					CompareType(currentChannel);
				}
				foreach (ICommunicationObject communicationObject in channel.Application.CommunicationObjects)
				{
					for (int i=communicationObject.Associations.Count; i>0; i--)
					{
						IAssociation association = communicationObject.Associations.Item(i-1);
						if ((communicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.IntValue)
							|| (communicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.SignedByteValue)
							|| (communicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.UnsignedIntValue)
							|| (communicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.SignedIntValue)
							|| (communicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.RealValue)
							|| (communicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.PercentValue))
						{
							if ((uint)((Action)association.Action).ObjectSize > (uint)communicationObject.Size)
							{
								DeleteAssociation(association);
							}
						}
						else
						{
							if (communicationObject.Size != ((Action)association.Action).ObjectSize)
							{
								DeleteAssociation(association);
							}
						}
					}
				}
				IsCompareTypeFinished = true;
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		private bool IsCompareTypeFinished
		{
			get{return isCompareTypeFinished;}
			set{isCompareTypeFinished = value;}
		}

		/// <summary>
		/// Shows the device. All overhanging nodes are expanded.
		/// Returnvalue is the current state of the device node.
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public NodeState ShowActualDevice(int row)
		{
			// Rebuilds the device containing row if it is open. Collapsing and re-expanding
			// reloads all children from the model, then the object that was at row is selected
			// again by ItemID and the scroll position restored. ritem is read first because row
			// indices change during the rebuild. A collapsed device is left untouched.
			Item ritem = GetItem(row);
			Node devicenode = null;
			SourceGrid2.Cells.Real.Cell devicecell = null;

			devicenode = this.GetDeviceNode(row, out devicecell);
			if (devicenode.State == NodeState.Expanded)
			{
				Point oldPosition = this.CustomScrollPosition;
				CollapseNode(devicecell, false);
				int devRow = devicecell.Row;
				ExpandNode(ref devRow, devicecell);
				SelectObject(devicecell.Row, ritem.Level, ritem.Tag);
				this.CustomScrollPosition = oldPosition;
				return NodeState.Expanded;
			}
			return NodeState.Collapsed;
		}

		/// <summary>
		/// Handler called by PP40 when a round of parameter changes is finished. We use
		/// this event to update textes as one parameter change will affect other parameters
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="description"></param>
		public void ParametersChangedFinishedHandler(object sender, IDescription description)
		{
			// Nothing happens while events are blocked or when nothing is selected. The selected
			// row drives everything: a device or channel raises ProjectChanged with that object,
			// and any other row raises it with null.
			if (BlockParameterChangedEvent) return;
			if (base.Selection.Count == 0) return;

			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)GetCell(base.Selection[0].Start);
			Item item = GetItem(cell.Row);

			if ((item.Tag is IDevice) || (item.Tag is IChannel))
			{
				if (item.Tag is IChannel)
				{
					// With no recorded device change and no completed CompareType pass, the
					// selected channel's device is simply redisplayed.
					if ((ChangedDevice == null) && !IsCompareTypeFinished)
					{
						ShowActualDevice(cell.Row);
					}
					// Once a CompareType pass has completed, association sizes under the selected
					// channel are re-checked. If the device is then redisplayed while open, the
					// backing flag is cleared directly rather than through the setter, so this
					// handler does not run again.
					if (IsCompareTypeFinished)
					{
						int row = cell.Row;
						CompareType((IChannel)item.Tag);
						if ((ChangedDevice == null) 
							&& (ShowActualDevice(row) == NodeState.Expanded))
						{
							blockParameterChangedEvent = false;
						}
					}
				}
				OnProjectChanged(item.Tag, EventArgs.Empty);
			}
			else
			{
				OnProjectChanged(null, EventArgs.Empty);
			}

			// From here on, only the device recorded by ParametersChangedHandler is rebuilt, and
			// only when the selection lies inside it. Otherwise ChangedDevice stays set for a
			// later call.
			if (ChangedDevice == null) 
				return;

			SourceGrid2.Cells.Real.Cell deviceCell;
			Node deviceNode = GetDeviceNode(cell.Row, out deviceCell);
			IDevice itemDevice = (IDevice)deviceNode.Tag;

			if (!itemDevice.ItemID.Equals(ChangedDevice.ItemID)) 
				return;

			// Cleared before the rebuild. The rebuild keeps the scroll position and reselects the
			// previously selected object by ItemID.
			ChangedDevice = null;
			if (deviceNode.State == NodeState.Expanded)
			{
				Point oldPosition = this.CustomScrollPosition;
				CollapseNode(deviceCell, false);
				int row = deviceCell.Row;
				ExpandNode(ref row, deviceCell);
				SelectObject(deviceCell.Row, item.Level, item.Tag);
				this.CustomScrollPosition = oldPosition;
			}
		}

		#region Click

		/// <summary>
		/// Expand or collapse a node
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_Click(object sender, SourceGrid2.PositionEventArgs e)
		{
			// Reports the clicked row as the selection first, then toggles the node by the state
			// stored in the row's Node. Expanding in search mode recolors the new rows. Focus then
			// moves to the name cell right of the expander.
			Cursor.Current = Cursors.WaitCursor;
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)e.Cell;
			FunctionViewClick(cell);

			Node item = (Node)base[cell.Row, TagCol].Tag;
			switch (item.State)
			{
				case NodeState.Collapsed:
					cell.VisualModel = VisualModelNodeExpanded;
					int row = cell.Row;
					ExpandNode(ref row, cell);
					if (IsSearchMode)
						ViewSelectedItems(cell.Row, row);
					break;
				case NodeState.Expanded:
					cell.VisualModel = VisualModelNodeCollapsed;
					CollapseNode(cell, true);
					break;
				default:
					throw new InvalidOperationException("Unbekannter NodeState.");
			}
			base.SetFocusCell(base[cell.Row, cell.Column+1]);
		}

		/// <summary>
		/// Colors rows beginRow to endRow inclusive by each object's IsSelected flag. Devices,
		/// channels and communication objects are Nodes whose name sits one column right of Level.
		/// Associations are Items whose text is in the Level column itself.
		/// </summary>
		public void ViewSelectedItems(int beginRow, int endRow)
		{
			SourceGrid2.Cells.Real.Cell cell;
			Item item;
			object o;

			for (int row = beginRow; row <= endRow; row++)
			{
				item = GetItem(row);
				o = GetItem(row).Tag;

				if (o is Device)
				{
					cell = (SourceGrid2.Cells.Real.Cell)base[row, item.Level + 1];
					this.SetColor(cell, ((Device)o).IsSelected);
				}
				else if (o is Channel)
				{
					cell = (SourceGrid2.Cells.Real.Cell)base[row, item.Level + 1];
					this.SetColor(cell, ((Channel)o).IsSelected);
				}
				else if (o is CommunicationObject)
				{
					cell = (SourceGrid2.Cells.Real.Cell)base[row, item.Level + 1];
					this.SetColor(cell, ((CommunicationObject)o).IsSelected);
				}
				else if (o is MELMENEX.pp.BLogic.Association)
				{
					cell = (SourceGrid2.Cells.Real.Cell)base[row, item.Level];
					this.SetColor(cell, ((MELMENEX.pp.BLogic.Association)o).IsSelected);
				}
			}
		}

		/// <summary>
		/// A selected object turns light green only in search mode. Every other case gets the
		/// GetColor background, which also clears an earlier highlight.
		/// </summary>
		private void SetColor(SourceGrid2.Cells.Real.Cell cell, bool isSelected)
		{
			if (isSelected)
			{
				if (this.IsSearchMode)
				{
					cell.BackColor = Color.LightGreen;
				}
				else
					cell.BackColor = this.GetColor;
			}
			else
				cell.BackColor = this.GetColor;
		}

		/// <summary>
		/// Background for rows that SetColor does not highlight.
		/// </summary>
		public Color GetColor
		{
			get {return backColor;}
			set {backColor = value;}
		}
		#endregion

		#region SelectionChanged
		public event System.EventHandler SelectionChanged;
		/// <summary>
		/// The sender is the device, channel or null that the selection now refers to; nothing is
		/// raised without a subscriber.
		/// </summary>
		public void OnSelectionChanged(object o, System.EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(o, e);
		}

		/// <summary>
		/// Clears actualDevice so that FunctionViewClick reports row 0, the first top-level node,
		/// as a change, then selects and shows its node cell. An empty grid is left alone.
		/// </summary>
		public void SelectFirstDevice()
		{
			if (RowsCount == 0) return;
			actualDevice = null;
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[0, GetNode(0).Level];
			FunctionViewClick(cell);
			SelectCell(cell);
		}

		/// <summary>
		/// Turns a click on any cell of a row into a SelectionChanged event. A device or channel
		/// raises it only when it differs from the one last reported. Any other row clears both and
		/// raises the event with null every time.
		/// </summary>
		public void FunctionViewClick(SourceGrid2.Cells.Real.Cell cell)
		{
			Item item = GetItem(cell.Row);

			if (item.Tag is IDevice)
			{
				IDevice currentDevice = (IDevice)item.Tag;
				if ((actualDevice == null) || (!actualDevice.Equals(currentDevice)))
				{
					actualDevice = currentDevice;
					actualChannel = null;
					OnSelectionChanged(actualDevice, EventArgs.Empty);
				}
			}
			else if (item.Tag is IChannel)
			{
				IChannel currentChannel = (IChannel)item.Tag;
				if ((actualChannel == null) || (!actualChannel.Equals(currentChannel)))
				{
					actualDevice = null;
					actualChannel = (IChannel)item.Tag;
					OnSelectionChanged(actualChannel, EventArgs.Empty);
				}
			}
			else
			{
				actualDevice = null;
				actualChannel = null;
				OnSelectionChanged(null, EventArgs.Empty);
			}
		}

		private void FunctionView_Click(object sender, SourceGrid2.PositionEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)e.Cell;
			FunctionViewClick(cell);
		}
		#endregion
		#region FunctionView_DoubleClick
		/// <summary>
		/// Runs the default item of the context menu that matches the row's object type. Internal
		/// associations get no default action, in line with their hidden change-address item.
		/// </summary>
		private void FunctionView_DoubleClick(object sender, SourceGrid2.PositionEventArgs e)
		{
			Item item = GetItem(((SourceGrid2.Cells.Real.Cell)e.Cell).Row);

			if (item.Tag is IDevice)
			{
				StartDefaultAction(contextMenuBaseFunctions);
				return;
			}
			if (item.Tag is IChannel)
			{
				StartDefaultAction(contextMenuChannel);
				return;
			}
			if (item.Tag is ICommunicationObject)
			{
				StartDefaultAction(contextMenuObject);
				return;
			}
			if (item.Tag is IAssociation)
			{
				if (!IsInternal(((IAssociation)item.Tag).Action))
				{
					StartDefaultAction(contextMenuAssociation);
                }
            }
		}
		#endregion

		/// <summary>
		/// Returns the channel's siblings: the device's channel list for a top-level channel,
		/// otherwise the parent channel's sub-channels. Both the copy-settings submenus and
		/// DoTransferChannelSettings use it, so they see the same list.
		/// </summary>
		private IChannelsList GetChannelList(IChannel channel)
		{
            if (channel.Channel == null)
                return channel.Device.Channels;
            return ((Channel)channel.Channel).Channels;
		}

		public MediumType MediumType
		{
			get {return mediumType;}
			set {mediumType = value;}
		}

		/// <summary>
		/// Fills the grid's popup with copies of the template menu that matches the row's object,
		/// after adjusting the template. No menu is added when no cell has focus.
		/// </summary>
		private void baseFunctions_ContextMenuPopUp(object sender, SourceGrid2.PositionContextMenuEventArgs e)
		{
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)e.Cell;
			Item item = GetItem(cell.Row);

			if (base.FocusCell == null)
				return;
			if (item.Tag is IDevice)
			{
				foreach (MenuItem menuItem in contextMenuBaseFunctions.MenuItems)
				{
					e.ContextMenu.Add(menuItem.CloneMenu());
				}
			}
            else if (item.Tag is IChannel)
			{
				// Submenus are rebuilt on each popup from visible siblings other than this channel
				// whose application passes Utilities.CompareApplications. Newlines in names become
				// spaces, because DoTransferChannelSettings finds the source by comparing against
				// the same transformed name. Both copy items are disabled when no sibling
				// qualifies.
				menuItemChannelAssumeParameterSettings.MenuItems.Clear();
				menuItemChannelAssumeParameterAndAssociationSettings.MenuItems.Clear();
				IChannel channel = (IChannel) item.Tag;
				IChannelsList channelList = GetChannelList(channel);
				int i = 0;
				foreach(IChannel channelTemplate in channelList)
				{
					if (!channelTemplate.ItemID.Equals(channel.ItemID) && channelTemplate.Visible)
					{
                        if (Utilities.CompareApplications(channel.Applications, channelTemplate.Application))
                        {
							string channelTemplateName = channelTemplate.Name.Replace("\n", " ");
							menuItemChannelAssumeParameterSettings.MenuItems.
								Add(i, new MenuItem(channelTemplateName, new System.EventHandler(this.menuItemChannelAssumeParameterSettings_Click)));
							menuItemChannelAssumeParameterAndAssociationSettings.MenuItems.
								Add(i, new MenuItem(channelTemplateName, new System.EventHandler(this.menuItemChannelAssumeParameterAndAssociationSettings_Click)));
							i++;
                        }
                    }
                }
				if (menuItemChannelAssumeParameterSettings.MenuItems.Count == 0)
				{
					menuItemChannelAssumeParameterSettings.Enabled = false;
					menuItemChannelAssumeParameterAndAssociationSettings.Enabled = false;
                }
                else
                {
					menuItemChannelAssumeParameterSettings.Enabled = true;
					menuItemChannelAssumeParameterAndAssociationSettings.Enabled = true;
                }

				foreach (MenuItem menuItem in contextMenuChannel.MenuItems)
				{
					e.ContextMenu.Add(menuItem.CloneMenu());
				}
			}
            else if (item.Tag is ICommunicationObject)
			{
				// Item texts come from resources and depend on the main application. Any other
				// MainApplication value keeps the previous texts.
				switch (MainApplication)
                {
					case MainApplication.PP40x:
						menuItemObjectConnectExternal.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemObjectConnectExternalPP_#Mit Aktion verbinden");
						menuItemObjectConnectInternal.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemObjectConnectInternalPP_#Mit interner Aktion verbinden");
						break;
					case MainApplication.ETS:
						menuItemObjectConnectExternal.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemObjectConnectExternalETS_#Mit Gruppenadresse verbinden");
						menuItemObjectConnectInternal.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemObjectConnectInternalETS_#Mit interner Gruppenadresse verbinden");
						break;
				}
				menuItemObjectSettings.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemObjectSettings_#Objekteinstellungen");

				foreach (MenuItem menuItem in contextMenuObject.MenuItems)
				{
					e.ContextMenu.Add(menuItem.CloneMenu());
				}
			}
            else if (item.Tag is IAssociation)
            {
				// Under MainApplication.PP40x, internal actions hide the address-change and group
				// speaker items. External ones show them, and address change is enabled only when
				// the address control reports the external action as new.
				switch (MainApplication)
                {
					case MainApplication.PP40x:
						menuItemAssociationChangeAddress.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociatonChangeAddressPP_#Aktion ändern");
						menuItemAssociationSetSendOption.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationSetSendOptionPP_#Aktion sendend setzen");
                        if (IsInternal(((IAssociation)item.Tag).Action))
                        {
							this.menuItemAssociationChangeAddress.Visible = false;
							this.menuItemAssociationSetGroupSpeaker.Visible = false;
							this.menuItemAssociationSetGroupSpeaker.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationSetGroupSpeakerPP_#Gruppensprecher setzen");
							this.menuItemAssociationDeleteGroupSpeaker.Visible = false;
							this.menuItemAssociationDeleteGroupSpeaker.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationDeleteGroupSpeakerPP_#Gruppensprecher löschen");
							this.menuItemAssociationSetSendOption.Visible = true;
                        }
                        else
                        {
							this.menuItemAssociationChangeAddress.Visible = true;
							IAction action = AddressCtrl.GetExternalActionWithGroupAddress(((IAssociation)item.Tag).Action.GroupAddress);
							if (AddressCtrl.IsActionNew(action))
							{
								this.menuItemAssociationChangeAddress.Enabled = true;
                            }
                            else
                            {
								this.menuItemAssociationChangeAddress.Enabled = false;
                            }
							this.menuItemAssociationSetGroupSpeaker.Visible = true;
							this.menuItemAssociationSetGroupSpeaker.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationSetGroupSpeakerPP_#Gruppensprecher setzen");
							this.menuItemAssociationDeleteGroupSpeaker.Visible = true;
							this.menuItemAssociationDeleteGroupSpeaker.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationDeleteGroupSpeakerPP_#Gruppensprecher löschen");
							this.menuItemAssociationSetSendOption.Visible = true;
						}
						break;
					// Under MainApplication.ETS, the group speaker items appear only for
					// MediumType.PL and never for internal addresses. Address change is shown for
					// external addresses and enabled only when their subgroup is new. The send
					// item is visible in every case.
					case MainApplication.ETS:
						menuItemAssociationChangeAddress.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationChangeAddressETS_#Gruppenadresse ändern");
						menuItemAssociationSetSendOption.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationSetSendOptionETS_#Gruppenadresse sendend setzen");
						menuItemAssociationSetGroupSpeaker.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationSetGroupSpeakerPP_#Gruppensprecher setzen");
						menuItemAssociationDeleteGroupSpeaker.Text = ResourceFactory.RManager.GetString("gridFunction_menuItemAssociationDeleteGroupSpeakerPP_#Gruppensprecher löschen");
						if (this.MediumType == MediumType.PL)
						{
							this.menuItemAssociationSetGroupSpeaker.Visible = true;
							this.menuItemAssociationDeleteGroupSpeaker.Visible = true;
                        }
                        else
                        {
							this.menuItemAssociationSetGroupSpeaker.Visible = false;
							this.menuItemAssociationDeleteGroupSpeaker.Visible = false;
                        }
						if (!IsInternal(((IAssociation)item.Tag).Action))
						{
							this.menuItemAssociationChangeAddress.Visible = true;
							SubGroup subGroup = AddressCtrl.GetSubGroupForAction(((IAssociation)item.Tag).Action);
                            if (AddressCtrl.IsSubGroupNew(subGroup))
                            {
								menuItemAssociationChangeAddress.Enabled = true;
                            }
                            else
                            {
								menuItemAssociationChangeAddress.Enabled = false;
                            }
							this.menuItemAssociationSetSendOption.Visible = true;
						}
                        else
                        {
							this.menuItemAssociationSetGroupSpeaker.Visible = false;
							this.menuItemAssociationDeleteGroupSpeaker.Visible = false;
							this.menuItemAssociationChangeAddress.Visible = false;
							this.menuItemAssociationSetSendOption.Visible = true;
						}
						break;
                }

				foreach (MenuItem menuItem in contextMenuAssociation.MenuItems)
				{
					e.ContextMenu.Add(menuItem.CloneMenu());
				}
			}
		}

		#region SameChannel
		/// <summary>
		/// Both copy items pass the clicked submenu entry, whose Text names the sibling channel to
		/// copy from.
		/// </summary>
		private void menuItemChannelAssumeParameterSettings_Click(object sender, System.EventArgs e)
		{
			MenuItem menuItem = (MenuItem) sender;
			DoTransferChannelSettings(menuItem, false);
		}

		private void menuItemChannelAssumeParameterAndAssociationSettings_Click(object sender, System.EventArgs e)
		{
			MenuItem menuItem = (MenuItem) sender;
			DoTransferChannelSettings(menuItem, true);
		}

		/// <summary>
		/// The owning FunctionView, whose block flag DoTransferChannelSettings holds for the
		/// duration of a copy.
		/// </summary>
		public FunctionView FunctionView
		{
			get{return functionView;}
			set{functionView = value;}
		}

		/// <summary>
		/// maintains the menu channel assume parameter settings
		/// </summary>
		/// <param name="menuItem"></param>
		/// <param name="withObjects"></param>
		private void DoTransferChannelSettings(MenuItem menuItem, bool withObjects)
		{
			// Copies a sibling's application, parameters and object flags onto the focused
			// channel, and with withObjects also its associations. The FunctionView's block flag
			// is held during the copy, so single changes do not refresh the view and releasing it
			// refreshes once. The source is the first visible sibling whose newline-free name
			// equals the menu text. If none matches, the block is released and an exception
			// thrown.
			Cursor.Current = Cursors.WaitCursor;
			this.FunctionView.BlockParameterChangedEvent = true;
			int row = base.FocusCell.Row;
			Item item = GetItem(row);
			IChannel destinationChannel = (IChannel) item.Tag;
			IChannelsList channelList = GetChannelList(destinationChannel);
			IChannel sourceChannel = null;
			foreach(IChannel channelTemplate in channelList)
			{
				if (!channelTemplate.ItemID.Equals(destinationChannel.ItemID) && channelTemplate.Visible)
				{
					string channelTemplateName = channelTemplate.Name.Replace("\n", " ");
                    if (menuItem.Text.Equals(channelTemplateName))
                    {
						sourceChannel = channelTemplate;
						break;
                    }
				}
			}
            if (sourceChannel == null)
            {
				this.FunctionView.BlockParameterChangedEvent = false;
				throw new ApplicationException("Kanal-Vorlage nicht gefunden.");
			}
			// Strings of the old values leave the pool before the copy, and the new ones are added
			// after it, keeping the pool in step with the channel.
			RemovStringsFromPool(destinationChannel);
			Utilities.SetApplication(destinationChannel, sourceChannel);
			DoTransfer(destinationChannel, sourceChannel, withObjects);
			UpdateOptionEnumAfterAssumeParameter(destinationChannel, sourceChannel.Name);

			IChannelsList sourceChannels = ((Channel)sourceChannel).Channels;
			IChannelsList destinationChannels = ((Channel)destinationChannel).Channels;
			// Sub-channels are paired by index only when both channels have the same number of
			// them. Pairs for which SetApplication returns false are skipped.
			if (destinationChannels.Count == sourceChannels.Count)
			{
				for(int i=0; i<sourceChannels.Count; i++)
				{
					IChannel sourSubChannel = sourceChannels.Item(i);
					IChannel destSubChannel = destinationChannels.Item(i);
					if (destSubChannel != null)
					{
						if (Utilities.SetApplication(destSubChannel, sourSubChannel))
						{
							DoTransfer(destSubChannel, sourSubChannel, withObjects);
						}
					}
				}
			}
			AddStringsToPool(destinationChannel);
			this.FunctionView.BlockParameterChangedEvent = false;
			ApplicationSelectionChanged(destinationChannel);
            // Afterwards the view is rebuilt: the whole device in search mode, otherwise only the
            // channel node.
            if (AddressCtrl.IsSearchMode)
            {
				SourceGrid2.Cells.Real.Cell deviceNode;
				GetDeviceNode(row, out deviceNode);
				CollapseNode(deviceNode, false);
				int collapRow = deviceNode.Row;
				ExpandNode(ref collapRow, deviceNode);
				deviceNode.VisualModel = VisualModelNodeExpanded;
            }
            else
            {
				SourceGrid2.Cells.Real.Cell channelNode = (SourceGrid2.Cells.Real.Cell)base[row, item.Level];
				CollapseNode(channelNode, false);
				ExpandNode(ref row, channelNode);
				channelNode.VisualModel = VisualModelNodeExpanded;
			}
		}
		
		/// <summary>
		/// maintains the communication objects flags
		/// </summary>
		/// <param name="comList"></param>
		/// <param name="comListRef"></param>
		private void DoTransferObjectFlags(ICommunicationObjectsList comList, ICommunicationObjectsList comListRef)
		{
			// Copies six flags from each reference object to the object at the same index. The
			// count comes from the reference list, so both lists must match in order and length.
			int count = comListRef.Count;
			for (int i=0; i<count; i++)
			{
				ICommunicationObject comObj = comList.Item(i);
				ICommunicationObject comObjRef = comListRef.Item(i);
				comObj.Communication = comObjRef.Communication;
				comObj.Read = comObjRef.Read;
				comObj.CanReceive = comObjRef.CanReceive;
				comObj.StateRequest = comObjRef.StateRequest;
				comObj.CanSend = comObjRef.CanSend;
				comObj.Receive = comObjRef.Receive;
			}
		}

		/// <summary>
		/// maintains the channelName<-channelRefName
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="channelRef"></param>
		/// <param name="withObjects"></param>
		private void DoTransfer(IChannel channel, IChannel channelRef, bool withObjects)
		{
			// Parameters
			IParametersList paramList = channel.Application.Parameters;
			IParametersList paramListRef = channelRef.Application.Parameters;
			// Parameter values are copied from the reference list onto this channel's list by
			// Utilities.SetParameterValues.
			Utilities.SetParameterValues(paramList, paramListRef);

			// Communication objects
			ICommunicationObjectsList comObjList = channel.Application.CommunicationObjects;
			ICommunicationObjectsList comObjListRef = channelRef.Application.CommunicationObjects;
			int comObjCount = comObjListRef.Count;
			DoTransferObjectFlags(comObjList, comObjListRef);

			// Associations
			if (!withObjects) return;

			// With withObjects, each target object first loses all its associations, recorded like
			// any other removal. It then gets one new association per reference association, with
			// the same action and display order, so the order is reproduced without renumbering.
			for(int comObjIndex=0; comObjIndex<comObjCount; comObjIndex++)
			{
				// Disconnect current communication object
				ICommunicationObject comObj = comObjList.Item(comObjIndex);
				RemoveAssociations(comObj);
				IAssociations associations = comObjListRef.Item(comObjIndex).Associations;

				int associationCount = associations.Count;
				for (int assocIndex=0; assocIndex<associationCount; assocIndex++)
				{
					IAssociation association = associations.Item(assocIndex);
					IAssociation newAssociation = CreateAssociation(comObj, association.Action, 
						association.DisplayOrder);
					// In search mode, a new link to the address being searched is reported to the
					// address control. Under MainApplication.PP40x this goes by action, under
					// MainApplication.ETS by the matching subgroup from MainGroups.
					if (AddressCtrl.IsSearchMode)
					{
                        if (MainApplication == MainApplication.PP40x)
                        {
							if (AddressCtrl.TempAction != null)
							{
								if (AddressCtrl.TempAction.GroupAddress == newAssociation.Action.GroupAddress)
								{
									AddressCtrl.ChangeActionsModus(newAssociation.Action);
								}
							}
						}
                        else if (MainApplication == MainApplication.ETS)
                        {
							if ((AddressCtrl.TempSubGroup != null)
								&& (AddressCtrl.TempSubGroup.groupAddress == newAssociation.Action.GroupAddress))
							{
								if (mainGroups != null)
								{
									foreach (MainGroup mainGroup in mainGroups)
									{
										foreach (MiddleGroup middleGroup in mainGroup.middleGroups)
										{
											foreach (SubGroup subGroup in middleGroup.subGroups)
											{
												if (subGroup.groupAddress == newAssociation.Action.GroupAddress)
												{
													AddressCtrl.ChangeAddressesModus(subGroup);
												}
                                            }
                                        }
                                    }
                                }
                            }
                        }
					}
				}
			}
		}

		#endregion

		#region MenuItemBaseFunctionExpandAll_Click/MenuItemBaseFunctionCollapseAll_Click
		/// <summary>
		/// Collapsing first is needed because ExpandNode does nothing for an expanded node. The
		/// expand then runs with expandAllNodes set, opening every level below the focused device.
		/// </summary>
		private void menuItemBaseFunctionExpandAll_Click(object sender, System.EventArgs e)
		{
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base.FocusCell;
			if (cell == null)
				return;
			BaseFunctionCollapseAll(cell.Row);
			BaseFunctionExpandAll(cell.Row);
		}

		private void menuItemBaseFunctionCollapseAll_Click(object sender, System.EventArgs e)
		{
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base.FocusCell;
			if (cell == null)
				return;
			BaseFunctionCollapseAll(cell.Row);
		}

		/// <summary>
		/// Opens the settings dialog for the focused communication object. On OK the row's name
		/// cell gets a new visual model whose image matches the object's current send and receive
		/// flags.
		/// </summary>
		private void menuItemObjectSettings_Click(object sender, System.EventArgs e)
		{
			ObjectSettings objectSettings = new ObjectSettings();
			Node rowNode = GetNode(base.FocusCell.Row);
			ICommunicationObject comObj = (ICommunicationObject)rowNode.Tag;
			objectSettings.ComObject = comObj;
			if (objectSettings.ShowDialog() == DialogResult.OK)
			{
				base[base.FocusCell.Row, rowNode.Level + 1].VisualModel = GetVisualModel(comObj, GetImage(comObj));
            }
		}


		#endregion

		/// <summary>
		/// Expands the node at row together with every descendant, by setting expandAllNodes for
		/// the duration of the call.
		/// </summary>
		private void BaseFunctionExpandAll(int row)
		{
			expandAllNodes = true;
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[row, GetNode(row).Level];
			ExpandNode(ref row, cell);
			expandAllNodes = false;
		}

		/// <summary>
		/// Collapses the node at row through the base class, with byUser set to true.
		/// </summary>
		private void BaseFunctionCollapseAll(int row)
		{
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[row, GetNode(row).Level];
			CollapseNode(cell, true);
		}

		/// <summary>
		/// Opens every device completely. Everything is collapsed first so that each ExpandNode
		/// rebuilds from scratch. GetNextNode looks for the next top-level node after row, and
		/// because ExpandNode leaves row on the last inserted child, each search starts past the
		/// subtree just built.
		/// </summary>
		public void ExpandAll()
		{
			Cursor.Current = Cursors.WaitCursor;
			CollapseAll();
			expandAllNodes = true;
			SourceGrid2.Cells.Real.Cell cell = null;
			int row = -1;

			bool redraw = base.Redraw;
			try
			{
				base.Redraw = false;
				while (GetNextNode(row, ref cell, 0))
				{
					row = cell.Row;
					cell.VisualModel = this.VisualModelNodeExpanded;
					ExpandNode(ref row, cell);

					if (this.IsSearchMode)
						ViewSelectedItems(cell.Row, row);
				}
			}
			finally
			{
				base.Redraw = redraw;
				expandAllNodes = false;
			}
		}

		/// <summary>
		/// Collapses each top-level node in turn, then collapses every remembered state in Nodes,
		/// so a later rebuild reopens nothing.
		/// </summary>
		public void CollapseAll()
		{
			Cursor.Current = Cursors.WaitCursor;
			SourceGrid2.Cells.Real.Cell cell = null;
			int row = -1;

			bool redraw = base.Redraw;
			try
			{
				base.Redraw = false;
                while (this.GetNextNode(row, ref cell, 0))
                {
					row = cell.Row;
					this.BaseFunctionCollapseAll(row);
                }
			}
			finally
			{
				base.Redraw = redraw;
				this.Nodes.CollapseAll();
			}
		}

		/// <summary>
		/// Search for the next node at level level.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="cell"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		internal bool GetNextNode(int row, ref SourceGrid2.Cells.Real.Cell cell, int level)
		{
			// Sets cell to the cell in column level of the first Node at that level after row and
			// returns true. Start with row -1 to search from the top. Association rows are Items,
			// not Nodes, so they never match.
			int maxCounter = base.RowsCount;

			for (int i=row+1; i<maxCounter; i++)
			{
				Item item = GetItem(i);
				if ((item is Node) && (item.Level == level))
				{
					cell = (SourceGrid2.Cells.Real.Cell)base[i,level];
					return true;
				}
			}
			return false;
		}

		public int AddressLevel
		{
			get {return addressLevel;}
			set {addressLevel = value;}
		}

		public ArrayList MainGroups
		{
			get{return mainGroups;}
			set{mainGroups = value;}
		}

		public RoomView RV
		{
			get{return rv;}
			set{rv = value;}
		}

		/// <summary>
		/// Device whose first channel RemoveAssociationFromPP40 searches; it is also passed to the
		/// MainApplication.PP40x connect dialog.
		/// </summary>
		public IDevice Device
		{
			get{return device;}
			set{device = value;}
		}

		public IProject Project
		{
			get{return project;}
			set{project = value;}
		}

		public InternalAddresses InternalAddresses
		{
			get{return internalAddresses;}
			set{internalAddresses = value;}
		}

		/// <summary>
		/// Computes a new association's display order from the visible rows, so the object must be
		/// expanded first. From an object row it counts rows up to the next Node: object on 5,
		/// links on 6 and 7, node on 8 gives 3, which appends. With no node below it returns
		/// RowsCount - row, and an object on the last row gives 1. From an association row it gives
		/// that link's offset below its object: row 7 under row 5 gives 2, so the new link takes
		/// its place. Any other row throws.
		/// </summary>
		private int GetNextDisplayOrderForAssociation(int row)
		{
			object o = GetItem(row).Tag;
			if (o is ICommunicationObject)
			{
				if (row+1 < base.RowsCount)
				{
					int maxCounter = base.RowsCount;
					for (int i=row+1; i<maxCounter; i++)
					{
						Item item = GetItem(i);
						if (item is Node)
						{
							return (i-row);
						}
					}
					return base.RowsCount-row;
				}
				return 1;
			}
			else if (o is IAssociation)
			{
				int inspectedRow = row;
				GetCommunicationObject(ref inspectedRow);
				return row - inspectedRow;
			}
			Trace.WriteLine("Diese Funktion nur für Assoziationen verwenden.");
			throw new ApplicationException("Falscher Funktionsaufruf.");
		}

		/// <summary>
		/// Finds the project function named by the group address, or adds a plug-in function. Its
		/// Number is functions.Count read after AddNew, and DisplayOrder equals it; a count of 5
		/// gives 5 for both.
		/// </summary>
		private IFunction GetFunction(IRoom room, GroupAddress groupAddress)
		{
			IFunctions functions = room.Domain.Project.Functions;
			foreach (IFunction function in functions)
			{
				if (function.Name == groupAddress.FunctionName)
				{
					return function;
				}
			}
			int index;
			IFunction newFunction;
			functions.AddNew(out newFunction, out index);
			((Function)newFunction).PlugIn = true;
			newFunction.Name = groupAddress.FunctionName;
			newFunction.Number = functions.Count;
			newFunction.Central = false;
			newFunction.DisplayOrder = newFunction.Number;
			return newFunction;
		}

		/// <summary>
		/// Finds a project function with the same Number as the external one, or adds a plug-in
		/// copy of its name, number, central flag and display order.
		/// </summary>
		private IFunction GetFunction(IRoom room, IFunction externalFunction)
		{
			IFunctions functions = room.Domain.Project.Functions;
			foreach (IFunction function in functions)
			{
				if (function.Number == externalFunction.Number)
				{
					return function;
				}
			}
			int index;
			IFunction newFunction;
			functions.AddNew(out newFunction, out index);
			((Function)newFunction).PlugIn = true;
			newFunction.Name = externalFunction.Name;
			newFunction.Number = externalFunction.Number;
			newFunction.Central = externalFunction.Central;
			newFunction.DisplayOrder = externalFunction.DisplayOrder;
			return newFunction;
		}

		/// <summary>
		/// Returns the room's external action with the address's number, or creates a plug-in
		/// action from the address. Internal actions are skipped, so an internal address with the
		/// same number never matches. An existing action with ObjectType -1 is first given
		/// IntValue. A new action takes ExternalActionType only when the address's ObjectType is
		/// not -1. Its display order equals the address number.
		/// </summary>
		public IAction GetAction(IRoom room, GroupAddress groupAddress)
		{
			IActions actions = room.Actions;
			foreach (IAction action in actions)
			{
				if (IsInternal(action))
					continue;

				if (action.GroupAddress == groupAddress.Number)
				{
					if (action.ObjectType == -1)
					{
						((Action)action).SetTypeFromRCP(MELMENEX.pp.PDBEnums.ObjectType.IntValue);
					}
					return action;
				}
			}
			int index;
			IAction newAction;
			actions.AddNew(out newAction, out index);
			((Action)newAction).PlugIn = true;
			newAction.GroupAddress = groupAddress.Number;
			newAction.Name = groupAddress.Name;
			((Action)newAction).ExternalGroupAddressID = groupAddress.ExternalGroupAddressID;
			if (groupAddress.ObjectType != -1)
			{
				((Action)newAction).SetTypeFromRCP(groupAddress.ExternalActionType);
			}
			newAction.Central = groupAddress.Central;
			newAction.Message = 0;
			newAction.SignalTon = false;
			newAction.LockTimeEvent = false;
			// Merkmale dürfen bei den Aktionen NICHT gesetzt werden, da sonst das
			// red-Merkmal in der RCPData.dll falsch interpretiert wird.
			newAction.DisplayOrder = groupAddress.Number;
			return newAction;
		}

		/// <summary>
		/// Matches the room's external actions by group address, otherwise creates a plug-in copy
		/// of the external action that stores its ItemID as ExternalGroupAddressID.
		/// </summary>
		private IAction GetAction(IRoom room, IAction externalAction)
		{
			IActions actions = room.Actions;
			foreach (IAction action in actions)
			{
				if (IsInternal(action))
					continue;

				if (action.GroupAddress == externalAction.GroupAddress)
				{
					return action;
				}
			}
			int index;
			IAction newAction;
			actions.AddNew(out newAction, out index);
			((Action)newAction).PlugIn = true;
			newAction.GroupAddress = externalAction.GroupAddress;
			((Action)newAction).ExternalGroupAddressID = externalAction.ItemID;
			newAction.Name = externalAction.Name;
			newAction.ObjectType = externalAction.ObjectType;
			newAction.Central = externalAction.Central;
			newAction.Message = externalAction.Message;
			newAction.SignalTon = externalAction.SignalTon;
			newAction.LockTimeEvent = externalAction.LockTimeEvent;
			newAction.DisplayOrder = externalAction.DisplayOrder;
			return newAction;
		}

		/// <summary>
		/// Internal and external actions share the GroupAddress number space, so every action
		/// lookup filters with this flag first.
		/// </summary>
		private bool IsInternal(IAction a)
		{
			return ((Action)a).InternalAddress;
		}

		/// <summary>
		/// Matches only internal actions, by address. A new action gets the address and name and is
		/// marked internal.
		/// </summary>
		private IAction GetAction(IRoom room, InternalAddress internalAddress, ICommunicationObject communicationObject)
		{
			IActions actions = room.Actions;
			foreach (IAction action in actions)
			{
				if (IsInternal(action))
				{
					if (action.GroupAddress == internalAddress.Address)
					{
						return action;
					}
				}
			}
			int index;
			IAction newAction;
			actions.AddNew(out newAction, out index);
			((Action)newAction).PlugIn = true;
			newAction.GroupAddress = (int)internalAddress.Address;
			newAction.Name = internalAddress.Name;
			// Merkmale dürfen bei den Aktionen NICHT gesetzt werden, da sonst das
			// red-Merkmal in der RCPData.dll falsch interpretiert wird.
			// Größe und Merkmale werden bei den ActionInternal automatisch gesetzt.
			((Action)newAction).InternalAddress = true;
			return newAction;
		}

		/// <summary>
		/// Makes room for a newly placed association: every other association at or after its
		/// display order moves down by one. Example: orders 1, 2, 3 with a new one at 2 become 1,
		/// 3, 4 plus the new 2. A link placed at order 1 is also marked as sending.
		/// </summary>
		private void IncrementDisplayOrder(IAssociations associations, IAssociation association)
		{
			int displayOrder = association.DisplayOrder;
			// Update displayOrder of current Associations
			int associationsCount = associations.Count;
			for(int i=0; i<associationsCount; i++)
			{
				if (!associations.Item(i).ItemID.Equals(association.ItemID) &&
					(displayOrder <= associations.Item(i).DisplayOrder))
				{
					associations.Item(i).DisplayOrder = associations.Item(i).DisplayOrder + 1;
				}
			}
			if (displayOrder == 1)
			{
				association.Send = true;
			}
		}

		/// <summary>
		/// Erzeugt eine Assoziation.
		/// </summary>
		/// <param name="row">Zeile der Detailansicht</param>
		/// <param name="communicationObject"></param>
		/// <param name="groupAddress"></param>
		/// <returns></returns>
		private IAssociation CreateAssociation(int row, ICommunicationObject communicationObject,
			GroupAddress groupAddress)
		{
			// Create association
			IAssociation association;
			int index;
			IAssociations associations = communicationObject.Associations;
			// Adds a plug-in association to the object and links it to the room's action for the
			// address, creating that action if needed. The association is placed by visible row
			// order, the others are shifted, and the new one is recorded in NewAssociations.
			associations.AddNew(out association, out index);
			((MELMENEX.pp.BLogic.Association)association).PlugIn = true;
			IRoom room = communicationObject.Channel.Device.Room;

			association.DisplayOrder = GetNextDisplayOrderForAssociation(row);
			IAction action = GetAction(room, groupAddress);
			association.Action = action;
			association.CommunicationObject = communicationObject;
			communicationObject.Associations.Update(association);

			IncrementDisplayOrder(associations, association);
			NewAssociations.Add(association.ItemID, association);
			// SubGroup-Größe bestimmen
			groupAddress.subGroup.type = (short)((Action)association.Action).ObjectSize;
			// The address's subgroup type and external action type are written back from the
			// resolved action, so the address side carries the size and type actually used.
			groupAddress.ExternalActionType = (MELMENEX.pp.PDBEnums.ObjectType)association.Action.ObjectType;
			MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info RCPControls/GridFunctionView/CreateAssociation NewAssociation: Action(address={0}); Size={1}; Type={2}",
				action.GroupAddress.ToString(), groupAddress.subGroup.type.ToString(), groupAddress.ExternalActionType.ToString()));
			return association;
		}

		/// <summary>
		/// Erzeugt eine Assoziation.
		/// </summary>
		/// <param name="row">Zeile der Detailansicht</param>
		/// <param name="communicationObject"></param>
		/// <param name="externalAction"></param>
		/// <returns></returns>
		private IAssociation CreateAssociation(int row, ICommunicationObject communicationObject, IAction externalAction)
		{
			// Create association
			IAssociation association;
			int index;
			IAssociations associations = communicationObject.Associations;
			// Same steps for an external action. Afterwards the external action's ObjectType is
			// overwritten with the room action's type.
			associations.AddNew(out association, out index);
			((MELMENEX.pp.BLogic.Association)association).PlugIn = true;
			IRoom room = communicationObject.Channel.Device.Room;
			IAction action = GetAction(room, externalAction);
			association.DisplayOrder = GetNextDisplayOrderForAssociation(row);
			association.Action = action;
			association.CommunicationObject = communicationObject;
			communicationObject.Associations.Update(association);
			IncrementDisplayOrder(associations, association);

			NewAssociations.Add(association.ItemID, association);
			externalAction.ObjectType = association.Action.ObjectType;
			MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info RCPControls/GridFunctionView/CreateAssociation NewAssociation: Action(address={0}); Type={1}",
				action.GroupAddress.ToString(), externalAction.ObjectType.ToString()));
			return association;
		}

		/// <summary>
		/// Erzeugt eine Assoziation.
		/// </summary>
		/// <param name="communicationObject"></param>
		/// <param name="action"></param>
		/// <param name="displayOrder"></param>
		/// <returns></returns>
		private IAssociation CreateAssociation(ICommunicationObject communicationObject, IAction action, int displayOrder)
		{
			// Create association
			IAssociation association;
			int index;
			// Used when copying links between channels. The caller supplies the display order and
			// no other association is renumbered, because the whole list is recreated in source
			// order.
			communicationObject.Associations.AddNew(out association, out index);
			((MELMENEX.pp.BLogic.Association)association).PlugIn = true;
			IRoom room = communicationObject.Channel.Device.Room;
			association.DisplayOrder = displayOrder;
			association.Action = action;
			association.CommunicationObject = communicationObject;
			communicationObject.Associations.Update(association);
			NewAssociations.Add(association.ItemID, association);

			MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info RCPControls/GridFunctionView/CreateAssociation NewAssociation: Action(address={0}); Size={1}; Type={2}",
				action.GroupAddress.ToString(), communicationObject.Size.ToString(),
				communicationObject.Type.ToString()));
			return association;
		}

		/// <summary>
		/// Erzeugt eine Assoziation.
		/// </summary>
		/// <param name="row">Zeile der Detailansicht</param>
		/// <param name="communicationObject"></param>
		/// <param name="internalAddress"></param>
		/// <returns></returns>
		private IAssociation CreateAssociation(int row, ICommunicationObject communicationObject, InternalAddress internalAddress)
		{
			// Create association
			IAssociation association;
			int index;
			IAssociations associations = communicationObject.Associations;
			// Internal-address variant. After linking, internalAddress.SetType updates the address
			// from the action, and only then is the association stored.
			associations.AddNew(out association, out index);
			((MELMENEX.pp.BLogic.Association)association).PlugIn = true;
			IRoom room = communicationObject.Channel.Device.Room;
			IAction action = GetAction(room, internalAddress, communicationObject);
			association.DisplayOrder = GetNextDisplayOrderForAssociation(row);
			association.Action = action;
			association.CommunicationObject = communicationObject;
			IncrementDisplayOrder(associations, association);
			internalAddress.SetType(action);
			communicationObject.Associations.Update(association);
			NewAssociations.Add(association.ItemID, association);

			MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info RCPControls/GridFunctionView/CreateAssociation NewAssociation: InternalAddress(address={0}); Size={1}; Type={2}",
				action.GroupAddress.ToString(), communicationObject.Size.ToString(), 
				communicationObject.Type.ToString()));

			return association;
		}

		/// <summary>
		/// Wechsle die Adresse dieser Assoziation zu einer anderen GA aus den hinzugefügten Adressen.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemAssociationChangeAddress_Click(object sender, System.EventArgs e)
		{
			if (base.FocusCell == null)
				return;

			IAssociation association = (IAssociation)GetItem(base.FocusCell.Row).Tag;
			// The external address tree's selection is moved to the node for this association's
			// address so that ChangeExternalAddress works on it, then restored. If nothing was
			// selected, the first node is selected beforehand, so there is a selection to restore.
			TreeNode externalNode=null;
			switch (this.MainApplication)
			{
				case MainApplication.ETS:
					SubGroup subGroup = AddressCtrl.GetSubGroupForAction(association.Action);
					if (AddressCtrl.externalAddresses.SelectedNode == null)
					{
						AddressCtrl.externalAddresses.SelectedNode = AddressCtrl.externalAddresses.Nodes[0];
					}
					externalNode = AddressCtrl.externalAddresses.SelectedNode;
					AddressCtrl.externalAddresses.SelectedNode =
						AddressCtrl.FindNodeWithGroupAddress(subGroup.groupAddress);
					break;
				case MainApplication.PP40x:
					IAction action = AddressCtrl.GetExternalActionWithGroupAddress(association.Action.GroupAddress);
					if (AddressCtrl.externalAddresses.SelectedNode == null)
					{
						AddressCtrl.externalAddresses.SelectedNode = AddressCtrl.externalAddresses.Nodes[0];
					}
					externalNode = AddressCtrl.externalAddresses.SelectedNode;
					AddressCtrl.externalAddresses.SelectedNode =
						AddressCtrl.FindNodeWithGroupAddress(action.GroupAddress);
					break;
            }
			AddressCtrl.ChangeExternalAddress();
			AddressCtrl.externalAddresses.SelectedNode = externalNode;
		}

		/// <summary>
		/// Connects the current object with the selected group address
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemObjectConnectExternal_Click(object sender, System.EventArgs e)
		{
			if (base.FocusCell == null)
				return;

			// The focused row must be a communication object node. The dialog offers actions under
			// MainApplication.PP40x or group addresses under MainApplication.ETS. On OK with a
			// choice, DoConnect creates and displays the link at the focused row.
			ICommunicationObject communicationObject = (ICommunicationObject)GetNode(base.FocusCell.Row).Tag;

			ConnectObject connectObject = new ConnectObject();
			switch (MainApplication)
			{
				case MainApplication.PP40x:
					connectObject.DisplayActions(communicationObject, this.Device, 
						this.Project, this.AddressLevel, this.RV);
					connectObject.MainApplication = MainApplication.PP40x;
					if (connectObject.ShowDialog() == DialogResult.OK)
					{
						if (connectObject.Action != null)
						{
							int row = base.FocusCell.Row;
							DoConnect(row, communicationObject, connectObject.Action);
						}
					}
					break;
				case MainApplication.ETS:
					connectObject.DisplayGroupAddresses(communicationObject, 
						this.Project, this.MainGroups, this.AddressLevel, this.FunctionView);
					connectObject.MainApplication = MainApplication.ETS;
					if (connectObject.ShowDialog() == DialogResult.OK)
					{
						if (connectObject.GroupAddress != null)
						{
							int row = base.FocusCell.Row;
							DoConnect(row, communicationObject, connectObject.GroupAddress, this.MainGroups);
						}
					}
					break;
				default:
					throw new NotSupportedException("Unbekanntes Hauptprogramm.");
			}
		}

		/// <summary>
		/// Connects the current object with the selected internal group address
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemObjectConnectInternal_Click(object sender, System.EventArgs e)
		{
			if (base.FocusCell == null)
				return;

			ICommunicationObject communicationObject = (ICommunicationObject)GetNode(base.FocusCell.Row).Tag;

			ConnectObject connectObject = new ConnectObject();
			switch (MainApplication)
			{
				case MainApplication.PP40x:
					connectObject.MainApplication = MainApplication.PP40x;
					break;
				case MainApplication.ETS:
					connectObject.MainApplication = MainApplication.ETS;
					break;
				default:
					throw new NotSupportedException("Unbekanntes Hauptprogramm.");
			}
			connectObject.DisplayInternalAddresses(communicationObject, this.Project,
				this.InternalAddresses);
			if (connectObject.ShowDialog() == DialogResult.OK)
			{
				if (connectObject.InternalAddress != null)
				{
					int row = base.FocusCell.Row;
					// The object's node is expanded first so its existing links are rows and the
					// display order can be counted. An object that had no links gets Node_Click
					// now, because it is about to have one.
					Item item = ExpandNode(row);
					if (!HasNodeChildren(item.Tag))
					{
						SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[row, item.Level];
						SourceGrid2.BehaviorModels.CustomEvents customEvents = GetCustomEvents(cell);
						customEvents.Click +=new PositionEventHandler(Node_Click);
					}
					IAssociation association = CreateAssociation(row, 
						communicationObject,
						connectObject.InternalAddress);
					// The association is inserted on the row right after the object, one level
					// deeper.
					int level = GetItem(row).Level;
					row++;
					InsertItem(ref row, level+1, association, 
						GroupAddress.FormatInternalAddress(association.Action.Name,
						(uint)association.Action.GroupAddress), GetImage(association));
				}
			}
		}

		/// <summary>
		/// Looks up the internal address record for the action's address and lets it update its
		/// type from the action. It is called whenever an internal action loses a link.
		/// </summary>
		private void SetNewObjectSize(IAction action)
		{
			InternalAddress internalAddress = InternalAddresses.GetInternalAddress(action.GroupAddress);
			internalAddress.SetType(action);			
		}

		#region DeleteAssociation
		/// <summary>
		/// Deletes the focused association after a yes/no confirmation. The owning object's row is
		/// found before the deletion because the association row is removed afterwards. If the
		/// object then has no links, its node loses the expander picture and Node_Click.
		/// </summary>
		private void menuItemAssociationDeleteAssociation_Click(object sender, System.EventArgs e)
		{
			if (base.FocusCell == null)
				return;

            if (!(GetItem(base.FocusCell.Row).Tag is IAssociation))
                return;

            if (MessageBox.Show(ResourceFactory.RManager.GetString("general_#Wollen Sie wirklich die Assoziation löschen ?"),
                ResourceFactory.RManager.GetString("general_#Frage an den Benutzer"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			if (base.FocusCell == null)
				return;

			IAssociation association = (IAssociation)GetItem(base.FocusCell.Row).Tag;

			int inspectedRow = base.FocusCell.Row;
			ICommunicationObject communicationObject = GetCommunicationObject(ref inspectedRow);
			DeleteAssociation(association);
			if (((Action)association.Action).InternalAddress)
			{
				SetNewObjectSize(association.Action);
			}
			base.Rows.Remove(base.FocusCell.Row);
			if (!HasNodeChildren(communicationObject))
			{
				Node newNode = GetNode(inspectedRow);
				newNode.State = NodeState.Collapsed;
				SourceGrid2.Cells.Real.Cell newCell = (SourceGrid2.Cells.Real.Cell)base[inspectedRow, newNode.Level];
				newCell.VisualModel = VisualModelNeutral;
				SourceGrid2.BehaviorModels.CustomEvents customEvents = GetCustomEvents(newCell);
				customEvents.Click -=new PositionEventHandler(Node_Click);
				this.RefreshGridLayout();
			}
		}


		/// <summary>
		/// Removes one association from the model under both main applications, unlike
		/// RemoveAssociations, and always records it in RemovedAssociations. Search-mode state is
		/// switched around the deletion as in RemoveAssociations. Under MainApplication.PP40x,
		/// same-address links in the device's first channel are handled first. Internal links are
		/// found through their action in Room.Actions. External ones are deleted directly and then
		/// dropped from other room actions through DeleteFromCollectionOnly.
		/// </summary>
		public void DeleteAssociation(IAssociation a)
		{
			bool obInSuchmodusRest= false;
			if (this.AddressCtrl.IsSearchMode)
			{
				if (((MELMENEX.pp.BLogic.Association)a).IsSelected)
				{
					this.AddressCtrl.ChangeSearchMode();
					AddressCtrl.ChangeActionsModus(a.Action);
					obInSuchmodusRest = true;

				}
			}

			if (!RemovedAssociations.ContainsKey(a.ItemID))
			{
				RemovedAssociations.Add(a.ItemID, a);
			}
			if (NewAssociations.ContainsKey(a.ItemID))
			{
				NewAssociations.Remove(a.ItemID);
			}

			switch (this.MainApplication)
			{
				case MainApplication.PP40x:
					RemoveAssociationFromPP40(a);
					break;
				case MainApplication.ETS:
					break;
			}

			if (IsInternal(a.Action))
			{
				foreach(IAction action in this.Room.Actions)
				{
					if (a.Action.ItemID == action.ItemID)
					{
						foreach (IAssociation ass in action.Associations)
						{
							if (ass.ItemID == a.ItemID)
							{
								action.Associations.Delete(ass);
								ass.CommunicationObject.Associations.Delete(ass);
								if (((Action)ass.Action).InternalAddress)
								{
									SetNewObjectSize(ass.Action);
								}
                            }
                        }
                    }
                }
            }
            else
            {
				IAction action = a.Action;
				ICommunicationObject communicationObject = a.CommunicationObject;
				communicationObject.Associations.Delete(a);
				action.Associations.Delete(a);
				foreach (IAction currentAction in this.Room.Actions)
				{
					foreach (IAssociation ass in currentAction.Associations)
					{
						if (ass.ItemID == a.ItemID)
						{
							((Associations)currentAction.Associations).DeleteFromCollectionOnly(ass);
                        }
                    }
                }

				// Überprüft, ob aus den restlichen Assoziationen noch die Aktion im Unterprojekt gebraucht wird
				if ((this.MainApplication == MainApplication.ETS) && (action.Associations.Count == 0))
				{
					ChangeObjectType(action);
				}
			}
			if (obInSuchmodusRest)
			{
				this.AddressCtrl.ChangeSearchMode();
				AddressCtrl.ChangeActionsModus(a.Action);
			}

		}

		/// <summary>
		/// Resets an external action's type from its subgroup when that subgroup is linked to an
		/// external object. The subgroup's objectSize picks the type by the cases below: 0 gives
		/// BinaryValue and 14 gives ControlDim, while -1 and any unlisted size give IntValue.
		/// Internal actions and unlinked subgroups stay unchanged.
		/// </summary>
		private void ChangeObjectType(IAction action)
		{
			if (IsInternal(action))
				return;

			SubGroup subGroup = AddressCtrl.GetSubGroupForAction(action);
			if (subGroup != null && subGroup.linkToExternalObject)
			{
				MELMENEX.pp.PDBEnums.ObjectType newObjectType;
				switch (subGroup.objectSize)
				{
					case 10:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.LevelValue;
						break;
					case 0:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.BinaryValue;
						break;
					case -1:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.IntValue;
						break;
					case 3:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.NibbleValue;
						break;
					case 1:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.SByteValue;
						break;
					case 9:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.UInt32Value;
						break;
					case 8:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.FloatValue;
						break;
					case 7:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.Int32Value;
						break;
					case 14:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.ControlDim;
						break;
					default:
						newObjectType = MELMENEX.pp.PDBEnums.ObjectType.IntValue;
						break;
				}
				((Action)action).SetTypeFromRCP(newObjectType);
			}
		}
		#endregion

		/// <summary>
		/// Public entry to the row-based ExpandNode: a collapsed node at row is expanded and the
		/// layout refreshed, and other rows are left as they are.
		/// </summary>
		public void ExpandNodeFV(int row)
		{
			this.ExpandNode(row);
		}

		/// <summary>
		/// Acts only under MainApplication.PP40x. It searches the first channel of Device for
		/// external links with the same group address as association. When association is the only
		/// link on its action, the matching link is deleted and its action updated in its room. The
		/// inner loop stops at the first same-address link on each object either way.
		/// </summary>
		private void RemoveAssociationFromPP40(IAssociation association)
		{
			switch (this.MainApplication)
			{
				default:
				case MainApplication.ETS:
					break;
				case MainApplication.PP40x:
					foreach(ICommunicationObject com in Device.Channels.Item(0).Application.CommunicationObjects)
					{
						foreach (IAssociation ass in com.Associations)
						{
							if (!IsInternal(ass.Action))
							{
								// Gleiche GA
								if (ass.Action.GroupAddress == association.Action.GroupAddress)
								{
									if (association.Action.Associations.Count == 1)
									{
										IAction action = ass.Action;
										com.Associations.Delete(ass);
										// Die Aktionen auch aus der DB entfernen
										action.Room.Actions.Update(action);
									}
									break;
								}
							}
						}
					}
					break;
            }
		}
		
		/// <summary>
		/// Defaults on first read to the first room of the first domain of Project; the setter
		/// replaces it.
		/// </summary>
		public IRoom Room
		{
			get
			{
                if (room == null)
                {
					room = this.Project.Domains.Item(0).Rooms.Item(0);
				}
				return room;
			}
			set
			{
				room = value;
			}
		}

		/// <summary>
		/// Chooses the drop effect as the pointer moves. Hovering a collapsed node starts a
		/// 1.5-second timer whose tick opens it, and other rows stop the timer. When a neighboring
		/// row is out of view the grid scrolls and the effect is Scroll. Otherwise Link is offered
		/// only over an object or association row whose object accepts the dragged data according
		/// to CanConnect.
		/// </summary>
		private void GridFunctionView_DragOver(object sender, DragEventArgs e)
		{
			Point point = PointToClient(Control.MousePosition);
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)GetCell(
                PositionAtPoint(point));
			if (cell == null)
			{
				e.Effect = DragDropEffects.None;
				Trace.WriteLine("DragEnter: cell == null");
				return;
			}
			Item item = GetItem(cell.Row);
			if ((item is Node) && (((Node)item).State == NodeState.Collapsed))
			{
				if (timer == null)
				{
					timer = new System.Windows.Forms.Timer();
					timer.Interval = 1500;
					timer.Tick +=new EventHandler(time_Tick);
				}
				timer.Enabled = true;
			}
			else
			{
				if (timer != null)
					timer.Enabled = false;
			}
            if (this.DoScroll())
            {
				e.Effect = DragDropEffects.Scroll;
				return;
            }
            
			int inspectedRow = cell.Row;
			if ((item.Tag is ICommunicationObject) || (item.Tag is IAssociation))
			{
				if (CanConnect(e.Data, GetCommunicationObject(ref inspectedRow)))
				{
					e.Effect = DragDropEffects.Link;
					return;
				}
			}
			
			e.Effect = DragDropEffects.None;
			Trace.WriteLine("DragDropEffect None wegen:");
			Trace.WriteLine("Row: " + cell.Row.ToString());
			Trace.WriteLine(item.Tag.ToString());
		}

		/// <summary>
		/// Ermittelt, ob das Drag&Drop-Scrolling betätigt wird.
		/// </summary>
		/// <returns>Gibt true zurück, wenn gescrollt wird.</returns>
		private bool DoScroll()
		{
			// Die Mausposition ist auf der GridFunctionView abzüglich des Weges zur Zelle
			Point point = PointToClient(Control.MousePosition);
			// Scrolls one step when the row below, checked first, or the row above the pointer's
			// row is not visible. The first and last rows never trigger scrolling. Returns true
			// when a scroll was requested, whether or not ScrollToCell actually moved.
			SourceGrid2.Cells.ICell cell = this.GetCell(this.PositionAtPoint(point));
			if (cell == null)
			{
				return false;
			}
			if (cell.Row == RowsCount - 1 || cell.Row == 0)
			{
				return false;
			}
			SourceGrid2.Cells.Real.Cell cellBehind = (SourceGrid2.Cells.Real.Cell)this[cell.Row + 1, 0];
			if (this.IsCellVisible(cellBehind))
			{
				SourceGrid2.Cells.Real.Cell cellBefore = (SourceGrid2.Cells.Real.Cell)this[cell.Row - 1, 0];
				if (this.IsCellVisible(cellBefore))
				{
					return false;
				}
				else
				{
					this.ScrollToCell(cellBefore);
					return true;
				}
			}
			else
			{
				this.ScrollToCell(cellBehind);
				return true;
			}
		}

		/// <summary>
		/// Vervollständigt die Funktionalität von ShowCell von SG2, sodass nur soweit gescrollt wird
		/// bis cell zweitletzter Eintrag ist bzw. zweiter Eintrag.
		/// </summary>
		/// <param name="cell"></param>
		private void ScrollToCell(SourceGrid2.Cells.Real.Cell cell)
		{
			// Scrolls only when canDragScroll is set. It then clears the flag and starts a 300 ms
			// timer that sets it again, allowing one step per interval. The expand timer is
			// stopped in both cases, so a row passing under the pointer does not open.
			if (canDragScroll)
			{
				this.ShowCell(cell);
				this.canDragScroll = false;
				if (dragScrollTimer == null)
				{
					dragScrollTimer = new System.Windows.Forms.Timer();
					dragScrollTimer.Interval = 300;
					dragScrollTimer.Tick +=new EventHandler(dragScrollTimer_Tick);
				}
				dragScrollTimer.Enabled = true;
				if (timer != null)
					timer.Enabled = false;
			}
			else
			{
				if (timer != null)
					timer.Enabled = false;
			}
		}

		private void dragScrollTimer_Tick(object sender, EventArgs e)
		{
			this.canDragScroll = true;
			this.dragScrollTimer.Enabled = false;
		}

		/// <summary>
		/// Enables linking of associations
		/// </summary>
		/// <param name="dataObject"></param>
		/// <param name="communicationObject"></param>
		/// <returns></returns>
		private bool CanConnect(IDataObject dataObject, ICommunicationObject communicationObject)
		{
			// Data formats are the full type names of the dragged objects. An internal address is
			// accepted under both main applications. Otherwise MainApplication.PP40x expects an
			// action and MainApplication.ETS a group address, each checked by
			// GroupAddress.CanConnect against the room's actions and the target object. For a
			// group address, GetAction resolves the room action first and adds one to the room if
			// none exists.
			if (dataObject.GetDataPresent("MELMENEX.rcp.RCPData.InternalAddress"))
			{
				InternalAddress internalAddress = (InternalAddress)dataObject.GetData("MELMENEX.rcp.RCPData.InternalAddress");
				return GroupAddress.CanConnect(this.Room.Actions, internalAddress, communicationObject);
			}
			switch (MainApplication)
			{
				case MainApplication.PP40x:
					if (!dataObject.GetDataPresent("MELMENEX.pp.BLogic.Action"))
						return false;
					IAction action = (IAction)dataObject.GetData("MELMENEX.pp.BLogic.Action");
					return GroupAddress.CanConnect(this.Room.Actions, action, communicationObject);
				case MainApplication.ETS:
					if (!dataObject.GetDataPresent("MELMENEX.rcp.Controls.GroupAddress"))
						return false;
					GroupAddress groupAddress = (GroupAddress)dataObject.GetData("MELMENEX.rcp.Controls.GroupAddress");
					return GroupAddress.CanConnect(this.Room.Actions, groupAddress, communicationObject, 
						this.GetAction(this.Room, groupAddress));
				default:
					throw new ApplicationException("Unbekanntes Hauptprogramm.");
			}
		}

		/// <summary>
		/// After the hover delay, opens the collapsed node under the pointer if it has children and
		/// keeps the timer running. In every other case the timer stops.
		/// </summary>
		private void time_Tick(object sender, EventArgs e)
		{
			Point point = PointToClient(Control.MousePosition);
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)GetCell(
				  PositionAtPoint(point));
			if (cell == null)
			{
				timer.Enabled = false;
				return;
			}
			Item item = GetItem(cell.Row);
			if (item is Node)
			{
				if (((Node)item).State == NodeState.Collapsed)
				{
					if (HasNodeChildren(item.Tag))
					{
						int inspectedRow = cell.Row;
						SourceGrid2.Cells.Real.Cell newCell = (SourceGrid2.Cells.Real.Cell)base[inspectedRow, item.Level];
						this.ExpandNode(ref inspectedRow, newCell);
						newCell.VisualModel = VisualModelNodeExpanded;
						this.RefreshGridLayout();
						return;
					}
				}
			}
			timer.Enabled = false;
		}

		#region DragDrop

		/// <summary>
		/// Hover-expand timer (1500 ms) and drag-scroll throttle timer (300 ms), each created on
		/// first use.
		/// </summary>
		private Timer timer;
		private Timer dragScrollTimer;

		/// <summary>
		/// Connects the object under the pointer with the dropped data. GetCommunicationObject
		/// moves insertRow to the object's row, while currentRow, the row actually dropped on,
		/// decides where the link is placed. Internal addresses are checked first, as in
		/// CanConnect.
		/// </summary>
		private void GridFunctionView_DragDrop(object sender, DragEventArgs e)
		{
			if (timer != null)
				timer.Enabled = false;

			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)GetCell(
				PositionAtPoint(PointToClient(Control.MousePosition)));
			int currentRow = cell.Row;
			int insertRow = currentRow;
			ICommunicationObject communicationObject = GetCommunicationObject(ref insertRow);
			if (e.Data.GetDataPresent("MELMENEX.rcp.RCPData.InternalAddress"))
			{
				InternalAddress internalAddress = (InternalAddress)e.Data.GetData("MELMENEX.rcp.RCPData.InternalAddress");
				DoConnect(currentRow, communicationObject, internalAddress);
			}
			else
			{
				switch (MainApplication)
				{
					case MainApplication.PP40x:
						IAction action = (IAction)e.Data.GetData("MELMENEX.pp.BLogic.Action");
						DoConnect(currentRow, communicationObject, action);
						break;
					case MainApplication.ETS:
						GroupAddress gA = (GroupAddress)e.Data.GetData("MELMENEX.rcp.Controls.GroupAddress");
						DoConnect(currentRow, communicationObject, gA, this.MainGroups);
						break;
					default:
						throw new ApplicationException("Unbekanntes Hauptprogramm.");
				}
			}
		}

		/// <summary>
		/// For an object row, returns the object. For an association row, walks upward to the
		/// nearest object row, stores that row in row and returns its object. Any other row, or an
		/// association with no object above it, throws.
		/// </summary>
		public ICommunicationObject GetCommunicationObject(ref int row)
		{
			Item item = GetItem(row);
			if (item.Tag is ICommunicationObject)
			{
				return (ICommunicationObject)item.Tag;
			}
			if (item.Tag is IAssociation)
			{
				for (int i=row-1; i>=0; i--)
				{
					object o = GetItem(i).Tag;
					if (o is ICommunicationObject)
					{
						row = i;
						return (ICommunicationObject)o;
					}
				}
				throw new ApplicationException("Keinen Eintrag für das Kommunikationsobjekt gefunden.");
			}
			else
				throw new ApplicationException("Nicht erwarteter Typ.");
		}

		/// <summary>
		/// Expands the node at row if it is a collapsed Node, updating its picture and the layout.
		/// The row's Item is returned in every case, and callers use its Level to place new links.
		/// </summary>
		private Item ExpandNode(int row)
		{
			Item item = GetItem(row);
			if (item is Node)
			{
				if (((Node)item).State == NodeState.Collapsed)
				{
					SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[row, item.Level];
					ExpandNode(ref row, cell);
					cell.VisualModel = VisualModelNodeExpanded;
					RefreshGridLayout();
				}
			}
			return item;
		}

		/// <summary>
		/// Increments DisplayOrder of the association rows directly following row, stopping at the
		/// first row that is not an association.
		/// </summary>
		private void ChangeDisplayPositionsAfterRow(int row)
		{
			for (int i=row+1; i<base.RowsCount; i++)
			{
				object o = GetItem(i).Tag;
				if (!(o is IAssociation)) break;

				IAssociation a = (IAssociation)o;
				a.DisplayOrder++;
			}
		}

		#endregion

		#region Channel-Name-EnumUpdate
		/// <summary>
		/// After a settings copy, the channel is renamed only when the channel-name list has an
		/// entry for its text item.
		/// </summary>
		private void UpdateOptionEnumAfterAssumeParameter(IChannel channel, string newName)
		{
			if (InnerProject.ChannelNameList.HasChannelName(channel.ChannelTextItem))
			{
				ChangeChannelName(channel, newName);
			}
		}

		/// <summary>
		/// Renames the channel in its grid row first and then in the channel-name list.
		/// </summary>
		public void ChangeChannelName(IChannel channel, string newName)
		{
			this.ChangeChannelNameOhneEnumUpdate(channel, newName);
			this.UpdateOptionEnum(channel, newName);
        }

		/// <summary>
		/// A null newName falls back to the channel's current name. The list changes only if it has
		/// an entry for the channel's number.
		/// </summary>
		public void UpdateOptionEnum(IChannel channel, string newName)
		{
            if (channel != null)
            {
                if (newName == null)
                    newName = channel.Name;
                if (InnerProject.ChannelNameList.HasChannelWithIndex(channel.Number))
                    InnerProject.ChannelNameList.ChangeChannelName(channel.Number,
                        channel.ChannelTextItem, newName);
            }
        }

		/// <summary>
		/// Finds the channel's row under its device, which must be present, sets the new name on
		/// the model and shows channel.Name as read back from the model.
		/// </summary>
		public void ChangeChannelNameOhneEnumUpdate(IChannel channel, string newName)
		{
			int devRow = FindDevice(channel.Device);
			int channelRow = FindChannel(devRow, channel);
			Node channelNode = GetNode(channelRow);

			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[channelRow, channelNode.Level + 1];
			((Channel)channel).SetNewChannelName(newName);

			cell.Value = channel.Name;
		}

		/// <summary>
		/// After a reset, clears the custom name of the channel and, depth first, of its
		/// sub-channels, for each one that has an entry in the channel-name list.
		/// </summary>
		private void UpdateOptionEnumAfterReset(Channel channel)
		{
			if (channel.Channels.Count > 0)
			{
				if (channel.HasSubChannels)
				{
					foreach (Channel subChannel in channel.Channels)
					{
						UpdateOptionEnumAfterReset(subChannel);
					}
				}
			}
			if (InnerProject.ChannelNameList.HasChannelName(channel.ChannelTextItem))
			{
				channel.SetNewChannelName(null);
				InnerProject.ChannelNameList.ChangeChannelName(channel.ChannelTextItem, null);
			}
		}
		#endregion
		#region menuItemBaseFunctionResetAll_Click
		/// <summary>
		/// Resets the focused device after confirmation, including channel names. The device is
		/// then collapsed, fully expanded and collapsed again so its rows are rebuilt from the
		/// reset model, and the selection is reported again.
		/// </summary>
		private void menuItemBaseFunctionResetAll_Click(object sender, System.EventArgs e)
		{
			if (base.FocusCell == null)
				return;

            if (MessageBox.Show(ResourceFactory.RManager.GetString("gridFunction_ChannelReset_#Durch diese Funktion können eventuell vorhandene Verbindungen gelöscht werden. Möchten Sie trotzdem fortfahren?"),
                ResourceFactory.RManager.GetString("general_#Frage an den Benutzer"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			Item item = GetItem(base.FocusCell.Row);
			// Zurücksetzen des gesamten Geräts inkl. nametags
			IDevice device = (IDevice)item.Tag;
			ResetDevice(device);
			SourceGrid2.Cells.Real.Cell currentCell = (SourceGrid2.Cells.Real.Cell)base.FocusCell;
			if(currentCell == null)
				return;

			BaseFunctionCollapseAll(currentCell.Row);
			BaseFunctionExpandAll(currentCell.Row);
			BaseFunctionCollapseAll(currentCell.Row);
			FunctionViewClick(currentCell);
		}

		/// <summary>
		/// Pool strings and associations of each channel are removed before Device.Reset, while the
		/// old values still exist. Channel names are cleared after the reset.
		/// </summary>
		public void ResetDevice(IDevice dev)
		{
			foreach (IChannel c in dev.Channels)
			{
				RemovStringsFromPool(c);
				RemoveAssociationsFromChannel(c);
			}
			((Device)dev).Reset();
			foreach (IChannel c in dev.Channels)
			{
				UpdateOptionEnumAfterReset((Channel) c);
			}
		}
		#endregion
		#region RemoveAssociationsFromChannel
		/// <summary>
		/// For each object, association rows are removed from the grid and MainApplication.PP40x
		/// counterparts handled first, then RemoveAssociations deletes the model links.
		/// Sub-channels are processed recursively.
		/// </summary>
		public void RemoveAssociationsFromChannel(IChannel channel)
		{
			foreach (ICommunicationObject com in channel.Application.CommunicationObjects)
			{
				foreach (IAssociation ass in com.Associations)
				{
					RemoveAssociationsFromView(ass);
					RemoveAssociationFromPP40(ass);
				}
				RemoveAssociations(com);
			}
			if (((Channel)channel).Channels.Count > 0)
			{
				foreach (IChannel ch in ((Channel)channel).Channels)
				{
					if (((Channel)ch).HasSubChannels)
					{
						foreach (IChannel c in ((Channel)ch).Channels)
						{
							RemoveAssociationsFromChannel(c);
						}
					}
					RemoveAssociationsFromChannel(ch);
				}

			}
		}
		#endregion
		#region RemoveAssociations
		/// <summary>
		/// Removes the first grid row that shows this association, matched by ItemID; if no row
		/// matches, nothing changes.
		/// </summary>
		private void RemoveAssociationsFromView(IAssociation ass)
		{
			for (int i = 0; i < this.RowsCount; i++)
			{
				object key = this.GetItem(i).Tag;
				if ((key is IAssociation) && ass.ItemID == ((IAssociation) key).ItemID)
				{
					this.Rows.Remove(i);
					return;
				}			
			}
		}
		#endregion
		#region GetImage

		/// <summary>
		/// Group speaker takes precedence over internal, and internal takes precedence over the
		/// plain association image.
		/// </summary>
		private Image GetImage(IAssociation association)
		{
			if (association.GroupSpeaker)
				return this.ImageList.Images[9];
            if (((Action)association.Action).InternalAddress)
            {
				return this.ImageList.Images[10];
            }
            return this.ImageList.Images[8];
		}

		private Image GetImage(ICommunicationObject communicationObject)
		{
			// Picks one of four images from the object's CanReceive and CanSend flags.
			Image image;

			if (communicationObject.CanReceive && communicationObject.CanSend)
			{
				// bidirektional
				image = this.ImageList.Images[4];
			}
			else if (communicationObject.CanReceive && !communicationObject.CanSend)
			{
				// unidirektional
				image = this.ImageList.Images[5];
			}
			else if (!communicationObject.CanReceive && communicationObject.CanSend)
			{
				// unidirektional
				image = this.ImageList.Images[6];
			}
			else
			{
				// keines von beiden
				image = this.ImageList.Images[7];
			}
			return image;
		}

		/// <summary>
		/// Changes the image on the row's own visual model. Only that row is affected, because
		/// GetVisualModel gives rows other than devices and channels a model of their own.
		/// </summary>
		private void SetImage(int row, Image image)
		{
			SourceGrid2.Cells.Real.Cell c = (SourceGrid2.Cells.Real.Cell)base[row, GetItem(row).Level];
			((Common)c.VisualModel).Image = image;
		}

		/// <summary>
		/// Marks the focused link as sending, then collapses and re-expands the nearest node above
		/// it, so all links of that object are redrawn with current images.
		/// </summary>
		private void menuItemAssociationSetSendOption_Click(object sender, System.EventArgs e)
		{
            if (base.FocusCell == null)
                return;

			IAssociation ass = (IAssociation)GetItem(base.FocusCell.Row).Tag;
			ass.Send = true;
			SetImage(base.FocusCell.Row, GetImage(ass));
			SourceGrid2.Cells.Real.Cell cell = GetPreviewCell(base.FocusCell.Row);
			CollapseNode(cell,false);
			ExpandNode(cell.Row);
			this.RefreshGridLayout();
        }

		/// <summary>
		/// Returns the node cell of the nearest Node at or above row, stopping before row 0. If
		/// none is found, the row's own cell is returned.
		/// </summary>
		private SourceGrid2.Cells.Real.Cell GetPreviewCell(int row)
		{
			Item item;
			for (int i= row; i>0; i--)
			{
				item = GetItem(i);
				if (item is Node)
				{
					return (SourceGrid2.Cells.Real.Cell)base[i, item.Level];
				}
			}
			return (SourceGrid2.Cells.Real.Cell)base[row, GetItem(row).Level];
		}

		/// <summary>
		/// Marks the focused external link as group speaker and refreshes the image of every other
		/// row whose association uses the same action. Internal links are left unchanged.
		/// </summary>
		private void menuItemAssociationSetGroupSpeaker_Click(object sender, System.EventArgs e)
		{
            if (base.FocusCell == null)
                return;

			IAssociation association = (IAssociation)GetItem(base.FocusCell.Row).Tag;
            if (IsInternal(association.Action))
            {
				return;
            }
			association.GroupSpeaker=true;
			SetImage(base.FocusCell.Row, GetImage(association));
			foreach (IAssociation ass in association.Action.Associations)
			{
				for (int i=0; i<base.RowsCount; i++)
				{
					object o = GetItem(i).Tag;
					if (o is IAssociation)
					{
						if (((IAssociation)o).ItemID != association.ItemID)
						{
							if (((IAssociation)o).Action.ItemID == ass.Action.ItemID)
							{
								this.SetImage(i, GetImage((IAssociation)o));
							}
						}
					}
				}
			}
			this.RefreshGridLayout();
        }

		/// <summary>
		/// Clears the group speaker flag and refreshes the images of rows showing the action's
		/// other associations.
		/// </summary>
		private void menuItemAssociationDeleteGroupSpeaker_Click(object sender, System.EventArgs e)
		{
            if (base.FocusCell == null)
                return;

			IAssociation association = (IAssociation)GetItem(base.FocusCell.Row).Tag;
			association.GroupSpeaker=false;
			SetImage(base.FocusCell.Row, GetImage(association));
			foreach (IAssociation ass in association.Action.Associations)
			{
				for (int i=0; i<base.RowsCount; i++)
				{
					object o = GetItem(i).Tag;
					if (o is IAssociation)
					{
						if (((IAssociation)o).ItemID != association.ItemID)
						{
							if (((IAssociation)o).ItemID == ass.ItemID)
							{
								this.SetImage(i, GetImage((IAssociation)o));
							}
						}
					}
				}
			}
			this.RefreshGridLayout();
		}

		/// <summary>
		/// Resets the focused channel after confirmation: links and pool strings are removed first,
		/// then Channel.Reset runs and custom names are cleared. The device is rebuilt fully
		/// expanded, so the channel's row is searched again from the device row and reselected.
		/// actualChannel is cleared so that the selection event fires.
		/// </summary>
		private void menuItemChannelParametersReset_Click(object sender, System.EventArgs e)
		{
            if (MessageBox.Show(ResourceFactory.RManager.GetString("gridFunction_ChannelReset_#Durch diese Funktion können eventuell vorhandene Verbindungen gelöscht werden. Möchten Sie trotzdem fortfahren?"),
                ResourceFactory.RManager.GetString("general_#Frage an den Benutzer"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			    return;

			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base.FocusCell;
			int row = cell.Row;
			Item item = GetItem(row);
			IChannel channel = (IChannel)item.Tag;
			RemoveAssociationsFromChannel(channel);
			RemovStringsFromPool(channel);
			((Channel)channel).Reset();
			UpdateOptionEnumAfterReset((Channel)channel);
			BaseFunctionCollapseAll(row);
			Node deviceNode;
			SourceGrid2.Cells.Real.Cell deviceCell;
			deviceNode = GetDeviceNode(row, out deviceCell);
			BaseFunctionCollapseAll(deviceCell.Row);
			BaseFunctionExpandAll(deviceCell.Row);
			this.actualChannel = null;
			row = FindChannel(deviceCell.Row, channel);
			cell = (SourceGrid2.Cells.Real.Cell)base[row, GetNode(row).Level];
			FunctionViewClick(cell);
			SelectCell(cell);
		}

		/// <summary>
		/// Reads the group speaker flag of the association on row; a null Tag gives false.
		/// </summary>
		private bool GroupSpeaker(int row)
		{
			IAssociation association = (IAssociation)GetItem(row).Tag;
			if (association == null)
				return false;
			return association.GroupSpeaker;
		}
		#endregion
		#region DoConnect
		// verbindet vom Kommunikationsobjekt aus (row)
		private void DoConnect(int row, ICommunicationObject communicationObject, IAction action)
		{
			// Links the object with an external action and shows the link. inspectedRow becomes
			// the object's row, which is expanded so existing links are visible rows, and
			// CreateAssociation counts from row, the row dropped on. The new row goes at the
			// object's row plus the display order: object on 5 with order 3 puts it on 8, one
			// column right of the object's node.
			int inspectedRow = row;
			GetCommunicationObject(ref inspectedRow);
			Item item = ExpandNode(inspectedRow);
			if (!HasNodeChildren(item.Tag))
			{
				SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[inspectedRow, item.Level];
				SourceGrid2.BehaviorModels.CustomEvents customEvents = GetCustomEvents(cell);
				customEvents.Click +=new PositionEventHandler(Node_Click);
			}
			IAssociation association = CreateAssociation(row, communicationObject,
				action);
			// Anzeigen
			Image image = this.ImageList.Images[8];
			int associationRow = inspectedRow + association.DisplayOrder;
			int col;
			if (item is Node)
			{
				col = item.Level + 1;
			}
			else
			{
				col = item.Level;
			}
			InsertItem(ref associationRow, col, association,
				GroupAddress.FormatAddress(association.Action.Name,
				association.Action.GroupAddress, AddressLevel), image);
			if (AddressCtrl.IsSearchMode)
			{
				if (AddressCtrl.TempAction != null)
				{
					if (AddressCtrl.TempAction.GroupAddress == association.Action.GroupAddress)
					{
						AddressCtrl.ChangeActionsModus(association.Action);
					}
				}
			}
			// Reports the change for the last selected channel, or otherwise for the device of the
			// current selection.
			OnProjectChanged((actualChannel == null ? (object)GetActiveDevice() : (object)actualChannel), 
				EventArgs.Empty);
		}
		/// <summary>
		/// Group-address variant of the action overload. In search mode, the matching subgroup from
		/// outerGroups is reported to the address control.
		/// </summary>
		private void DoConnect(int row, ICommunicationObject communicationObject, GroupAddress groupAddress, 
			ArrayList outerGroups)
		{
			int inspectedRow = row;
			GetCommunicationObject(ref inspectedRow);
			Item item = ExpandNode(inspectedRow);
			if (!HasNodeChildren(item.Tag))
			{
				SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[inspectedRow, item.Level];
				SourceGrid2.BehaviorModels.CustomEvents customEvents = GetCustomEvents(cell);
				customEvents.Click +=new PositionEventHandler(Node_Click);
			}
			IAssociation association = CreateAssociation(row, communicationObject, 
				groupAddress);
			// Anzeigen
			Image image = this.ImageList.Images[8];
			int associationRow = inspectedRow + association.DisplayOrder;
			int col;
			if (item is Node)
			{
				col = item.Level + 1;
			}
			else
			{
				col = item.Level;
			}
			InsertItem(ref associationRow, col, association,
				GroupAddress.FormatAddress(association.Action.Name,
				association.Action.GroupAddress, AddressLevel), image);
			if (AddressCtrl.IsSearchMode)
			{
				if (AddressCtrl.TempSubGroup != null)
				{
					if (AddressCtrl.TempSubGroup.groupAddress == association.Action.GroupAddress)
					{
						if (outerGroups != null)
						{
							foreach (MainGroup mainGroup in outerGroups)
							{
								foreach (MiddleGroup middleGroup in mainGroup.middleGroups)
								{
									foreach (SubGroup subGroup in middleGroup.subGroups)
									{
										if (subGroup.groupAddress == association.Action.GroupAddress)
										{
											AddressCtrl.ChangeAddressesModus(subGroup);
										}
									}
								}
							}
						}
					}
				}
			}
			OnProjectChanged((actualChannel == null ? (object)GetActiveDevice() : (object)actualChannel), 
				EventArgs.Empty);
		}
		/// <summary>
		/// Internal-address variant. The row's image comes from GetImage, so it shows the internal
		/// picture.
		/// </summary>
		private void DoConnect(int row, ICommunicationObject communicationObject, InternalAddress internalAddress)
		{
			int inspectedRow = row;
			GetCommunicationObject(ref inspectedRow);
			Item item = ExpandNode(inspectedRow);
			if (!HasNodeChildren(item.Tag))
			{
				SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[inspectedRow, item.Level];
				SourceGrid2.BehaviorModels.CustomEvents customEvents = GetCustomEvents(cell);
				customEvents.Click +=new PositionEventHandler(Node_Click);
			}
			IAssociation association = CreateAssociation(row, communicationObject,
				internalAddress);
			// Anzeigen
			int associationRow = inspectedRow + association.DisplayOrder;
			int col;
			if (item is Node)
			{
				col = item.Level + 1;
			}
			else
			{
				col = item.Level;
			}
			InsertItem(ref associationRow, col, association,
				GroupAddress.FormatInternalAddress(association.Action.Name,
				(uint)association.Action.GroupAddress), GetImage(association));
			if (AddressCtrl.IsSearchMode)
			{
				if (AddressCtrl.TempAction != null)
				{
					if (AddressCtrl.TempAction.GroupAddress == association.Action.GroupAddress)
					{
						AddressCtrl.ChangeActionsModus(association.Action);
					}
				}
			}
			OnProjectChanged((actualChannel == null ? (object)GetActiveDevice() : (object)actualChannel), 
				EventArgs.Empty);
		}
		#endregion

		#region Select
		/// <summary>
		/// Selects the name cell of the first row at or after startRow whose object has the same
		/// ItemID. After the first row, rows shallower than level are skipped. Nothing is selected
		/// when no row matches.
		/// </summary>
		public void SelectObject(int startRow, int level, object objectToSelect)
		{
			Guid guid = GetItemID(objectToSelect);
			// Alle Items durchsuchen, auf der gleichen Ebene beenden
			for (int i=startRow; i<base.RowsCount; i++)
			{
				Item ritem = GetItem(i);
				if ((i > startRow) && (level > ritem.Level))
				{
					continue;
				}
				if (guid.Equals(GetItemID(ritem.Tag)))
				{
					base[i, ritem.Level + 1].Select = true;
					return;
				}
			}
		}

		/// <summary>
		/// Anything that is not a device is treated as a channel.
		/// </summary>
		public void SelectObject(object objectToSelect)
		{
			if (objectToSelect is IDevice)
			{
				SelectDevice((IDevice)objectToSelect);
			}
			else
			{
				SelectChannel((IChannel)objectToSelect);
			}
		}

		/// <summary>
		/// Resets the scroll offset to the origin before showing the cell, then selects and focuses
		/// it.
		/// </summary>
		private void SelectCell(SourceGrid2.Cells.Real.Cell cell)
		{
			// Scrolling-Fix
			this.CustomScrollPosition = new Point(0);
			base.ShowCell(cell);
			cell.Select = true;
			cell.Focus();
		}

		/// <summary>
		/// Selects the device's name cell, then scrolls to the last row and, if that hid the
		/// device, back to it. SelectionChanged is raised for the device.
		/// </summary>
		private void SelectDevice(IDevice device)
		{
			int rowFunction = FindDevice(device);
			SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[rowFunction, GetItem(rowFunction).Level+1];
			SelectCell(cell);

			// ggf. scrollen
			SourceGrid2.Cells.Real.Cell lastCell = null;
			lastCell = (SourceGrid2.Cells.Real.Cell)GetCell(base.RowsCount-1, 0);
			base.ShowCell(lastCell);
			if (!base.IsCellVisible(cell))
			{
				base.ShowCell(cell);
			}
			OnSelectionChanged(device, EventArgs.Empty);
		}

		/// <summary>
		/// Opens the device and, for a sub-channel, its parent channel if they are collapsed. It
		/// then selects the channel's name cell and refreshes through ApplicationSelectionChanged,
		/// which raises SelectionChanged for the channel.
		/// </summary>
		private void SelectChannel(IChannel channel)
		{
			//Gerät
			int rowDevice = FindDevice(channel.Device);
			Node deviceNode = GetNode(rowDevice);
			if (deviceNode.State == NodeState.Collapsed)
			{
				int row = rowDevice;
				SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[rowDevice, deviceNode.Level];
				cell.VisualModel = VisualModelNodeExpanded;
				ExpandNode(ref row, cell);
			}
            //Kanal
            if (channel.Channel != null)
            {
				int parentRow = FindChannel(rowDevice, channel.Channel);
				Node channelNode = GetNode(parentRow);
				if (channelNode.State == NodeState.Collapsed)
				{
					int row = parentRow;
					SourceGrid2.Cells.Real.Cell cell = (SourceGrid2.Cells.Real.Cell)base[parentRow, channelNode.Level];
					cell.VisualModel = VisualModelNodeExpanded;
					ExpandNode(ref row, cell);
				}
            }
            // Anwendung
            int rowChannel = FindChannel(rowDevice, channel);
			SourceGrid2.Cells.Real.Cell channelcell = (SourceGrid2.Cells.Real.Cell)base[rowChannel, GetItem(rowChannel).Level+1];
			SelectCell(channelcell);
			// Funktionsänderung anzeigen
			ApplicationSelectionChanged(channel);
		}
		#endregion

		#region HIDE-Device/Channel
		/// <summary>
		/// Hides or shows a device row by setting its height to 0 or 20. Before hiding, the rows
		/// from the device to deviceNext, or to the end, are checked: if any TagCol cell in that
		/// range is selected, a message is shown and false returned. Hiding collapses an open
		/// device and paints its text in the background color. Showing restores black text.
		/// </summary>
		public bool HideDevice(IDevice deviceSelected, IDevice deviceNext, bool hide)
		{
			int rowStart = FindDevice(deviceSelected);
			int rowEnd = base.RowsCount;
			if (deviceNext != null)
			{
				rowEnd = FindDevice(deviceNext);
			}

			SourceGrid2.Cells.Real.Cell deviceCell = (SourceGrid2.Cells.Real.Cell)base[rowStart,
				GetItem(rowStart).Level+1];
			deviceCell.ForeColor = deviceCell.BackColor;

			if (hide)
			{
				// Überprüfung, ob ein Kind des zu versteckenden Geräts ausgewählt ist
				SourceGrid2.Cells.Real.Cell cell = null;
				for (int c=rowStart; c<rowEnd; c++)
				{
					cell = (SourceGrid2.Cells.Real.Cell)base[c, TagCol];
					if (cell.Select == true)
					{
						string text = ResourceFactory.RManager.GetString("msgBoxFunctionView_#Die Funktion '%s' ist gerade ausgewählt und kann nicht ausgeblendet werden.");
						text = text.Replace("%s", deviceSelected.TextItem);
						MessageBox.Show(text);
						deviceCell.ForeColor = Color.Black;
						return false;
					}
				}

				// Gerät schließen
				cell = (SourceGrid2.Cells.Real.Cell)base[rowStart, TagCol];
				if (((Node)GetItem(cell.Row)).State == NodeState.Expanded)
				{
					if (base.Selection.Count > 0)
					{
						Item item = GetItem(((SourceGrid2.Cells.Real.Cell)GetCell(base.Selection[0].Start)).Row);
					}
					CollapseNode(cell, true);
				}
				base.Rows[rowStart].Height = 0;
				deviceCell.ForeColor = deviceCell.BackColor;
			}
			else
			{
				base.Rows[rowStart].Height = 20;
				deviceCell.ForeColor = Color.Black;
			}
			return true;
		}

		/// <summary>
		/// Findet die Device-ItemID im Gridview
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		private int FindDevice(IDevice device)
		{
			// Linear search by ItemID; a device without a row throws.
			for (int i=0; i<base.RowsCount; i++)
			{
				object o = GetItem(i).Tag;
				if (o is IDevice)
				{
					IDevice d = (IDevice)o;
					if (d.ItemID.Equals(device.ItemID))
					{
						return i;
					}
				}
			}
			throw new ApplicationException("Gerät nicht gefunden.");
		}

		/// <summary>
		/// Findet die Channel-ItemID im Gridview
		/// </summary>
		/// <param name="startRow"></param>
		/// <param name="channel"></param>
		/// <returns></returns>
		private int FindChannel(int startRow, IChannel channel)
		{
			// Searches from startRow, usually the device row, so only rows from there on are
			// considered. The first match wins, and a channel without a row throws.
			for (int i=startRow; i<base.RowsCount; i++)
			{
				object o = GetItem(i).Tag;
				if (o is IChannel)
				{
					IChannel c = (IChannel)o;
					if (c.ItemID.Equals(channel.ItemID))
					{
						return i;
					}
				}
			}
			throw new ApplicationException("Kanal nicht gefunden.");
		}
		#endregion

		/// <summary>
		/// Detaches the cancel and finished callbacks from the database hooked by Devices.
		/// </summary>
		public void Close()
		{
            if (database != null)
            {
				database.OnClientCancel -= new ClientCancelDelegate(ParametersChangedHandler);
				database.OnFinished -= new ParametersChangedFinishedDelegate(ParametersChangedFinishedHandler);
			}
		}

		#region HeaderSplitter
		/// <summary>
		/// Oberer Grid
		/// </summary>
		private System.Windows.Forms.Splitter splitter;

		/// <summary>
		/// Oberer Grid
		/// </summary>
		public System.Windows.Forms.Splitter HeaderColumnSplitter
		{
			get{return splitter;}
			set{splitter = value;}
		}

		/// <summary>
		/// After normal painting, draws a dotted vertical line at the splitter's left edge over the
		/// full client height.
		/// </summary>
		protected override void PanelPaint(GridSubPanel panel, System.Windows.Forms.PaintEventArgs e)
		{
			if (panel == null)
				return;

			base.PanelPaint (panel, e);
			Rectangle rect = this.ClientRectangle;

			using (Pen pen = new Pen(Color.Black))
			{
				pen.Color = Color.Black;
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				e.Graphics.DrawLine(pen, splitter.Left, rect.Top, splitter.Left, rect.Bottom);
			}
		}

		public void ResizeColumn()
		{
			ResizeColumn(splitter);
		}

		/// <summary>
		/// Liefert die horizontale Splitter-Position relativ zu diesem Fenster
		/// </summary>
		/// <returns></returns>
		private int GetSplitPosition()
		{
			return splitter.SplitPosition;
		}

		/// <summary>
		/// Moves the right edge of the tree columns to the splitter position, working leftward from
		/// the column before the application column. Columns that start at or right of the splitter
		/// get width 0. The first column that crosses or ends short of it is resized to end exactly
		/// there, and one ending exactly on it stops the loop. Example: splitter at 300 and column
		/// 8 spanning 250 to 350 gives width 50. Column 0 is never changed.
		/// </summary>
		public override void ResizeColumn(System.Windows.Forms.Splitter splitter)
		{
			if (base.ColumnsCount == 0)
				return;

			int splitPosition = GetSplitPosition();

			for (int i=ApplicationColumn-1; i>0; i--)
			{
                // Vergrößerung der Spalte, wenn der Splitter die Spalte rechtsbündig trifft
                if (base.Columns[i].Right > splitPosition)
                {
                    // Ausgeblendete Spalten ignorieren
                    if (base.Columns[i].Width > 0)
                    {
                        // Die Spalte beginnt rechts vom Splittersteg. Dann wird sie ausgeblendet.
                        if (base.Columns[i].Left >= splitPosition)
                        {
							base.Columns[i].Width = 0;
						}
						else
						{
							base.Columns[i].Width = splitPosition - base.Columns[i].Left;
							break;
						}
					}
				}
				else if (base.Columns[i].Right < splitPosition)
				{
					base.Columns[i].Width = splitPosition - base.Columns[i].Left;
					break;
				}
				else
				{
					break;
                }
			}
			CalculateApplicationColumnWidth();
		}
		#endregion
		#region AppColumn
		/// <summary>
		/// Resizing the control changes the space left for the application column.
		/// </summary>
		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			CalculateApplicationColumnWidth();
		}

		/// <summary>
		/// Gives the application column the client width right of its left edge, minus the vertical
		/// scrollbar's width when there is one. Example: client right 800, scrollbar 17, column
		/// left 600 gives 183. A result below minWidth uses minWidth. A result exactly equal to
		/// minWidth or maxWidth leaves the column as it is.
		/// </summary>
		public void CalculateApplicationColumnWidth()
		{
			int applicationColumn = this.ApplicationColumn;

			if ((base.ColumnsCount > 0) && (base.ColumnsCount > applicationColumn))
			{
				int r = ClientRectangle.Right;
				if (base.VScrollBar != null)
					r -= base.VScrollBar.Width;
				int newWidth = (r - base.Columns[applicationColumn].Left) / this.ColumnSpanForComboBox;

				if ((newWidth > minWidth) && (newWidth < maxWidth))
				{
					base.Columns[applicationColumn].Width = newWidth;
				}
				else if (newWidth > this.maxWidth)
				{
					base.Columns[applicationColumn].Width = newWidth;
				}
				else if (newWidth < this.minWidth)
				{
					base.Columns[applicationColumn].Width = this.minWidth;
				}
			}
		}
		#endregion
		#region ContextMenuEvents
		private void contextMenuAssociation_Popup(object sender, EventArgs e)
		{
		}
		#endregion
	}
}
