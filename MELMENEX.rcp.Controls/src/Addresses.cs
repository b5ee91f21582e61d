/*
 * Shows two trees side by side and keeps them in step with the room's actions and with a function
 * grid. The upper tree holds external addresses: either actions grouped by room and function, or a
 * main/middle/sub group-address hierarchy, depending on which main application Init was given. The
 * lower tree holds internal addresses. Insert, change and delete go through dialogs, and each
 * result is written into Room.Actions through the AddNew…ToRaum, Change…FromRaum and
 * DeleteActionFromRaum helpers. The New* tables record what was created in this session, and only
 * those entries may be edited or deleted. SetFunctionView must run before any edit or search,
 * because search marks devices, channels, communication objects and associations in the grid
 * through IsSelected flags, and TempAction/TempSubGroup remember the last marked item so it can be
 * unmarked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Microsoft.Win32;
using SourceGrid2;
using SourceGrid2.Cells.Real;

using MELMENEX.pp.Utilities;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.PlugInCommunication.PP;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPEnums;
using Action = MELMENEX.pp.BLogic.Action;
using SortOrder = MELMENEX.pp.PDBEnums.SortOrder;


namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Zusammenfassung für Addresses.
    /// Control für die Darstellung des Adressenbaums.
	/// </summary>
	public class Addresses : System.Windows.Forms.UserControl
	{
		public HeaderColumn headerColumn1;
		public HeaderColumn headerColumn2;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// The external tree's node tags decide every menu and edit path. The root has a null tag.
		/// Below it are IRoom/IFunction and IAction nodes in the action view, or MainGroup,
		/// MiddleGroup and SubGroup nodes in the group-address view. The internal tree has a root
		/// with a null tag and InternalAddress children.
		/// </summary>
		public System.Windows.Forms.TreeView externalAddresses;
		public System.Windows.Forms.TreeView internalAddresses;
		private System.Windows.Forms.ImageList externalAddressesImages;
		private System.Windows.Forms.ImageList internalAddressesImages;
		private MenuItem menuItemInsertAction;
		private MenuItem menuItemDeleteAction;
		private MenuItem menuItemChangeAction;
		private MenuItem menuItemInsertMainGroup;
		private MenuItem menuItemInsertMiddleGroup;
		private MenuItem menuItemInsertSubGroup;
		private MenuItem menuItem1;
		private MenuItem menuItemDeleteAddress;
		private MenuItem menuItemChangeAddress;
		private System.Windows.Forms.ContextMenu contextMenuExternalPP;
		private System.Windows.Forms.ContextMenu contextMenuExternalETS;
		private System.Windows.Forms.ContextMenu contextMenuInternalAddresses;
		private System.Windows.Forms.MenuItem menuItemInsertInternalAddress;
		private System.Windows.Forms.MenuItem menuItemDeleteInternalAddress;
		private System.Windows.Forms.MenuItem menuItemChangeInternalAddress;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemSortExternalActions;
		private System.Windows.Forms.MenuItem menuItem4;
		private MenuItem menuItemSortExternalAddresses;
		private MenuItem menuItemSearchExternalAction;
		private MenuItem menuItemSearchExternalAddress;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only set through SetFunctionView. Edits and searches dereference it through the
        /// FunctionView property without a null check, so it must be set before the user can edit
        /// or search.
        /// </summary>
        private FunctionView functionView;

        /// <summary>
        /// Holds deleted groups keyed by their guid, so a later save can remove them. The address
        /// sort skips any middle or sub group whose guid is in it.
        /// </summary>
        private Hashtable removedAddressGroups;

        /// <summary>
        /// Ratio of the external tree's height to the control's height. splitter2_SplitterMoved
        /// writes it each time the user drags the splitter.
        /// </summary>
        public float SplitterPosFactor 
        {
            get { return splitterPosFactor; }
            set { splitterPosFactor = value; }
        }

        /// <summary>
        /// The table is created on first read, so callers never get null unless they assign null
        /// through the setter.
        /// </summary>
        public Hashtable RemovedAddressGroups
        {
            get
            {
                if(removedAddressGroups == null)
                {
                    removedAddressGroups = new Hashtable();
                }
                return removedAddressGroups;
            }
            set{removedAddressGroups = value;}
        }
        private Splitter splitter2;

        /// <summary>
        /// The value of this flag is written into every IsSelected flag by the search helpers.
        /// Running a search with the flag off therefore clears the marks that the same search set
        /// while it was on.
        /// </summary>
        private bool isSearchMode;

        public bool IsSearchMode
        {
            set
            {
                isSearchMode = value;
            }
            get 
            {
                return isSearchMode;
            }
        }
        /// <summary>
        /// Action last marked in the grid by a search. Later searches compare against it and unmark
        /// it by running ChangeActionsModus with search mode switched off.
        /// </summary>
        private MELMENEX.pp.BLogic.IAction tempAction = null;

        /// <summary>
        /// Last subgroup highlighted by search. The next search uses it to clear that highlight.
        /// </summary>
        private SubGroup tempSubGroup = null;


        /// <summary>
        /// Einstellen der FunctionView, die für die interne Kommunikation benötigt wird.
        /// Wenn das System es zuläßt, kann diese FunctionView auch später noch eingestellt werden.
        /// </summary>
        private FunctionView FunctionView
        {
            get { return functionView; }
        }

        /// <summary>
        /// Besides storing the view, registers this control as the grid's AddressCtrl so the grid
        /// can reach the address trees. The argument must not be null, because it is dereferenced
        /// at once.
        /// </summary>
        public void SetFunctionView(FunctionView functionView)
        {
            this.functionView = functionView;
            this.functionView.GridFunctionView.AddressCtrl = this;
        }

        private Panel panel1;
        private MenuItem menuItem5;
        private MenuItem menuItemSearchInternalAddress;

        /// <summary>
        /// Starts at zero and stays there until the first splitter move.
        /// </summary>
        private float splitterPosFactor = 0.0f;

        /// <summary>
        /// Associations of recovered actions, keyed by association ItemID and filled by
        /// AddNewAssociations. Unlike the other tables it is not created on demand, so a caller
        /// must assign it before InsertLostAddresses runs.
        /// </summary>
        private Hashtable newAssociations;
        /// <summary>
        /// Backing delegate for the ProjectChanged event. The event's accessors combine handlers
        /// into it and remove them from it.
        /// </summary>
        private EventHandler myProjectChanged;
        /// <summary>
        /// Read only through NewActions, which creates it on demand. It is keyed by action ItemID.
        /// </summary>
        private Hashtable newActions;
        /// <summary>
        /// When set, InsertAction, AddInternalAddress and InsertSubGroup only show entries that
        /// GroupAddress.CanConnect accepts for this object.
        /// </summary>
        private ICommunicationObject communicationObject;
        /// <summary>
        /// Either 2 or 3. The ETS popup and many address branches test for exactly these two
        /// values.
        /// </summary>
        private int addressLevel;
        private RoomView viewType;
        private IDevice device;
        private IProject project;
        private IRoom room;
        /// <summary>
        /// List of MainGroup objects for the group-address view, exposed as MainGroups. Inserts
        /// keep it sorted by address, and GetNextFreeMainGroup relies on that order.
        /// </summary>
        private ArrayList mgs;
        /// <summary>
        /// The three New*Groups tables map a guid to a group created in this session. Only groups
        /// found here may be changed or deleted.
        /// </summary>
        private Hashtable newMainGroups;
        private Hashtable newMiddleGroups;
        private Hashtable newSubGroups;
        private MainApplication mainApplication;
        /// <summary>
        /// Backing list of the InternalAddresses property. Setting that property rebuilds the
        /// internal tree from this list.
        /// </summary>
        private InternalAddresses ia;

        public Hashtable NewAssociations
        {
            get { return newAssociations; }
            set { newAssociations = value; }
        }
		/// <summary>
		/// Only builds the child controls. Menus, texts and the splitter position come later from
		/// Init, which the Display… methods and InsertAddresses call.
		/// </summary>
		public Addresses()
		{			
			InitializeComponent();
         }

        /// <summary>
        /// Toggles search mode. Entering it colours the function list LightSeaGreen and sets the
        /// search flag on both the list and the grid; leaving it restores the control colour.
        /// SetTitleText runs after the list's flag changes, so the title reflects the new mode.
        /// </summary>
        public void ChangeSearchMode()
        {
            if(IsSearchMode)
            {
                IsSearchMode = false;
                this.FunctionView.Functions.BackColor = SystemColors.Control;
                this.FunctionView.Functions.IsSearchMode = false;
                this.FunctionView.Functions.SetTitleText();
                this.FunctionView.GridFunctionView.IsSearchMode = false;
            }
            else
            {
                IsSearchMode = true;
                this.FunctionView.Functions.BackColor = Color.LightSeaGreen;
                this.FunctionView.Functions.IsSearchMode = true;
                this.FunctionView.GridFunctionView.IsSearchMode = true;
                this.FunctionView.Functions.SetTitleText();
            }
        }

        /// <summary>
        /// One-way variant of ChangeSearchMode. It does nothing when search mode is already off.
        /// </summary>
        public void ExitSearchMode()
        {
            if(IsSearchMode)
            {
                IsSearchMode = false;
                this.FunctionView.Functions.BackColor = SystemColors.Control;
                this.FunctionView.Functions.IsSearchMode = false;
                this.FunctionView.Functions.SetTitleText();
                this.FunctionView.GridFunctionView.IsSearchMode = false;
            }
        }
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the container that owns the image lists before the base class tears down
			// the child controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Addresses));
            this.panel1 = new System.Windows.Forms.Panel();
            this.headerColumn1 = new MELMENEX.rcp.Controls.HeaderColumn();
            this.headerColumn2 = new MELMENEX.rcp.Controls.HeaderColumn();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.externalAddresses = new System.Windows.Forms.TreeView();
            this.externalAddressesImages = new System.Windows.Forms.ImageList(this.components);
            this.internalAddresses = new System.Windows.Forms.TreeView();
            this.internalAddressesImages = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuExternalPP = new System.Windows.Forms.ContextMenu();
            this.menuItemInsertAction = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteAction = new System.Windows.Forms.MenuItem();
            this.menuItemChangeAction = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemSortExternalActions = new System.Windows.Forms.MenuItem();
            this.menuItemSearchExternalAction = new System.Windows.Forms.MenuItem();
            this.contextMenuExternalETS = new System.Windows.Forms.ContextMenu();
            this.menuItemInsertMainGroup = new System.Windows.Forms.MenuItem();
            this.menuItemInsertMiddleGroup = new System.Windows.Forms.MenuItem();
            this.menuItemInsertSubGroup = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteAddress = new System.Windows.Forms.MenuItem();
            this.menuItemChangeAddress = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemSortExternalAddresses = new System.Windows.Forms.MenuItem();
            this.menuItemSearchExternalAddress = new System.Windows.Forms.MenuItem();
            this.contextMenuInternalAddresses = new System.Windows.Forms.ContextMenu();
            this.menuItemInsertInternalAddress = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteInternalAddress = new System.Windows.Forms.MenuItem();
            this.menuItemChangeInternalAddress = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItemSearchInternalAddress = new System.Windows.Forms.MenuItem();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(190, 396);
            this.panel1.TabIndex = 5;
            // 
            // headerColumn1
            // 
            this.headerColumn1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerColumn1.Location = new System.Drawing.Point(0, 0);
            this.headerColumn1.Name = "headerColumn1";
            this.headerColumn1.Size = new System.Drawing.Size(190, 23);
            this.headerColumn1.TabIndex = 0;
            // 
            // headerColumn2
            // 
            this.headerColumn2.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerColumn2.Location = new System.Drawing.Point(0, 425);
            this.headerColumn2.Name = "headerColumn2";
            this.headerColumn2.Size = new System.Drawing.Size(190, 23);
            this.headerColumn2.TabIndex = 0;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 23);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(190, 3);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // externalAddresses
            // 
            this.externalAddresses.BackColor = System.Drawing.SystemColors.Control;
            this.externalAddresses.Dock = System.Windows.Forms.DockStyle.Top;
            this.externalAddresses.ImageList = this.externalAddressesImages;
            this.externalAddresses.Location = new System.Drawing.Point(0, 26);
            this.externalAddresses.Name = "externalAddresses";
            this.externalAddresses.ShowLines = false;
            this.externalAddresses.Size = new System.Drawing.Size(190, 396);
            this.externalAddresses.TabIndex = 0;
            this.externalAddresses.DoubleClick += new System.EventHandler(this.menuItemDoubleClick);
            // 
            // externalAddressesImages
            // 
            this.externalAddressesImages.ImageSize = new System.Drawing.Size(16, 16);
            this.externalAddressesImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("externalAddressesImages.ImageStream")));
            this.externalAddressesImages.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // internalAddresses
            // 
            this.internalAddresses.BackColor = System.Drawing.SystemColors.Control;
            this.internalAddresses.Dock = System.Windows.Forms.DockStyle.Fill;
            this.internalAddresses.ImageList = this.internalAddressesImages;
            this.internalAddresses.Location = new System.Drawing.Point(0, 448);
            this.internalAddresses.Name = "internalAddresses";
            this.internalAddresses.ShowLines = false;
            this.internalAddresses.Size = new System.Drawing.Size(190, 0);
            this.internalAddresses.TabIndex = 2;
            // 
            // internalAddressesImages
            // 
            this.internalAddressesImages.ImageSize = new System.Drawing.Size(16, 16);
            this.internalAddressesImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("internalAddressesImages.ImageStream")));
            this.internalAddressesImages.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // contextMenuExternalPP
            // 
            this.contextMenuExternalPP.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemInsertAction,
            this.menuItemDeleteAction,
            this.menuItemChangeAction,
            this.menuItem2,
            this.menuItemSortExternalActions,
            this.menuItemSearchExternalAction});
            // 
            // menuItemInsertAction
            // 
            this.menuItemInsertAction.Index = 0;
            this.menuItemInsertAction.Shortcut = System.Windows.Forms.Shortcut.Ins;
            this.menuItemInsertAction.Text = "Aktion einfügen";
            // 
            // menuItemDeleteAction
            // 
            this.menuItemDeleteAction.Index = 1;
            this.menuItemDeleteAction.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.menuItemDeleteAction.Text = "Aktion löschen";
            this.menuItemDeleteAction.Click += new System.EventHandler(this.menuItemDeleteAction_Click);
            // 
            // menuItemChangeAction
            // 
            this.menuItemChangeAction.DefaultItem = true;
            this.menuItemChangeAction.Index = 2;
            this.menuItemChangeAction.Text = "Aktion bearbeiten";
            this.menuItemChangeAction.Click += new System.EventHandler(this.menuItemChangeAction_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.Text = "-";
            // 
            // menuItemSortExternalActions
            // 
            this.menuItemSortExternalActions.Index = 4;
            this.menuItemSortExternalActions.Text = "Sortiere nach Nummern";
            this.menuItemSortExternalActions.Click += new System.EventHandler(this.menuItemSortExternalActions_Click);
            // 
            // menuItemSearchExternalAction
            // 
            this.menuItemSearchExternalAction.Index = 5;
            this.menuItemSearchExternalAction.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.menuItemSearchExternalAction.Text = "Aktion suchen";
            this.menuItemSearchExternalAction.Click += new System.EventHandler(this.menuItemSearchExternalAction_Click);
            // 
            // contextMenuExternalETS
            // 
            this.contextMenuExternalETS.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemInsertMainGroup,
            this.menuItemInsertMiddleGroup,
            this.menuItemInsertSubGroup,
            this.menuItem1,
            this.menuItemDeleteAddress,
            this.menuItemChangeAddress,
            this.menuItem4,
            this.menuItemSortExternalAddresses,
            this.menuItemSearchExternalAddress});
            // 
            // menuItemInsertMainGroup
            // 
            this.menuItemInsertMainGroup.Index = 0;
            this.menuItemInsertMainGroup.Text = "Hauptgruppe einfügen";
            // 
            // menuItemInsertMiddleGroup
            // 
            this.menuItemInsertMiddleGroup.Index = 1;
            this.menuItemInsertMiddleGroup.Text = "Mittelgruppe einfügen";
            // 
            // menuItemInsertSubGroup
            // 
            this.menuItemInsertSubGroup.Index = 2;
            this.menuItemInsertSubGroup.Text = "Untergruppe einfügen";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // menuItemDeleteAddress
            // 
            this.menuItemDeleteAddress.Index = 4;
            this.menuItemDeleteAddress.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.menuItemDeleteAddress.Text = "Adresse löschen";
            this.menuItemDeleteAddress.Click += new System.EventHandler(this.menuItemDeleteAddress_Click);
            // 
            // menuItemChangeAddress
            // 
            this.menuItemChangeAddress.DefaultItem = true;
            this.menuItemChangeAddress.Index = 5;
            this.menuItemChangeAddress.Text = "Adresse ändern";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 6;
            this.menuItem4.Text = "-";
            // 
            // menuItemSortExternalAddresses
            // 
            this.menuItemSortExternalAddresses.Index = 7;
            this.menuItemSortExternalAddresses.Text = "Sortiere nach Nummern";
            this.menuItemSortExternalAddresses.Click += new System.EventHandler(this.menuItemSortExternalAddresses_Click);
            // 
            // menuItemSearchExternalAddress
            // 
            this.menuItemSearchExternalAddress.Index = 8;
            this.menuItemSearchExternalAddress.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.menuItemSearchExternalAddress.Text = "Adresse suchen";
            this.menuItemSearchExternalAddress.Click += new System.EventHandler(this.menuItemSearchExternalAddress_Click);
            // 
            // contextMenuInternalAddresses
            // 
            this.contextMenuInternalAddresses.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemInsertInternalAddress,
            this.menuItemDeleteInternalAddress,
            this.menuItemChangeInternalAddress,
            this.menuItem5,
            this.menuItemSearchInternalAddress});
            // 
            // menuItemInsertInternalAddress
            // 
            this.menuItemInsertInternalAddress.Index = 0;
            this.menuItemInsertInternalAddress.Text = "Interne Adresse einfügen";
            // 
            // menuItemDeleteInternalAddress
            // 
            this.menuItemDeleteInternalAddress.Index = 1;
            this.menuItemDeleteInternalAddress.Text = "Interne Adresse löschen";
            // 
            // menuItemChangeInternalAddress
            // 
            this.menuItemChangeInternalAddress.Index = 2;
            this.menuItemChangeInternalAddress.Text = "Interne Adresse bearbeiten";
            this.menuItemChangeInternalAddress.Visible = false;
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 3;
            this.menuItem5.Text = "-";
            // 
            // menuItemSearchInternalAddress
            // 
            this.menuItemSearchInternalAddress.Index = 4;
            this.menuItemSearchInternalAddress.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.menuItemSearchInternalAddress.Text = "Interne Adresse suchen";
            this.menuItemSearchInternalAddress.Click += new System.EventHandler(this.menuItemSearchInternalAddress_Click);
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Location = new System.Drawing.Point(0, 422);
            this.splitter2.MinExtra = 0;
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(190, 3);
            this.splitter2.TabIndex = 4;
            this.splitter2.TabStop = false;
            // 
            // Addresses
            // 
            this.Controls.Add(this.internalAddresses);
            this.Controls.Add(this.headerColumn2);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.externalAddresses);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.headerColumn1);
            this.Name = "Addresses";
            this.Size = new System.Drawing.Size(190, 396);
            this.SizeChanged += new System.EventHandler(this.Addresses_SizeChanged);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The add and remove accessors are synchronized on the instance, so subscribing from
        /// several threads cannot lose a handler while Delegate.Combine or Remove runs.
        /// </summary>
        public event EventHandler ProjectChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                myProjectChanged = (EventHandler)Delegate.Combine(myProjectChanged, value);
            }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                myProjectChanged = (EventHandler)Delegate.Remove(myProjectChanged, value);
            }
        }


        /// <summary>
        /// Raises ProjectChanged with a null sender whatever sender is passed. The delegate is
        /// invoked directly, so at least one handler must be attached before any dialog in this
        /// control is confirmed.
        /// </summary>
        private void OnProjectChanged(object sender, EventArgs e)
        {
            myProjectChanged(null, e);
        }

		/// <summary>
		/// Stores the main application and wires the matching external context menu. PP gets the
		/// action menu, ETS the group menu. Menu texts come from the resource manager and replace
		/// the defaults set when the controls were built. The internal-address menu is wired the
		/// same way in both cases.
		/// </summary>
		private void Init(MainApplication mainApplication)
        {
            MainApplication = mainApplication;
			// Only PP and ETS are handled. Any other value leaves the external tree without a
			// context menu.
			switch(mainApplication)
			{
				case MainApplication.PP:
                    this.externalAddresses.ContextMenu = contextMenuExternalPP;
                    menuItemInsertAction.Click += new System.EventHandler(this.includeExternal_Address);
                    menuItemDeleteAction.Click += new System.EventHandler(this.deleteExternal_Address);
                    menuItemChangeAction.Click += new System.EventHandler(this.changeExternal_Address);

                    menuItemInsertAction.Text = ResourceFactory.RManager.GetString("menuItemInsertAction_#Aktion einfügen");
                    menuItemDeleteAction.Text = ResourceFactory.RManager.GetString("menuItemDeleteAction_#Aktion löschen");
                    menuItemChangeAction.Text = ResourceFactory.RManager.GetString("menuItemChangeActionn_#Aktion bearbeiten");
                    menuItemSortExternalActions.Text = ResourceFactory.RManager.GetString("menuItemSortExternalActions_#Aktionen sortieren");
                    menuItemSearchExternalAction.Text = ResourceFactory.RManager.GetString("menuItemSearchExternalAction_#Aktionen suchen");
                    
                    break;
				case MainApplication.ETS:
                    this.externalAddresses.ContextMenu = contextMenuExternalETS;
                    menuItemInsertMainGroup.Click += new System.EventHandler(this.includeExternal_Address);
                    menuItemInsertMiddleGroup.Click += new System.EventHandler(this.includeExternal_Address);
                    menuItemInsertSubGroup.Click += new System.EventHandler(this.includeExternal_Address);
                    menuItemDeleteAddress.Click += new System.EventHandler(this.deleteExternal_Address);
                    menuItemChangeAddress.Click += new System.EventHandler(this.changeExternal_Address);

                    menuItemInsertMainGroup.Text = ResourceFactory.RManager.GetString("menuItemInsertMainGroup_#Hauptgruppe einfügen");
                    menuItemInsertMiddleGroup.Text = ResourceFactory.RManager.GetString("menuItemInsertMiddleGroup_#Mittelgruppe einfügen");
                    menuItemInsertSubGroup.Text = ResourceFactory.RManager.GetString("menuItemInsertSubGroup_#Untergruppe einfügen");
                    menuItemDeleteAddress.Text = ResourceFactory.RManager.GetString("menuItemDeleteAddress_#Addresse löschen");
                    menuItemChangeAddress.Text = ResourceFactory.RManager.GetString("menuItemChangeAddress_#Adresse ändern");
                    menuItemSortExternalAddresses.Text = ResourceFactory.RManager.GetString("menuItemSortExternalAddresses_#Addressen sortieren");
                    menuItemSearchExternalAddress.Text = ResourceFactory.RManager.GetString("menuItemSearchExternalAddress_#Adresse suchen");

                    break;
			}

			// The internal tree's menu and handlers are the same for both applications.
			internalAddresses.ContextMenu = contextMenuInternalAddresses;
            menuItemInsertInternalAddress.Click += new System.EventHandler(this.includeInternal_Address);
            menuItemDeleteInternalAddress.Click += new System.EventHandler(this.deleteInternal_Address);
            menuItemChangeInternalAddress.Click += new System.EventHandler(this.changeInternal_Address);


            menuItemInsertInternalAddress.Text = ResourceFactory.RManager.GetString("menuItemInsertInternalAddress_#Interne Adresse einfügen");
            menuItemDeleteInternalAddress.Text = ResourceFactory.RManager.GetString("menuItemDeleteInternalAddress_#Interne Adresse löschen");
            menuItemChangeInternalAddress.Text = ResourceFactory.RManager.GetString("menuItemChangeInternalAddressp_#Interne Adresse bearbeiten");
            

			// Popup handlers enable or disable items for the current selection each time a menu
			// opens. NoContextMenu detaches them again.
			contextMenuExternalPP.Popup += new EventHandler(contextMenuExternalPP_Popup);
			contextMenuExternalETS.Popup += new EventHandler(contextMenuExternalETS_Popup);
			contextMenuInternalAddresses.Popup += new EventHandler(contextMenuInternalAddresses_Popup);

            // The key is opened read-only. The stored splitter position is unboxed with an int
            // cast, so the value must exist and be an integer, or Init throws.
            RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel");
            splitter2.SplitPosition = (int) regKey.GetValue("SplitterPosAddress");

            splitter2.SplitterMoved += new SplitterEventHandler(splitter2_SplitterMoved);
		}

		/// <summary>
		/// Turns the trees into plain views. It detaches the popup handlers and empties all three
		/// menus. Removing with a new delegate works because delegates compare equal when they
		/// share the same target and method.
		/// </summary>
		public void NoContextMenu()
		{
			contextMenuExternalPP.Popup -= new EventHandler(contextMenuExternalPP_Popup);
			contextMenuExternalETS.Popup -= new EventHandler(contextMenuExternalETS_Popup);
			contextMenuInternalAddresses.Popup -= new EventHandler(contextMenuInternalAddresses_Popup);

			contextMenuExternalPP.MenuItems.Clear();
			contextMenuExternalETS.MenuItems.Clear();
			contextMenuInternalAddresses.MenuItems.Clear();
		}

		/// <summary>
		/// Enables the group-menu items for the selected node. With nothing selected, every item is
		/// disabled. Otherwise sorting starts enabled and the address level decides the rest; any
		/// level other than 2 or 3 throws.
		/// </summary>
		private void contextMenuExternalETS_Popup(object sender, EventArgs e)
		{
			TreeNode selectedNode = externalAddresses.SelectedNode;
			if(selectedNode == null)
			{
				menuItemInsertMainGroup.Enabled = false;
				menuItemInsertMiddleGroup.Enabled = false;
				menuItemInsertSubGroup.Enabled = false;

				menuItemDeleteAddress.Enabled = false;
                menuItemChangeAddress.Enabled = false;

                menuItemSearchExternalAddress.Enabled = false;
                menuItemSortExternalAddresses.Enabled = false;

				return;
			}

            menuItemSortExternalAddresses.Enabled = true;
			// Example at level 3: a MiddleGroup selected enables only "insert sub group", plus
			// delete and change when IsSelectedNodeNew is true.
			switch(AddressLevel)
			{
				// Level 2 has no middle-group nodes, so the middle insert item is hidden. The root
				// (null tag) allows only a new main group.
				case 2:
					menuItemInsertMiddleGroup.Visible = false;
					if(selectedNode.Tag == null)
					{
						menuItemInsertMainGroup.Enabled = true;
						menuItemInsertSubGroup.Enabled = false;

						menuItemDeleteAddress.Enabled = false;
                        menuItemChangeAddress.Enabled = false;

                        menuItemSearchExternalAddress.Enabled = false;

                        return;
					}
					else
					{
						menuItemInsertMainGroup.Enabled = false;
						menuItemInsertSubGroup.Enabled = true;
                        // A sub group cannot receive children. On a sub group, sorting is off and
                        // only search is offered.
                        if (selectedNode.Tag is SubGroup)
                        {
                            // Beim Hinzufügen können nur Unterordner verwendet werden, die noch nicht verwendet worden sind.
                            // Unterordner, die schon einmal einem Gerät zugeordnet wurden, können nicht mehr bearbeitet werden.
                            menuItemInsertSubGroup.Enabled = false;

                            menuItemSortExternalAddresses.Enabled = false;
                            menuItemSearchExternalAddress.Visible = true;

                            
                            menuItemSearchExternalAddress.Enabled = true;
                        }
                        else
                        {
                            menuItemSearchExternalAddress.Visible = false;
                        }


						// Delete and change are only offered for groups created in this session,
						// as recorded in the New*Groups tables.
						if(IsSelectedNodeNew(selectedNode))
						{
							menuItemDeleteAddress.Enabled = true;
                            menuItemChangeAddress.Enabled = true;
                            
                        }
						else 
						{
							menuItemDeleteAddress.Enabled = false;
                            menuItemChangeAddress.Enabled = false;

                        }
					}
					break;
				// Level 3: the root allows a main group, a main group allows a middle group, and a
				// middle group allows a sub group.
				case 3:
					if(selectedNode.Tag == null)
					{
						menuItemInsertMainGroup.Enabled = true;
						menuItemInsertMiddleGroup.Enabled = false;
						menuItemInsertSubGroup.Enabled = false;

						menuItemDeleteAddress.Enabled = false;
                        menuItemChangeAddress.Enabled = false;

                        menuItemSearchExternalAddress.Enabled = false;

                        return;
					}
					else
					{
						menuItemInsertMainGroup.Enabled = false;
						if(selectedNode.Tag is MainGroup)
						{
							menuItemInsertMiddleGroup.Enabled = true;
							menuItemInsertSubGroup.Enabled = false;
						}
						else if(selectedNode.Tag is MiddleGroup)
						{
							menuItemInsertMiddleGroup.Enabled = false;
							menuItemInsertSubGroup.Enabled = true;
						}
						else if(selectedNode.Tag is SubGroup)
						{
							menuItemInsertMiddleGroup.Enabled = false;
                            menuItemSortExternalAddresses.Enabled = false;
							// Beim Hinzufügen können nur Unterordner verwendet werden, die noch nicht verwendet worden sind.
							// Unterordner, die schon einmal einem Gerät zugeordnet wurden, können nicht mehr bearbeitet werden.
							menuItemInsertSubGroup.Enabled = false;
						}

						if(IsSelectedNodeNew(selectedNode))
						{
							menuItemDeleteAddress.Enabled = true;
                            menuItemChangeAddress.Enabled = true;
                            
                        }
						else 
						{
							menuItemDeleteAddress.Enabled = false;
                            menuItemChangeAddress.Enabled = false;

                        }
					}

                    // Search is only meaningful for sub groups, so the item is hidden for every
                    // other node type, including the root.
                    if (selectedNode.Tag is SubGroup)
                    {
                        menuItemSearchExternalAddress.Visible = true;

                        menuItemSearchExternalAddress.Enabled = true;
                    }
                    else
                    {
                        menuItemSearchExternalAddress.Visible = false;
                    }

					break;
				// Reaching this means AddressLevel was neither 2 nor 3 when the menu opened.
				default:
					throw new ApplicationException("Unbekannter Address-Level.");
			}
		}

		/// <summary>
		/// Dispatches on the tag type to the guid lookup in the matching New*Groups table. Any
		/// other tag, including the root's null, throws NotSupportedException, so callers must
		/// exclude the root first.
		/// </summary>
		public bool IsSelectedNodeNew(TreeNode selectedNode)
		{
			if(selectedNode.Tag is MainGroup)
			{
				return IsMainGroupNew((MainGroup) selectedNode.Tag);
			}
			else if(selectedNode.Tag is MiddleGroup)
			{
				return IsMiddleGroupNew((MiddleGroup) selectedNode.Tag);
			}
			else if(selectedNode.Tag is SubGroup)
			{
				return IsSubGroupNew((SubGroup) selectedNode.Tag);
			}
			else throw new NotSupportedException("Unbekannter Gruppentyp.");
		}
		/// <summary>
		/// Enables the action-menu items. With no selection, everything is off. On the root, room
		/// or function nodes, inserting and sorting are allowed. On an action node, delete and
		/// change depend on IsActionNew, search is enabled, and sort is hidden.
		/// </summary>
		private void contextMenuExternalPP_Popup(object sender, EventArgs e)
		{
			TreeNode selectedNode = externalAddresses.SelectedNode;
			if(selectedNode == null)
			{
				menuItemDeleteAction.Enabled = false;
                menuItemChangeAction.Enabled = false;

                menuItemSearchExternalAction.Enabled = false;
                menuItemSortExternalActions.Enabled = false;

				menuItemInsertAction.Enabled = false;

				return;
			}

			// Non-action nodes are the containers new actions are placed under, so insert stays
			// enabled while item-specific commands are off.
			if(!(selectedNode.Tag is IAction))
			{
                menuItemDeleteAction.Enabled = false;
                menuItemChangeAction.Enabled = false;

                menuItemSearchExternalAction.Enabled = false;
                menuItemSortExternalActions.Visible = true;
                menuItemSortExternalActions.Enabled = true;
                

				menuItemInsertAction.Enabled = true;
				return;
			}

			// Only actions recorded in NewActions (created in this session) may be deleted or
			// edited.
			IAction action = (IAction) selectedNode.Tag;
			if(IsActionNew(action))
			{
				menuItemDeleteAction.Enabled = true;
				menuItemChangeAction.Enabled = true;
			}
			else
			{
				menuItemDeleteAction.Enabled = false;
				menuItemChangeAction.Enabled = false;
			}
            
            menuItemSearchExternalAction.Enabled = true;
            menuItemSortExternalActions.Visible = false;
			menuItemInsertAction.Enabled = true;
		}

		/// <summary>
		/// Rebuilds tree entries for an action whose group address has no node yet. It splits the
		/// number into parts, reuses the main, middle and sub nodes that exist, and creates the
		/// missing ones with placeholder names. The action's own name becomes the sub-group name.
		/// When a new sub group is created, the action's associations are recorded through
		/// AddNewAssociations.
		/// </summary>
		public void InsertLostAddresses(MELMENEX.pp.BLogic.IAction action)
		{
			MainGroup mainGroup = new MainGroup();
			MiddleGroup middleGroup = new MiddleGroup();
			SubGroup subGroup = new SubGroup();

			// Number layout is main * 2048 + middle * 256 + sub. Example: 4660 gives main 4660 /
			// 2048 = 2, middle (4660 - 4096) / 256 = 2, and sub 564 - 512 = 52.
			mainGroup.address = action.GroupAddress / 2048;
			middleGroup.address = (action.GroupAddress - mainGroup.address * 2048) / 256;
			subGroup.address = action.GroupAddress - mainGroup.address * 2048 - middleGroup.address * 256;

            // At level 3 the path is main, then middle, then sub. At level 2 there are no middle
            // nodes, so the middle part goes into the AddNewSubGroup overload that takes the
            // middle address.
            if (AddressLevel == 3)
            {
                TreeNode nodeM = FindNodeMain(externalAddresses.TopNode, mainGroup.address);
                if (nodeM == null)
                {
                    // SelectedNode is set before each add because the Insert… helpers, called with
                    // include = true, read externalAddresses.SelectedNode to choose the insert
                    // position.
                    externalAddresses.SelectedNode = externalAddresses.TopNode;
                    mainGroup.name = "main (" + mainGroup.address + ")";
                    AddNewMainGroup(externalAddresses.TopNode, mainGroup, true);

                    TreeNode newMainNode = FindNodeMain(externalAddresses.TopNode, mainGroup.address);
                    externalAddresses.SelectedNode = newMainNode;
                    middleGroup.name = "mid (" + middleGroup.address + ")";
                    AddNewMiddleGroup(newMainNode, middleGroup, true);

                    TreeNode newMidNode = FindNodeMiddle(newMainNode, middleGroup.address);
                    externalAddresses.SelectedNode = newMidNode;
                    subGroup.name = action.Name;
                    AddNewSubGroup(newMidNode, subGroup, true);

                    AddNewAssociations(action);
                }
                else
                {
                    externalAddresses.SelectedNode = nodeM;
                    TreeNode nodeMid = FindNodeMiddle(nodeM, middleGroup.address);
                    if (nodeMid == null)
                    {
                        externalAddresses.SelectedNode = nodeM;
                        middleGroup.name = "mid (" + middleGroup.address + ")";
                        AddNewMiddleGroup(nodeM, middleGroup, true);

                        TreeNode newMidNode = FindNodeMiddle(nodeM, middleGroup.address);
                        externalAddresses.SelectedNode = newMidNode;
                        subGroup.name = action.Name;
                        AddNewSubGroup(newMidNode, subGroup, true);

                        AddNewAssociations(action);
                    }
                    else
                    {
                        externalAddresses.SelectedNode = nodeMid;
                        // If the sub group already exists, nothing is added and the action's
                        // associations are not recorded.
                        TreeNode nodeS = FindNodeSub(nodeMid, subGroup.address);
                        if (nodeS == null)
                        {
                            externalAddresses.SelectedNode = nodeMid;
                            subGroup.name = action.Name;
                            AddNewSubGroup(nodeMid, subGroup, true);

                            AddNewAssociations(action);
                        }
                    }
                }
            }
            else
            {
                TreeNode nodeM = FindNodeMain(externalAddresses.TopNode, mainGroup.address);
                if (nodeM == null)
                {
                    externalAddresses.SelectedNode = externalAddresses.TopNode;

                    mainGroup.name = "main (" + mainGroup.address + ")";
                    AddNewMainGroup(externalAddresses.TopNode, mainGroup, true);

                    TreeNode newMainNode = FindNodeMain(externalAddresses.TopNode, mainGroup.address);
                    externalAddresses.SelectedNode = newMainNode;
                    subGroup.name = action.Name;
                    // With no middle node, this overload finds or creates the middle group in the
                    // model only and places the sub group directly under the main node.
                    AddNewSubGroup(newMainNode, middleGroup.address, subGroup, true);

                    AddNewAssociations(action);
                }
                else
                {
                    externalAddresses.SelectedNode = nodeM;
                    TreeNode nodeS = FindNodeSub(nodeM, subGroup.address);
                    // FindNodeSub looks only at the main node's direct children. At level 2 those
                    // children are the sub-group nodes.
                    if (nodeS == null)
                    {
                        externalAddresses.SelectedNode = nodeM;
                        subGroup.name = action.Name;
                        AddNewSubGroup(nodeM, middleGroup.address, subGroup, true);

                        AddNewAssociations(action);
                    }
                }
            }
		}

		/// <summary>
		/// Hashtable.Add throws ArgumentException if an association ItemID is already present, so
		/// an action's associations can be recorded only once.
		/// </summary>
		private void AddNewAssociations(IAction action)
		{
			foreach(IAssociation association in action.Associations)
			{
				NewAssociations.Add(association.ItemID, association);
			}
		}

		/// <summary>
		/// Checks only the direct children of parentNode and returns the first MainGroup node with
		/// the given part address, or null. FindNodeMiddle and FindNodeSub do the same for their
		/// types.
		/// </summary>
		public TreeNode FindNodeMain(TreeNode parentNode, int address)
		{
			foreach(TreeNode node in parentNode.Nodes)
			{
				if(node.Tag is MainGroup)
				{
					MainGroup mainGroup = (MainGroup) node.Tag;
					if(mainGroup.address == address) return node;
				}
			}

			return null;
		}

		public TreeNode FindNodeMiddle(TreeNode parentNode, int address)
		{
			foreach(TreeNode node in parentNode.Nodes)
			{
				if(node.Tag is MiddleGroup)
				{
					MiddleGroup middleGroup = (MiddleGroup) node.Tag;
					if(middleGroup.address == address) return node;
				}
			}

			return null;
		}

		public TreeNode FindNodeSub(TreeNode parentNode, int address)
		{
			foreach(TreeNode node in parentNode.Nodes)
			{
				if(node.Tag is SubGroup)
				{ 
					SubGroup subGroup = (SubGroup) node.Tag;
					if(subGroup.address == address) return node;
				}
			}

			return null;
		}

		/// <summary>
		/// Delete, change and search need an InternalAddress node. The insert item is never
		/// disabled here, so an address can always be added.
		/// </summary>
		private void contextMenuInternalAddresses_Popup(object sender, EventArgs e)
		{
			TreeNode selectedNode = internalAddresses.SelectedNode;
			if(selectedNode == null || !(selectedNode.Tag is InternalAddress))
			{
				menuItemDeleteInternalAddress.Enabled = false;
                menuItemChangeInternalAddress.Enabled = false;
                menuItemSearchInternalAddress.Enabled = false;
                return;
			}
			
			menuItemDeleteInternalAddress.Enabled = true;
            menuItemChangeInternalAddress.Enabled = true;
            menuItemSearchInternalAddress.Enabled = true;
            
        }

		private void includeExternal_Address(object sender, EventArgs e)
		{
			IncludeExternalAddress();
		}

		/// <summary>
		/// Adds an entry to the external tree after a dialog. In PP an action is defined with
		/// DefineAction, shown in the tree and copied into the room. In ETS the dialog is given a
		/// suggested free address for the selected level; the result becomes a new group, and a new
		/// sub group also becomes a room action. In the ETS branch, any exception, including "no
		/// free addresses" from GetNextFree…, is logged and shown as a message instead of being
		/// thrown.
		/// </summary>
		public void IncludeExternalAddress()
		{
			switch(MainApplication)
			{
				case MainApplication.PP:
					DefineAction da = new DefineAction();
					da.Device = Device;
					// The tag must exist. The popup disables insert with no selection, and the
					// root's null tag leaves both room and function unset on the dialog.
					object obj = externalAddresses.SelectedNode.Tag;
					if(obj is IRoom) da.Room = (IRoom) obj;
					else if(obj is IFunction) da.Function = (IFunction) obj;
					da.AddressLevel = AddressLevel;
					da.NewAddress = true;
					// The suggestion comes from the device's room, not from the Room property of
					// this control.
					da.GroupAddress = new GroupAddress(Device.Room.GetNextFreeGroupAddress, AddressLevel);

					if(da.ShowDialog() == DialogResult.OK)
					{
						OnProjectChanged(null, EventArgs.Empty);
						InsertNewAction(da.Action, true);
						AddNewActionToRaum(da.Action);
					}
					break;
				case MainApplication.ETS:
                    try
                    {
                        DefineGroup dg = new DefineGroup();
                        dg.NewAddress = true;
                        dg.AddressLevel = AddressLevel;
                        TreeNode selectedNode = externalAddresses.SelectedNode;
                        // Returning out of the switch via break leaves the dialog unshown.
                        if(selectedNode == null)
                        {
                            break;
                        }
                        // Root selected: suggest the next free main group. GetNextFreeMainGroup
                        // returns a full address number.
                        if(selectedNode.Tag == null)
                        {
                            dg.GroupAddress = new GroupAddress(GetNextFreeMainGroup(), AddressLevel);
                            dg.MainGroups = MainGroups;
                            dg.GroupAddressType = GroupAddressType.Main;


                        }
                        else if(selectedNode.Tag is MainGroup)
                        {
                            
                            // At level 2 a main node holds sub groups directly, so the suggestion
                            // is a sub number from 0 to 2047, taken over all middle groups of that
                            // main group.
                            if (AddressLevel == 2)
                            {
                                dg.GroupAddress = new GroupAddress(GetNextFreeSubGroup((MainGroup)selectedNode.Tag), AddressLevel);
                                dg.MiddleGroups = ((MainGroup)selectedNode.Tag).middleGroups;
                                dg.GroupAddressType = GroupAddressType.Sub;
                                dg.GroupAddress.MainGroup = ((MainGroup)selectedNode.Tag).address;

                            }
                            else
                            {
                                dg.GroupAddress = new GroupAddress(GetNextFreeMiddleGroup((MainGroup)selectedNode.Tag), AddressLevel);
                                dg.MiddleGroups = ((MainGroup)selectedNode.Tag).middleGroups;
                                dg.GroupAddressType = GroupAddressType.Middle;
                                dg.GroupAddress.MainGroup = ((MainGroup)selectedNode.Tag).address;
                            }
                        }
                        else if(selectedNode.Tag is MiddleGroup)
                        {
                            // A middle node's parent is always its main node. The suggestion is
                            // the first free sub in 0 to 255 of this middle group.
                            dg.GroupAddress = new GroupAddress(GetNextFreeSubGroup((MiddleGroup)selectedNode.Tag, (MainGroup)selectedNode.Parent.Tag), AddressLevel);
                            dg.SubGroups = ((MiddleGroup)selectedNode.Tag).subGroups;
                            dg.GroupAddressType = GroupAddressType.Sub;
                            dg.GroupAddress.MainGroup = ((MainGroup)selectedNode.Parent.Tag).address;
                            dg.GroupAddress.MiddleGroup = ((MiddleGroup)selectedNode.Tag).address;
                        }
                        else if(selectedNode.Tag is SubGroup)
                        {
                            // With a sub group selected, the suggestion is for a sibling under the
                            // same parent group.
                            if (AddressLevel == 2)
                            {
                                dg.GroupAddress = new GroupAddress(GetNextFreeSubGroup((MainGroup)selectedNode.Parent.Tag), AddressLevel);
                                dg.MiddleGroups = ((MainGroup)selectedNode.Parent.Tag).middleGroups;
                                dg.GroupAddressType = GroupAddressType.Sub;
                                dg.GroupAddress.MainGroup = ((MainGroup)selectedNode.Parent.Tag).address;
                            }
                            else
                            {
                                dg.GroupAddress = new GroupAddress(GetNextFreeSubGroup((MiddleGroup)selectedNode.Parent.Tag, (MainGroup)selectedNode.Parent.Parent.Tag), AddressLevel);
                                dg.SubGroups = ((MiddleGroup)selectedNode.Parent.Tag).subGroups;
                                dg.GroupAddressType = GroupAddressType.Sub;
                                dg.GroupAddress.MainGroup = ((MainGroup)selectedNode.Parent.Parent.Tag).address;
                                dg.GroupAddress.MiddleGroup = ((MiddleGroup)selectedNode.Parent.Tag).address;
                            }
                        }

                        // The dialog may change the suggested parts and fills GroupName. Only OK
                        // modifies the model.
                        if(dg.ShowDialog() == DialogResult.OK)
                        {
                            OnProjectChanged(null, EventArgs.Empty);
                            if(selectedNode.Tag == null)
                            {
                                MainGroup mainGroup = new MainGroup();
                                mainGroup.address = dg.GroupAddress.MainGroup;
                                mainGroup.name = dg.GroupName;
                                mainGroup.middleGroups = new ArrayList();
                                AddNewMainGroup(selectedNode, mainGroup, false);
                            }
                            else if(selectedNode.Tag is MainGroup)
                            {
                                switch(AddressLevel)
                                {
                                    case 2:
                                        SubGroup subGroup = new SubGroup();
                                        // Stores the sub part with the middle part removed,
                                        // because InsertSubGroup adds the middle part back at
                                        // level 2. Example: SubGroup 564 with MiddleGroup 2 is
                                        // stored as 52, then rebuilt as (2 << 8) + 52 = 564.
                                        subGroup.address = dg.GroupAddress.SubGroup - dg.GroupAddress.MiddleGroup * 256;
                                        subGroup.name = dg.GroupName;
                                        AddNewSubGroup(selectedNode, dg.GroupAddress.MiddleGroup, subGroup, false);
                                        // Writes the full dialog value back after the node exists,
                                        // so the model holds the combined number, not the reduced
                                        // one.
                                        subGroup.address = dg.GroupAddress.SubGroup;
                                        // Only new sub groups get a room action. Main and middle
                                        // groups are containers with no action of their own.
                                        AddNewAddressToRaum(dg.GroupAddress, dg.GroupName);
                                        break;
                                    case 3:
                                        MiddleGroup middleGroup = new MiddleGroup();
                                        middleGroup.address = dg.GroupAddress.MiddleGroup;
                                        middleGroup.name = dg.GroupName;
                                        AddNewMiddleGroup(selectedNode, middleGroup, false);
                                        break;
                                }
                            }
                            else if(selectedNode.Tag is MiddleGroup)
                            {
                                // Level 3 with a middle node selected: the sub number is used as
                                // entered, and InsertSubGroup computes the full address from the
                                // node's parents.
                                SubGroup subGroup = new SubGroup();
                                subGroup.address = dg.GroupAddress.SubGroup;
                                subGroup.name = dg.GroupName;
                                AddNewSubGroup(selectedNode, subGroup, false);
                                AddNewAddressToRaum(dg.GroupAddress, dg.GroupName);
                            }
                            else if(selectedNode.Tag is SubGroup)
                            {
                                SubGroup subGroup = new SubGroup();
                                subGroup.address = dg.GroupAddress.SubGroup;
                                subGroup.name = dg.GroupName;
                                AddNewSubGroup(selectedNode, dg.GroupAddress.MiddleGroup, subGroup, true);
                                AddNewAddressToRaum(dg.GroupAddress, dg.GroupName);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MELMENEX.pp.Utilities.Utilities.WriteLine("Error RCPControls/Addresses/IncludeExternalAddress(): " + ex.Message);
                        MessageBox.Show(ex.Message, ResourceFactory.RManager.GetString("general_#Hinweis"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
					break;
			}
		}

		/// <summary>
		/// Inserts the group into MainGroups before the first entry with a higher address, or at
		/// the end, so the list stays ascending. Example: addresses 0, 1, 3 with a new 2 puts it at
		/// index 2. Then it builds the node, expands the parent, and registers a fresh guid in
		/// NewMainGroups, which makes the group editable and deletable.
		/// </summary>
		public void AddNewMainGroup(TreeNode selectedNode, MainGroup mainGroup, bool include)
		{
			if(mainGroup.middleGroups == null) mainGroup.middleGroups = new ArrayList();
			int i = 0;
			bool insert = false;
			// An equal address is not "greater", so a duplicate lands after the existing one.
			foreach(MainGroup group in MainGroups)
			{
				if(group.address > mainGroup.address)
				{
					MainGroups.Insert(i, mainGroup);
					insert = true;
					break;
				}
				i++;
			}
			if(!insert) MainGroups.Add(mainGroup);

			InsertMainGroup(selectedNode, mainGroup, include);
            MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/AddNewMainGroup(): new maingroup({0}) was created", mainGroup.address.ToString()));

            if(!selectedNode.IsExpanded) selectedNode.Expand();

			// Hier die Guid erzeugen, damit das Element als neu gilt hinzugefügt wurde.
			mainGroup.guid = Guid.NewGuid();
            // Hashtable.Add would throw on a duplicate key, but the guid was just generated.
            NewMainGroups.Add(mainGroup.guid, mainGroup);
		}

		/// <summary>
		/// selectedNode must be a main-group node, because its tag is cast to MainGroup. The middle
		/// group is placed in address order in that main group's list, then gets a guid, a node,
		/// and an entry in NewMiddleGroups.
		/// </summary>
		public void AddNewMiddleGroup(TreeNode selectedNode, MiddleGroup middleGroup, bool include)
		{
			if(middleGroup.subGroups == null) middleGroup.subGroups = new ArrayList();
			int i = 0;
			bool insert = false;
			MainGroup mainGroup = (MainGroup) selectedNode.Tag;
			foreach(MiddleGroup group in mainGroup.middleGroups)
			{
				if(group.address > middleGroup.address)
				{
					mainGroup.middleGroups.Insert(i, middleGroup);
					insert = true;
					break;
				}
				i++;
			}
			if(!insert) mainGroup.middleGroups.Add(middleGroup);

			// Hier die Guid erzeugen, damit das Element als neu gilt hinzugefügt wurde.
			middleGroup.guid = Guid.NewGuid();

			InsertMiddleGroup(selectedNode, middleGroup, include);
            MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/AddNewMiddleGroup(): new middlegroup({0}.{1}) was created", mainGroup.address.ToString(), middleGroup.address.ToString()));

            if(!selectedNode.IsExpanded) selectedNode.Expand();

            NewMiddleGroups.Add(middleGroup.guid, middleGroup);
		}

		/// <summary>
		/// Level-2 style add. It finds the main group from the node or its parent, then finds or
		/// creates the middle group with the given address in that main group's list. The sub group
		/// is placed in address order inside it, then gets a guid, a node and an entry in
		/// NewSubGroups. A middle group created here gets a default name (resource text plus its
		/// address) and is registered as new, but gets no tree node.
		/// </summary>
		public void AddNewSubGroup(TreeNode selectedNode, int middleGroupAddress, SubGroup subGroup, bool include)
		{
			int i = 0;
			bool insert = false;
			MainGroup mainGroup;
			if(selectedNode.Tag is MainGroup) mainGroup = (MainGroup) selectedNode.Tag;
			else mainGroup = (MainGroup) selectedNode.Parent.Tag;

			// Entweder wird eine bereits Vorhandene Mittelgruppe von der Aufbaumethode gefunden, oder die Mittelgruppe wird neu
			// angelegt.
			MiddleGroup middleGroup = new MiddleGroup();
			// Example: existing middle addresses 0 and 4 with middleGroupAddress 2: the loop stops
			// at 4 and inserts a new middle group at index 1. With address 4 it reuses the
			// existing group instead.
			foreach(MiddleGroup group in mainGroup.middleGroups)
			{
                // Falls es die MiddleGroup noch nicht gibt wird die neue MiddleGroup sortiert eingefügt 
				if(group.address > middleGroupAddress)
				{
					middleGroup.address = middleGroupAddress;

                    middleGroup.name = ResourceFactory.RManager.GetString("addresses_MiddleGroupDefaultName_#Mittelgrupp") + middleGroupAddress.ToString();
					middleGroup.subGroups = new ArrayList();

					// Hier die Guid erzeugen, damit das Element als neu gilt hinzugefügt wurde.
					middleGroup.guid = Guid.NewGuid();
					mainGroup.middleGroups.Insert(i, middleGroup);
					NewMiddleGroups.Add(middleGroup.guid, middleGroup);
					insert = true;
					break;
				}
                else if (group.address == middleGroupAddress)
                {
                    middleGroup = group;
                    insert = true;
                    break;
                }
				i++;
			}
			
            // Die MiddleGroup wird an das Ende der Liste angehängt 
			if(!insert)
			{
				middleGroup.address = middleGroupAddress;

                middleGroup.name = ResourceFactory.RManager.GetString("addresses_MiddleGroupDefaultName_#Mittelgrupp") + middleGroupAddress.ToString();
				middleGroup.subGroups = new ArrayList();

				// Hier die Guid erzeugen, damit das Element als neu gilt hinzugefügt wurde.
				middleGroup.guid = Guid.NewGuid();
				mainGroup.middleGroups.Add(middleGroup);
				NewMiddleGroups.Add(middleGroup.guid, middleGroup);
			}

			// The flag and index are reset because the same pattern is reused for the sub-group
			// list.
			insert = false;
			i = 0;
			foreach(SubGroup group in middleGroup.subGroups)
			{
				if(group.address > subGroup.address)
				{
					middleGroup.subGroups.Insert(i, subGroup);
					insert = true;
					break;
				}
				i++;
			}
			if(!insert) middleGroup.subGroups.Add(subGroup);

			// Hier die Guid erzeugen, damit das Element als neu gilt hinzugefügt wurde.
			subGroup.guid = Guid.NewGuid();

			InsertSubGroup(selectedNode, middleGroupAddress, subGroup, include);
            MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/AddNewSubGroup(): new subgroup({0}.{1}.{2}) was created", mainGroup.address.ToString(), middleGroup.address.ToString(), subGroup.address.ToString()));
            if(!selectedNode.IsExpanded) selectedNode.Expand();
            NewSubGroups.Add(subGroup.guid, subGroup);
		}

		/// <summary>
		/// Level-3 add under a middle-group node, whose tag is cast to MiddleGroup. It keeps the
		/// sub list in address order, then creates the node with the middle group's address.
		/// </summary>
		public void AddNewSubGroup(TreeNode selectedNode, SubGroup subGroup, bool include)
		{
			int i = 0;
			bool insert = false;
			MiddleGroup middleGroup = (MiddleGroup) selectedNode.Tag;
			foreach(SubGroup group in middleGroup.subGroups)
			{
				if(group.address > subGroup.address)
				{
					middleGroup.subGroups.Insert(i, subGroup);
					insert = true;
					break;
				}
				i++;
			}
			if(!insert) middleGroup.subGroups.Add(subGroup);

			// Hier die Guid erzeugen, damit das Element als neu gilt hinzugefügt wurde.
			subGroup.guid = Guid.NewGuid();
			
			InsertSubGroup(selectedNode, middleGroup.address, subGroup, include);
            NewSubGroups.Add(subGroup.guid, subGroup);
            MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/AddNewSubGroup(): new subgroup({0}.{1}) was created", middleGroup.address.ToString(), subGroup.address.ToString()));
		}

		/// <summary>
		/// Deletes the selected external entry. PP deletes only new actions, after confirmation
		/// when they are still linked, and removes the node, the grid rows, the NewActions entry
		/// and the room copy. ETS deletes only new groups: it removes matching room actions and
		/// their associations, takes the group out of the model, records it in
		/// RemovedAddressGroups, and removes the node last.
		/// </summary>
		private void deleteExternal_Address(object sender, EventArgs e)
		{
			TreeNode selectedNode = externalAddresses.SelectedNode;
			switch(MainApplication)
			{
				case MainApplication.PP:
					// Nodes other than actions are ignored in PP.
					if(selectedNode.Tag is IAction)
					{
						IAction act = (IAction) selectedNode.Tag;
						// Actions that were not created in this session are left untouched without
						// any message.
						if (!IsActionNew(act)) return;
						else if (RemoveMessage(act))
						{
							switch(MainApplication)
							{
								case MainApplication.PP:
									RemoveAssociationsFromActionPP(act);
									break;
								case MainApplication.ETS:
									RemoveAssociationsFromActionETS(act);
									break;
							}
							selectedNode.Remove();
							NewActions.Remove(act.ItemID);

							// Removes the room copy of the action through DeleteActionFromRaum,
							// which deletes from the collection only. The following line deletes
							// the action from the room the action itself belongs to.
							DeleteActionFromRaum(act);

                            // Die Aktionen stecken abgekoppelt vom Raum in der Listbox und müssen manuell vom Raum entfernt werden.
							act.Room.Actions.Delete(act);
						}
					}
					break;
				case MainApplication.ETS:
					// Deleting a main group also deletes every external room action whose main
					// part matches, after one general confirmation.
					if(selectedNode.Tag is MainGroup)
					{
						if (!IsSelectedNodeNew(selectedNode)) return;
						else if(!RemoveMainOrMiddleGroupMessage()) return;

                        // The loop runs backwards by index, so deleting the current action does
                        // not shift the indexes still to be visited.
                        for (int i = Room.Actions.Count; i > 0; i--)
                        {
                            IAction action = Room.Actions.Item(i - 1);
                            GroupAddress groupAddr = new GroupAddress(action.GroupAddress, AddressLevel);
                            if (!IsInternal(action) && ((MainGroup)selectedNode.Tag).address == groupAddr.MainGroup)
                            {
                                switch (MainApplication)
                                {
                                    case MainApplication.PP:
                                        RemoveAssociationsFromActionPP(action);
                                        break;
                                    case MainApplication.ETS:
                                        RemoveAssociationsFromActionETS(action);
                                        break;
                                }
                               
                                DeleteActionFromRaum(action);
                            }
                        }

                        // Update des Hauptordneres
						if(MainGroups.Contains((MainGroup) selectedNode.Tag)) MainGroups.Remove((MainGroup) selectedNode.Tag);
						// The deleted group is remembered by guid and removed from NewMainGroups,
						// so it no longer counts as new.
						RemovedAddressGroups.Add(((MainGroup) selectedNode.Tag).guid, ((MainGroup) selectedNode.Tag));
                        NewMainGroups.Remove(((MainGroup)selectedNode.Tag).guid);
					}
					else if (selectedNode.Tag is MiddleGroup)
					{
						if (!IsSelectedNodeNew(selectedNode)) return;
						else if(!RemoveMainOrMiddleGroupMessage()) return;

                        // Same backward sweep as for main groups, matching both middle and main
                        // parts of each external action.
                        for (int i = Room.Actions.Count; i > 0; i--)
                        {
                            IAction action = Room.Actions.Item(i - 1);
                            GroupAddress groupAddr = new GroupAddress(action.GroupAddress, AddressLevel);
                            if (!IsInternal(action) && ((MiddleGroup)selectedNode.Tag).address == groupAddr.MiddleGroup && ((MainGroup)selectedNode.Parent.Tag).address == groupAddr.MainGroup)
                            {
                                switch (MainApplication)
                                {
                                    case MainApplication.PP:
                                        RemoveAssociationsFromActionPP(action);
                                        break;
                                    case MainApplication.ETS:
                                        RemoveAssociationsFromActionETS(action);
                                        break;
                                }
                               
                                DeleteActionFromRaum(action);
                            }
                        }
						// Die Mittelgruppe wird aus jeder Hauptgruppe entfernt, die sie enthält
						foreach(MainGroup main in MainGroups)
						{
							if(main.middleGroups.Contains((MiddleGroup) selectedNode.Tag))
								main.middleGroups.Remove((MiddleGroup) selectedNode.Tag);
						}

						// Update der Mittelgruppe
						RemovedAddressGroups.Add(((MiddleGroup) selectedNode.Tag).guid, ((MiddleGroup) selectedNode.Tag));
						NewMiddleGroups.Remove(((MiddleGroup) selectedNode.Tag).guid);
					}
					else if (selectedNode.Tag is SubGroup)
					{
                        if (!IsSelectedNodeNew(selectedNode)) return;
                        // At level 3 an action matches when main, middle and sub parts all equal
                        // the node's path. At level 2 only main and sub are compared.
                        if(AddressLevel == 3)
						{
							// Wenn die Untergruppe verwendet wurde, kann sie nicht gelöscht werden.
							foreach(IAction act in Room.Actions)
							{
								// The number is split per action. Internal actions never match,
								// because they share the number space but not the meaning.
								GroupAddress groupAddress = new GroupAddress(act.GroupAddress, AddressLevel);
								if(!IsInternal(act) &&
                                    ((SubGroup)selectedNode.Tag).address == groupAddress.SubGroup && 
                                    ((MiddleGroup)selectedNode.Parent.Tag).address == groupAddress.MiddleGroup &&
                                    ((MainGroup)selectedNode.Parent.Parent.Tag).address == groupAddress.MainGroup)
								{
									// On "No" the whole delete stops, so the sub group stays in
									// the tree and the model.
									if(RemoveMessage(act))
									{
										switch(MainApplication)
										{
											case MainApplication.PP:
												RemoveAssociationsFromActionPP(act);
												break;
											case MainApplication.ETS:
												RemoveAssociationsFromActionETS(act);
												break;
										}
                                        DeleteActionFromRaum(act);
                                        // The break ends the foreach right after the collection
                                        // was modified, so the enumerator is not advanced again.
                                        // Only the first matching action is removed.
                                        break;
									}
									else return;
								} 
							}

							// Hier wird die Untergruppe aus der in der Struktur enthaltenen Liste entfernt, das Löschen wird in die Liste der
							// gelöschten Objekten aufgenommen, zu Löschen der Daten ins Projektfile, neue Objekte müssen nicht in die Liste aufgenommen werden.
							foreach(MainGroup main in MainGroups)
							{
								// The sub group is removed from every middle group that lists it,
								// not only from its parent.
								foreach(MiddleGroup middle in main.middleGroups)
								{
									if(middle.subGroups.Contains((SubGroup) selectedNode.Tag))
                                        middle.subGroups.Remove((SubGroup)selectedNode.Tag);
								}
							}
						}
						else
						{
							// Wenn die Untergruppe verwendet wurde, kann sie nicht gelöscht werden.
							foreach(IAction act in Room.Actions)
							{
								GroupAddress groupAddress = new GroupAddress(act.GroupAddress, AddressLevel);
                                if(!IsInternal(act) && ((SubGroup)selectedNode.Tag).address == groupAddress.SubGroup && ((MainGroup)selectedNode.Parent.Tag).address == groupAddress.MainGroup)
								{
									if(RemoveMessage(act))
									{
										switch(MainApplication)
										{
											case MainApplication.PP:
												RemoveAssociationsFromActionPP(act);
												break;
											case MainApplication.ETS:
												RemoveAssociationsFromActionETS(act);
												break;
										}
                                        DeleteActionFromRaum(act);
                                        break;
									}
									else return;
								} 
							}

							// Hier wird die Untergruppe aus der in der Struktur enthaltenen Liste entfernt, das Löschen wird in die Liste der
							// gelöschten Objekten aufgenommen, zu Löschen der Daten ins Projektfile, neue Objekte müssen nicht in die Liste aufgenommen werden.
							foreach(MainGroup main in MainGroups)
							{
								foreach(MiddleGroup middle in main.middleGroups)
								{
									if(middle.subGroups.Contains((SubGroup) selectedNode.Tag))
                                        middle.subGroups.Remove((SubGroup)selectedNode.Tag);	
								}
							}
						}

						// Recorded as removed and unregistered as new before the node goes, in the
						// same way as for main and middle groups.
						RemovedAddressGroups.Add(((SubGroup) selectedNode.Tag).guid, (SubGroup) selectedNode.Tag);
                        NewSubGroups.Remove(((SubGroup)selectedNode.Tag).guid);
                    }
                    else return;
					// Reached only for group nodes. Every other tag returns earlier.
					selectedNode.Remove();
					break;
			}
		}

		/// <summary>
		/// Asks only when HasAssociations reports links. Unlinked actions return true without a
		/// prompt. A Yes/No box returns only Yes or No, so the trailing true is reached only for
		/// unlinked actions.
		/// </summary>
		private bool RemoveMessage(IAction action)
		{
			if(HasAssociations(action))
			{
				string strMsg = string.Format("{0}\n\n{1} {2}\n{3}\n\n{4}", 
                    ResourceFactory.RManager.GetString("allgemein_#Wichtiger Hinweis!"),
                    ResourceFactory.RManager.GetString("addresses_#Die Aktion"),
					GroupAddress.FormatAddress(action.Name, action.GroupAddress, AddressLevel),
                    ResourceFactory.RManager.GetString("addresses_#ist noch mit einem Gerät verknüpft."), 
                    ResourceFactory.RManager.GetString("allgemein_#Wollen Sie trotzdem löschen?"));
                DialogResult result = MessageBox.Show(strMsg, ResourceFactory.RManager.GetString("general_#Frage an den Benutzer"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				switch(result)
				{
					case DialogResult.Yes:
						return true;
					case DialogResult.No:
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Always asks, because main and middle groups may cover linked sub addresses. Any result
		/// other than Yes counts as no.
		/// </summary>
		private bool RemoveMainOrMiddleGroupMessage()
		{
			string strMsg = string.Format("{0}\n\n{1}\n\n{2}", ResourceFactory.RManager.GetString("allgemein_#Wichtiger Hinweis!"),
                ResourceFactory.RManager.GetString("groups_#Es können noch einige Verknüpfungen mit Geräten vorhanden sein."), 
                ResourceFactory.RManager.GetString("allgemein_#Wollen Sie trotzdem löschen?"));
			DialogResult result = MessageBox.Show(strMsg, ResourceFactory.RManager.GetString("general_#Frage an den Benutzer"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			switch(result)
			{
				case DialogResult.Yes:
					return true;
				case DialogResult.No:
					return false;
			}
			return false;
		}

		/// <summary>
		/// Finds the first external room action with the same number as the given one and clears
		/// its associations. Each association is deleted through the grid and its first row with
		/// the same association ItemID is removed. The outer break stops after that first room
		/// action.
		/// </summary>
		private void RemoveAssociationsFromActionPP(IAction action)
		{
			object obj;
			foreach(IAction act in Room.Actions)
			{
				if(!IsInternal(act) && action.GroupAddress == act.GroupAddress)
				{
					// Runs backwards by index, because DeleteAssociation may take the association
					// out of this list.
					for(int i = act.Associations.Count; i > 0; i--)
					{
						IAssociation assoc = act.Associations.Item(i - 1);
						FunctionView.GridFunctionView.DeleteAssociation(assoc);
						for(int j = 0; j < FunctionView.GridFunctionView.Rows.Count; j++)
						{
							obj = FunctionView.GridFunctionView.GetItem(j).Tag;
							if(obj is IAssociation && assoc.ItemID == ((IAssociation) obj).ItemID)
							{
								// Breaking right after Rows.Remove means the shifted row indexes
								// are never reused in this scan.
								FunctionView.GridFunctionView.Rows.Remove(j);
								break;
							}
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Like the PP variant, but it uses the given action's own associations instead of looking
		/// up the room copy by number.
		/// </summary>
		private void RemoveAssociationsFromActionETS(IAction action)
		{
			object obj;
			for(int i = action.Associations.Count; i > 0; i--)
			{
				IAssociation assoc = action.Associations.Item(i - 1);
				FunctionView.GridFunctionView.DeleteAssociation(assoc);
				for(int j = 0; j < FunctionView.GridFunctionView.Rows.Count; j++)
				{
					obj = FunctionView.GridFunctionView.GetItem(j).Tag;
					if(obj is IAssociation && assoc.ItemID == ((IAssociation) obj).ItemID)
					{
						FunctionView.GridFunctionView.Rows.Remove(j);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Depth-first search for an action or sub-group node with the given full number. Sub
		/// groups are compared by groupAddress (the combined number), not by their part address.
		/// Action and sub-group nodes are not searched below; every other node, such as room,
		/// function, main or middle, is recursed into.
		/// </summary>
		private TreeNode FindNode(TreeNode parent, int groupAddress)
		{
			foreach(TreeNode node in parent.Nodes)
			{	
				if(node.Tag is IAction)
				{
					if(((IAction) node.Tag).GroupAddress == groupAddress) return node;
				}
				else if(node.Tag is SubGroup)
				{
					if(((SubGroup) node.Tag).groupAddress == groupAddress) return node;
				}
				else
				{
                    TreeNode foundNode = null;
					foundNode = FindNode(node, groupAddress);
					if(foundNode != null) return foundNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Starts from each top-level node, so the top-level nodes themselves are never compared,
		/// only their descendants.
		/// </summary>
		public TreeNode FindNodeWithGroupAddress(int groupAddress)
		{
			TreeNode newNode = null;
			foreach(TreeNode node in externalAddresses.Nodes)
			{
				newNode = FindNode(node, groupAddress);
				if(newNode != null) return newNode;
			}
			return newNode;
		}

		/// <summary>
		/// Edits the selected external entry. PP reopens DefineAction on a new action, then
		/// relabels or moves its node and updates the room copy found by the old number. ETS
		/// reopens DefineGroup on a new group, relabels it, and renumbers and renames every room
		/// action below it.
		/// </summary>
		public void ChangeExternalAddress()
		{
			TreeNode selectedNode = externalAddresses.SelectedNode;
			switch(MainApplication)
			{
				case MainApplication.PP:
                    // The cast requires an action to be selected. The popup and the double-click
                    // handler only call this for new actions.
                    if (!IsActionNew(((IAction)selectedNode.Tag))) return;
                    {
                        int oldAddr;
                        DefineAction da = new DefineAction();
                        da.Device = Device;
                        da.Room = Room;
                        da.AddressLevel = AddressLevel;
                        da.NewAddress = false;
                        MELMENEX.pp.BLogic.IAction act = (MELMENEX.pp.BLogic.IAction)selectedNode.Tag;
                        da.Action = act;
                        // Captured before the dialog, because the room copy must be found by its
                        // old number after the action is changed.
                        oldAddr = act.GroupAddress;
                        da.GroupAddress = new GroupAddress(act.GroupAddress, AddressLevel);
                        if(da.ShowDialog() == DialogResult.OK)
                        {
                            OnProjectChanged(null, EventArgs.Empty);
                            // Erst überprüfen, ob der Raum funktionell geändert wurde
                            TreeNode parent = selectedNode.Parent;
                            // If the dialog moved the action to another room or function, the node
                            // is removed and inserted again under the new parent. Otherwise only
                            // its label changes.
                            switch(ViewType)
                            {
                                case RoomView.RA:
                                case RoomView.FRA:
                                    IRoom room = (IRoom) parent.Tag;
                                    if (room.Equals(act.Room))
                                    {
                                        selectedNode.Text = GroupAddress.FormatAddress(act.Name, act.GroupAddress, AddressLevel);
                                    }
                                    else
                                    {
                                        // InsertNewAction adds the action to NewActions only if
                                        // the key is missing, so the action stays editable.
                                        selectedNode.Remove();
                                        InsertNewAction(act, false);
                                    }
                                    break;
                                case RoomView.RFA:
                                case RoomView.FA:
                                    IFunction function = (IFunction) parent.Tag;
                                    if (function.Equals(act.Function))
                                    {
                                        selectedNode.Text = GroupAddress.FormatETSAddress(act.Name, act.GroupAddress);
                                    }
                                    else
                                    {
                                        selectedNode.Remove();
                                        InsertNewAction(act, false);
                                    }
                                    break;
                            }
                            // Updates the first room action with the old number, then redraws the
                            // grid's communication-object rows.
                            ChangeActionFromRaum(oldAddr, act);
                            RefreshFunctionView();
                        }
                    }
					break;
				// Only new groups may be changed. The main and middle cases rename every sub below
				// them, and the sub case changes one room action.
				case MainApplication.ETS:
					if(!IsSelectedNodeNew(selectedNode)) return;
					{
						DefineGroup dg = new DefineGroup();
						dg.NewAddress = false;
						dg.AddressLevel = AddressLevel;
						dg.GroupAddress = new GroupAddress(AddressLevel);
						dg.Room = Room;

						// Holds only the edited level's part (main, middle or sub), not a full
						// number. The old full numbers are rebuilt from it below.
						int oldAddr = 0;
						if(selectedNode.Tag is MainGroup)
						{
								MainGroup mg = (MainGroup) selectedNode.Tag;
								dg.MainGroups = MainGroups;
								dg.GroupName = mg.name;
								dg.GroupAddress.MainGroup = mg.address;
								dg.GroupAddressType = GroupAddressType.Main;
								dg.MiddleGroups = ((MainGroup) selectedNode.Tag).middleGroups;
								oldAddr = mg.address;
						}
						else if(selectedNode.Tag is MiddleGroup)
						{
								MiddleGroup midg = (MiddleGroup) selectedNode.Tag;
								dg.MiddleGroups = ((MainGroup)selectedNode.Parent.Tag).middleGroups;
								dg.GroupName = midg.name;
								dg.GroupAddress.MainGroup = ((MainGroup) selectedNode.Parent.Tag).address;
								dg.GroupAddress.MiddleGroup = midg.address;
								dg.GroupAddressType = GroupAddressType.Middle;
								dg.SubGroups = ((MiddleGroup) selectedNode.Tag).subGroups;
								oldAddr = midg.address;
						}
						else if(selectedNode.Tag is SubGroup)
						{
								SubGroup sg = (SubGroup) selectedNode.Tag;
                                if(AddressLevel == 2)
								{
									dg.MiddleGroups = ((MainGroup) selectedNode.Parent.Tag).middleGroups;
									dg.GroupAddress.MainGroup = ((MainGroup) selectedNode.Parent.Tag).address;
									dg.GroupAddress.SubGroup = ((SubGroup) selectedNode.Tag).address;
								}
								else
								{
									dg.SubGroups = ((MiddleGroup) selectedNode.Parent.Tag).subGroups;
									dg.MiddleGroups = ((MainGroup) selectedNode.Parent.Parent.Tag).middleGroups;
									dg.GroupAddress.MainGroup = ((MainGroup) selectedNode.Parent.Parent.Tag).address;
									dg.GroupAddress.MiddleGroup = ((MiddleGroup) selectedNode.Parent.Tag).address;
								}
								dg.GroupName = sg.name;
								dg.GroupAddress.SubGroup = sg.address;
								oldAddr = sg.address;
								dg.GroupAddressType = GroupAddressType.Sub;
						}
						else
						{
								throw new NotSupportedException("Unbekannter Gruppentyp.");
						}

						if(dg.ShowDialog() == DialogResult.OK)
						{
							OnProjectChanged(null, EventArgs.Empty);
							// The dialog's type was set from the node's tag above, so the cast in
							// each case matches the selected node.
							switch(dg.GroupAddressType)
							{
								case GroupAddressType.Main:
                                    MainGroup mGroup = (MainGroup)selectedNode.Tag;
                                    mGroup.address = dg.GroupAddress.MainGroup;
                                    mGroup.name = dg.GroupName;
                                    selectedNode.Text = GroupAddress.FormatETSAddress(mGroup.name, mGroup.address);
                                    // Old and new numbers differ only in the main part. The middle
                                    // and sub parts are filled in per sub group inside the loops.
                                    GroupAddress oldGroupAddress = new GroupAddress(AddressLevel);
                                    oldGroupAddress.SubGroup = 0;
                                    oldGroupAddress.MiddleGroup = 0;
                                    oldGroupAddress.MainGroup = oldAddr;
                                    GroupAddress newGroup = new GroupAddress(AddressLevel);
                                    newGroup.MainGroup = mGroup.address;
                                    // Name slots: index 0 is the sub name, then the middle name at
                                    // level 3, then the main name. Example at level 3: [sub,
                                    // middle, main]. Slots are replaced by RemoveAt followed by
                                    // Insert.
                                    ArrayList groupNames = new ArrayList();
                                    groupNames.Insert(0, "");
                                    if (AddressLevel == 3)
                                    {
                                        groupNames.Insert(1, "");
                                        groupNames.Insert(2, mGroup.name);
                                    }
                                    else
                                    {
                                        groupNames.Insert(1, mGroup.name);
                                    }



									// Each sub group below the main group turns into one
									// ChangeAddressFromRaum call, from the old full number to the
									// new one.
									foreach(MiddleGroup middleGroup in mGroup.middleGroups)
									{
                                        oldGroupAddress.MiddleGroup = middleGroup.address;
                                        newGroup.MiddleGroup = middleGroup.address;

                                        if (AddressLevel == 3)
                                        {
                                            groupNames.RemoveAt(1);
                                            groupNames.Insert(1, middleGroup.name);
                                        }

                                        foreach (SubGroup subGroup in middleGroup.subGroups)
                                        {
                                            oldGroupAddress.SubGroup = subGroup.address;

                                            // Only slot 0 changes per sub group. The outer slots
                                            // stay from the loop above.
                                            groupNames.RemoveAt(0);
                                            groupNames.Insert(0, subGroup.name);
                                            
                                            newGroup.SubGroup = subGroup.address;
                                            newGroup.SetName(groupNames);

                                            ChangeAddressFromRaum(oldGroupAddress.Number, newGroup);
                                        }
									}
                                    groupNames.Clear();

                                    RefreshFunctionView();
									break;
								// Same as the main case, with the middle part changing and the
								// main part fixed from the parent node.
								case GroupAddressType.Middle:
									MiddleGroup middleGroup1 = (MiddleGroup) selectedNode.Tag;
									middleGroup1.address = dg.GroupAddress.MiddleGroup;
									middleGroup1.name = dg.GroupName;
									selectedNode.Text = GroupAddress.FormatETSAddress(middleGroup1.name, middleGroup1.address);
									
									MainGroup mg = (MainGroup) selectedNode.Parent.Tag;

                                    GroupAddress oldGA = new GroupAddress(AddressLevel);
                                    oldGA.SubGroup = 0;
                                    oldGA.MiddleGroup = oldAddr;
                                    oldGA.MainGroup = mg.address;
                                    GroupAddress newG = new GroupAddress(AddressLevel);
                                    newG.MainGroup = mg.address;
                                    newG.MiddleGroup = middleGroup1.address;
                                    newG.SubGroup = 0;
                                    ArrayList groupNam = new ArrayList();
                                    groupNam.Insert(0, "");
                                    if (AddressLevel == 3)
                                    {
                                        groupNam.Insert(1, middleGroup1.name);
                                        groupNam.Insert(2, mg.name);
                                    }
                                    else
                                    {
                                        groupNam.Insert(1, mg.name);
                                    }

                                    foreach (SubGroup subGroup in middleGroup1.subGroups)
									{
										oldGA.SubGroup = subGroup.address;
                                        newG.SubGroup = subGroup.address;

                                        groupNam.RemoveAt(0);
                                        groupNam.Insert(0, subGroup.name);
                                        newG.SetName(groupNam);

										ChangeAddressFromRaum(oldGA.Number, newG);
									}
                                    groupNam.Clear();

                                    RefreshFunctionView();
                                    break;
								// Only one room action changes. Its old number is rebuilt from the
								// parents and the old sub part.
								case GroupAddressType.Sub:
									SubGroup subGroup1 = (SubGroup) selectedNode.Tag;
									subGroup1.address = dg.GroupAddress.SubGroup;
									subGroup1.name = dg.GroupName;
									selectedNode.Text = GroupAddress.FormatETSAddress(subGroup1.name, subGroup1.address);
                                    GroupAddress oldGA1, newG1;
                                    ArrayList groupNam1;
                                    if (AddressLevel == 3)
                                    {
                                        MiddleGroup mg1 = (MiddleGroup)selectedNode.Parent.Tag;
                                        MainGroup mg2 = (MainGroup)selectedNode.Parent.Parent.Tag;
                                        oldGA1 = new GroupAddress(AddressLevel);
                                        oldGA1.SubGroup = oldAddr;
                                        oldGA1.MiddleGroup = mg1.address;
                                        oldGA1.MainGroup = mg2.address;
                                        newG1 = new GroupAddress(AddressLevel);
                                        newG1.MainGroup = mg2.address;
                                        newG1.MiddleGroup = mg1.address;
                                        newG1.SubGroup = subGroup1.address;
                                        groupNam1 = new ArrayList(3);
                                        groupNam1.Insert(0, subGroup1.name);
                                        groupNam1.Insert(1, mg1.name);
                                        groupNam1.Insert(2, mg2.name);
                                        newG1.SetName(groupNam1);
                                        groupNam1.Clear();
                                    }
                                    else
                                    {
                                        MainGroup mg2 = (MainGroup)selectedNode.Parent.Tag;
                                        oldGA1 = new GroupAddress(AddressLevel);
                                        oldGA1.SubGroup = oldAddr;
                                        oldGA1.MainGroup = mg2.address;
                                        newG1 = new GroupAddress(AddressLevel);
                                        newG1.MainGroup = mg2.address;
                                        newG1.SubGroup = subGroup1.address;
                                        groupNam1 = new ArrayList();
                                        groupNam1.Insert(0, subGroup1.name);
                                        groupNam1.Insert(1, mg2.name);
                                        newG1.SetName(groupNam1);
                                        groupNam1.Clear();
                                    }
									
                                    // Renumbers the first room action with the old number and
                                    // gives it the name built from the path.
                                    ChangeAddressFromRaum(oldGA1.Number, newG1);
									
									RefreshFunctionView();
									break;
								default:
									throw new NotSupportedException("Unbekannter Gruppentyp.");
							}
						}
					}
					break;
			}
		}

		private void changeExternal_Address(object sender, EventArgs e)
		{
			ChangeExternalAddress();
		}

		/// <summary>
		/// Collapses and re-expands the node of each grid row whose item is a communication object,
		/// so the grid redraws it after actions change.
		/// </summary>
		private void RefreshFunctionView()
		{
            object tag;
            // Rows.Count is read again on every pass, because collapsing and expanding can change
            // the number of rows.
            for(int i = 0; i < FunctionView.GridFunctionView.Rows.Count; i++)
            {
                tag = FunctionView.GridFunctionView.GetItem(i).Tag;
                if(tag is CommunicationObject)
                {
                    Item item = FunctionView.GridFunctionView.GetItem(i);
                    Cell cell = (Cell) FunctionView.GridFunctionView[i, item.Level];
                    FunctionView.GridFunctionView.CollapseNode(cell, false);
                    FunctionView.GridFunctionView.ExpandNodeFV(cell.Row);
                }                
            }
		}

        /// <summary>
        /// Returns the first external room action with that number, or null. Internal actions with
        /// the same number are skipped.
        /// </summary>
        private IAction GetAction(int oldAddress)
        {
            foreach(IAction action in Room.Actions)
            {
                if (!IsInternal(action) && oldAddress == action.GroupAddress)
                {
                    return action;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the external action found by the old number to the new number and name, then
        /// redraws the communication-object rows. An action with that old number must exist,
        /// because the result is dereferenced at once.
        /// </summary>
        private void UpdateSubGroupInAssociations(int oldAddress, GroupAddress newGroupAddress)
        {
            object tag;
            IAction action = GetAction(oldAddress);
            action.GroupAddress = newGroupAddress.Number;
            action.Name = newGroupAddress.Name;

            for(int i = 0; i < FunctionView.GridFunctionView.Rows.Count; i++)
            {
                tag = FunctionView.GridFunctionView.GetItem(i).Tag;
                if(tag is Device)
                {
                    HasAssociationsWithAction_Device((IDevice) tag, action);
                }

                if(tag is CommunicationObject)
                {
                    Item item = FunctionView.GridFunctionView.GetItem(i);
                    Cell cell = (Cell) FunctionView.GridFunctionView[i, item.Level];
                    FunctionView.GridFunctionView.CollapseNode(cell, false);
                    FunctionView.GridFunctionView.ExpandNodeFV(cell.Row);
                }                
            }
        }

        /// <summary>
        /// Addresses of 32767 and above count as exhausted.
        /// </summary>
        private bool ExistsFreeInternalAddress()
        {
            uint nextInternalAddress = GetNextFreeInternalAddress();
            if(nextInternalAddress >= 32767) return false;
            return true;

        }

		/// <summary>
		/// Returns the smallest positive number not used by an internal address. Example: {1, 2,
		/// 4}: 1 and 2 are taken, 3 is not, so it returns 3. With {1, 2, 3} the candidate reaches
		/// 4, which exceeds Count, and 4 is returned. With an empty list it returns 1.
		/// </summary>
		private uint GetNextFreeInternalAddress()
		{
			uint newInternAddress = 1;
			bool found = false;
			// At most Count numbers can be taken, so some candidate from 1 to Count + 1 is always
			// free. Stopping once the candidate exceeds Count is therefore enough.
			while(newInternAddress <= InternalAddresses.Count)
			{
				found = false;
				foreach(InternalAddress ia in InternalAddresses)
				{
					found = false;
					if(ia.Address == newInternAddress)
					{
						found = true;
						newInternAddress++;
						break;
					}
				}
                if (!found) return newInternAddress;
			}
			return newInternAddress;
		}

		/// <summary>
		/// On OK the address goes into the list, the tree, and the room as an internal switch
		/// action, in that order.
		/// </summary>
		public void IncludeInternalAddress()
		{
			DefineInternalAddress dia = new DefineInternalAddress();
			dia.NewAddress = true;
			dia.InternalAddresses = InternalAddresses;
			dia.Address.Address = GetNextFreeInternalAddress();
			if(dia.ShowDialog() == DialogResult.OK)
			{
                OnProjectChanged(null, EventArgs.Empty);
				InternalAddresses.Add(dia.Address);
				AddInternalAddress(dia.Address, true);

                AddNewInternalActionToRaum((int) dia.Address.Address, dia.Address.Name);
			}
		}

		private void includeInternal_Address(object sender, EventArgs e)
		{
			IncludeInternalAddress();
		}

		/// <summary>
		/// Skipped when a communication object is set and cannot connect. With include, the node is
		/// inserted before the selected internal node, or appended under the root when the root or
		/// no node is selected. The root Nodes[0] must exist.
		/// </summary>
		public void AddInternalAddress(InternalAddress address, bool include)
		{
			if(CommunicationObject != null && !GroupAddress.CanConnect(Room.Actions, address, communicationObject)) return;
			int imgIdx = 1;
			TreeNode newNode = new TreeNode(GroupAddress.FormatInternalAddress(address.Name, address.Address), imgIdx, imgIdx);
			newNode.Tag = address;
            if(include)
            {
                TreeNode selectedNode = internalAddresses.SelectedNode;
                if(selectedNode == null || selectedNode.Tag == null)
                {
                    internalAddresses.Nodes[0].Nodes.Add(newNode);
                }
                else
                {
                    internalAddresses.Nodes[0].Nodes.Insert(selectedNode.Index, newNode);
                }
            }
            else
            {
                internalAddresses.Nodes[0].Nodes.Add(newNode);
            }
            if(!internalAddresses.Nodes[0].IsExpanded) internalAddresses.Nodes[0].Expand();
		}

		/// <summary>
		/// Deletes the first internal room action with this number, then removes the address from
		/// the list and the node from the root. The break right after Delete prevents further
		/// enumeration of the changed collection.
		/// </summary>
		private void RemoveInternalAddress(TreeNode selectedNode, InternalAddress ia)
		{
			IActions actions = Room.Actions;
			foreach(IAction action in actions)
			{
				if(IsInternal(action) && ia.Address == action.GroupAddress) 
                {
                    MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/RemoveInternalAddress(): interal address ({0}) was deleted", action.GroupAddress.ToString()));
                    actions.Delete(action);
                    break;
                }
			}

			InternalAddresses.Remove(ia);
			internalAddresses.Nodes[0].Nodes.Remove(selectedNode);
		}

		/// <summary>
		/// Deletes the selected internal address, asking first when it is still linked. A selection
		/// is required, because SelectedNode is dereferenced at once; the popup disables delete
		/// otherwise.
		/// </summary>
		private void deleteInternal_Address(object sender, EventArgs e)
		{
			TreeNode selectedNode = internalAddresses.SelectedNode;
			if(selectedNode.Tag is InternalAddress)
			{
				// With links and Yes, the grid associations are removed before the address itself.
				// With No nothing changes.
				if(((InternalAddress) selectedNode.Tag).HasAssociations)
				{
					string strMsg = string.Format("{0}\n\n{1} {2}\n{3}\n\n{4}", 
                        ResourceFactory.RManager.GetString("allgemein_#Wichtiger Hinweis!"),
                        ResourceFactory.RManager.GetString("addresses_#Die Interne Adresse"),
                        GroupAddress.FormatInternalAddress(((InternalAddress)selectedNode.Tag).Name, ((InternalAddress)selectedNode.Tag).Address),
                        ResourceFactory.RManager.GetString("addresses_#ist noch mit einem Gerät verknüpft."), 
                        ResourceFactory.RManager.GetString("allgemein_#Wollen Sie trotzdem löschen?"));
                    DialogResult result = MessageBox.Show(strMsg, ResourceFactory.RManager.GetString("general_#Frage an den Benutzer"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					switch(result)
					{
						case DialogResult.Yes:
							InternalAddress ia = (InternalAddress)selectedNode.Tag;
							RemoveAssociationsFromAddresse(ia);
							RemoveInternalAddress(selectedNode, ia);
							break;
						case DialogResult.No:
							return;
					}
				}
				else
				{
					InternalAddress ia = (InternalAddress) selectedNode.Tag;
					RemoveInternalAddress(selectedNode, ia);
				}
			}
		}

		/// <summary>
		/// Removes every grid row whose association belongs to an internal action with this number,
		/// then deletes the remaining associations of that action in the grid's room.
		/// </summary>
		private void RemoveAssociationsFromAddresse(InternalAddress ia)
		{
			if(ia.HasAssociations)
			{
				object obj;
				for(int j = 0; j < FunctionView.GridFunctionView.Rows.Count; j++)
				{
					obj = FunctionView.GridFunctionView.GetItem(j).Tag;
					if(obj is IAssociation && IsInternal(((IAssociation) obj).Action) && ((IAssociation) obj).Action.GroupAddress == ia.Address)
					{
						FunctionView.GridFunctionView.DeleteAssociation((IAssociation) obj);
						FunctionView.GridFunctionView.Rows.Remove(j);
						// Stepping back after a removal makes the row that shifted into index j be
						// checked too.
						j--;
					}
				}

				// Hier wird die Action noch einmal aus der FunctionView entfernt
				foreach(IAction action in FunctionView.GridFunctionView.Room.Actions)
				{
					// Only the first internal action with that number is cleared, backwards by
					// index, because deleting shrinks its association list.
					if(IsInternal(action) && ia.Address == action.GroupAddress)
					{
						for(int i = action.Associations.Count; i > 0; i--)
							FunctionView.GridFunctionView.DeleteAssociation(action.Associations.Item(i - 1));
						break;
					}
				}
			}
		}

		/// <summary>
		/// Null when nothing or the root is selected in the internal tree.
		/// </summary>
		public InternalAddress InternalAddress
		{
			get
			{
				TreeNode selectedNode = internalAddresses.SelectedNode;
				if(selectedNode == null || !(selectedNode.Tag is InternalAddress)) return null;
				return (InternalAddress) selectedNode.Tag;
			}
		}

		/// <summary>
		/// Always throws. The matching menu item is built invisible, so this only runs if something
		/// makes that item visible and clicks it.
		/// </summary>
		private void changeInternal_Address(object sender, EventArgs e)
		{
			Trace.WriteLine("Ist im Pflichtenheft V1.0 nicht als Option definiert.");
			throw new NotSupportedException("Ist im Pflichtenheft V 1.0 nicht als Option definiert.");
		}

		
		/// <summary>
		/// Created on first read and keyed by action ItemID. Membership is what IsActionNew checks.
		/// </summary>
		public Hashtable NewActions
		{
			get
			{
				if(newActions == null) newActions = new Hashtable();
				return newActions;
			}
		}
        /// <summary>
        /// Auskunft, ob die Adresse neu angelegt wurde
        /// </summary>
        /// <param name="action">Die zur Adresse gehörende Aktion aus dem Katalog</param>
        /// <returns>Neu:true, nicht neu:false</returns>
		public bool IsActionNew(IAction action)
		{
			// An action counts as new only if its ItemID was registered by InsertNewAction.
			return NewActions.ContainsKey(action.ItemID);
		}

		/// <summary>
		/// In allen Räumen der Domäne wird gesucht, ob die Adresse schon verwendet wird.
		/// </summary>
        /// <param name="groupAddress">Die zuüberprüfende Adresse</param>
		/// <returns>Eine IAction oder null, wenn der Gruppenadresse noch nicht verwendet wird</returns>
		public IAction GetExternalActionWithGroupAddress(int groupAddress)
		{
			// Walks every room of the device's domain and returns the first action with that
			// number. Internal actions are not excluded here.
			foreach(IRoom room in Device.Room.Domain.Rooms)
			{
				foreach(IAction action in room.Actions)
				{
					if(action.GroupAddress == groupAddress) return action;
				}
			}
			return null;
		}

		/// <summary>
		/// In the RA and RFA views the root's children are rooms, in the FA and FRA views
		/// functions. The first child equal to the action's room or function is returned. When none
		/// matches, the miss is logged and null is returned.
		/// </summary>
		private TreeNode FindFirstParent(TreeNode root, IAction action)
		{
			switch(ViewType)
			{
				case RoomView.RA:
				case RoomView.RFA:
					foreach(TreeNode node in root.Nodes)
					{
						IRoom room = (IRoom) node.Tag;
						if(action.Room.Equals(room)) return node;
					}
					break;
				case RoomView.FA:
				case RoomView.FRA:
					foreach(TreeNode node in root.Nodes)
					{
						IFunction function = (IFunction) node.Tag;
						if(action.Function.Equals(function)) return node;
					}
					break;
			}
			Trace.WriteLine("Der erste Parent wurde nicht gefunden.");
			MELMENEX.pp.Utilities.Utilities.WriteLine("Error RCPControls/Addresses: The first parent was not found.");
            return null;
		}

		/// <summary>
		/// Second level exists only in the RFA view (functions under rooms) and the FRA view (rooms
		/// under functions). A missing function or room node is created. Other views log and return
		/// null.
		/// </summary>
		private TreeNode FindSecondParent(TreeNode parentNode, IAction action)
		{
			switch(ViewType)
			{
				case RoomView.RFA:
					foreach(TreeNode node in parentNode.Nodes)
					{
						IFunction function = (IFunction) node.Tag;
						if(action.Function.Equals(function)) return node;
					}
					// Falls die Funktion bisher nirgendswo vorhanden war, so wird sie hier zugefügt 
					return InsertFunction(parentNode, action.Function);
				case RoomView.FRA:
					foreach(TreeNode node in parentNode.Nodes)
					{
						IRoom room = (IRoom) node.Tag;
						if(action.Room.Equals(room)) return node;
					}
					// Falls der Raum bisher nirgendswo vorhanden war, so wird sie hier zugefügt 
					return InsertRoom(parentNode, action.Room);
			}
			Trace.WriteLine("Der zweite Parent kann nur für die RFA- und FRA-Sicht angefordert werden.");
			MELMENEX.pp.Utilities.Utilities.WriteLine("Error RCPControls/Addresses: The second parent was not found.");
			return null;
		}

		/// <summary>
		/// Hier wird die Action eingefügt, die als neue Action aus den Gruppenadressen ermittelt wurde.
		/// </summary>
		/// <param name="action"></param>
		public void InsertNewAction(IAction action, bool include)
		{
			// The first top-level node is taken as the root, so the tree must already have been
			// filled by one of the Display… methods.
			TreeNode root = externalAddresses.Nodes[0];
			// Zuerst ermitteln, ob es schon einen Knoten beginnend vom Wurzelknoten für die Funktion gibt
			TreeNode firstParent = FindFirstParent(root, action);
			// RA and FA hang actions under the first level. RFA and FRA go one level deeper.
			switch(ViewType)
			{
				case RoomView.RA:
				case RoomView.FA:
					InsertAction(firstParent, action, include);
					break;
				case RoomView.RFA:
				case RoomView.FRA:
					TreeNode secondParent = FindSecondParent(firstParent, action);
					InsertAction(secondParent, action, include);
					break;
				default:
                    MELMENEX.pp.Utilities.Utilities.WriteLine("Error RCPControls/Addresses: addresses_#Unbekannte Ansicht.");
					throw new Exception(ResourceFactory.RManager.GetString("addresses_#Unbekannte Ansicht."));
			}

			// Registering after insertion marks the action as editable. The check keeps a moved
			// action from being added twice.
			if(!NewActions.ContainsKey(action.ItemID)) NewActions.Add(action.ItemID, action);
		}

		/// <summary>
		/// Set before filling the trees to limit them to entries this object can connect to. Null
		/// shows everything.
		/// </summary>
		public ICommunicationObject CommunicationObject
		{
			get { return communicationObject; }
			set
			{
				communicationObject = value;
			}
		}

		/// <summary>
		/// Holds the group-address level, 2 or 3, used for every split, format and branch in this
		/// control.
		/// </summary>
		public int AddressLevel
		{
			get { return addressLevel; }
			set { addressLevel = value; }
		}

		/// <summary>
		/// Formats a full number in the current level's notation through GroupAddress.
		/// </summary>
		private string GroupAddressString(int groupAddress)
		{
			GroupAddress adr = new GroupAddress(groupAddress, AddressLevel);
			return adr.ToString();
		}

		/// <summary>
		/// Recomputes SplitterPosFactor and stores the new position under the same current-user key
		/// that Init reads. The key is opened writable and must exist.
		/// </summary>
		private void splitter2_SplitterMoved(object sender, SplitterEventArgs e)
		{
			SplitterPosFactor = (float)externalAddresses.Size.Height/(float)Size.Height;
			// OpenSubKey returns null for a missing key, so the SetValue call below depends on the
			// key being present.
			RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel", true);
            regKey.SetValue("SplitterPosAddress", splitter2.SplitPosition);
        }

		/// <summary>
		/// Adds the action-view root with image 0 and a null tag. The popups recognise the root by
		/// that null tag.
		/// </summary>
		private TreeNode InsertActionsParentNode()
		{
			int imgIdx = 0;
			TreeNode actionsNode = new TreeNode(ResourceFactory.RManager.GetString("addresses_#Aktionen"), imgIdx, imgIdx);
			externalAddresses.Nodes.Add(actionsNode);
			return actionsNode;
		}
        /// <summary>
        /// Selects how InsertNewAction, FindFirstParent, FindSecondParent and the sort command
        /// interpret node levels.
        /// </summary>
        private RoomView ViewType
        {
            get { return viewType; }
            set { viewType = value; }
        }
		/// <summary>
		/// Fills the tree as rooms, then actions. ViewType and Device are set before Init,
		/// AddressLevel after it. BeginUpdate and EndUpdate keep the tree from repainting during
		/// the build. DisplayActionsFA does the same with functions.
		/// </summary>
		public void DisplayActionsRA(IDevice device, IRooms rooms, int addressLevel, RoomView vt)
		{
            ViewType = vt;
            Device = device;
			Init(MainApplication.PP);
			AddressLevel = addressLevel;
			externalAddresses.BeginUpdate();
			TreeNode rootNode = InsertActionsParentNode();
			foreach(IRoom room in rooms)
			{
				TreeNode roomNode = InsertRoom(rootNode, room);
				InsertActions(roomNode, room.Actions);
			}
			externalAddresses.EndUpdate();
		}

		public void DisplayActionsFA(IDevice device, IFunctions functions, int addressLevel, RoomView vt)
		{
            ViewType = vt;
            Device = device;
			Init(MainApplication.PP);
			AddressLevel = addressLevel;
			externalAddresses.BeginUpdate();
			TreeNode rootNode = InsertActionsParentNode();
			foreach(IFunction function in functions)
			{
				TreeNode functionNode = InsertFunction(rootNode, function);
				InsertActions(functionNode, function.Actions);
			}
			externalAddresses.EndUpdate();
		}

		/// <summary>
		/// Rooms, then functions within each room, then the function's actions in that room.
		/// </summary>
		public void DisplayActionsRFA(IDevice device, IRooms rooms, int addressLevel, RoomView vt)
		{
            ViewType = vt;
            Device = device;
			Init(MainApplication.PP);
			AddressLevel = addressLevel;
			externalAddresses.BeginUpdate();
			TreeNode rootNode = InsertActionsParentNode();
			foreach(IRoom room in rooms)
			{
				TreeNode roomNode = InsertRoom(rootNode, room);
				foreach(IFunction function in room.Functions)
				{
					TreeNode functionNode = InsertFunction(roomNode, function);
                    InsertActions(functionNode, function.ActionsInRoom(room));
				}
			}
			externalAddresses.EndUpdate();
		}

		/// <summary>
		/// Functions, then rooms within each function, then the room's actions of that function.
		/// </summary>
		public void DisplayActionsFRA(IDevice device, IFunctions functions, int addressLevel, RoomView vt)
		{
            ViewType = vt;
            Device = device;
			Init(MainApplication.PP);
			AddressLevel = addressLevel;
			externalAddresses.BeginUpdate();
			TreeNode rootNode = InsertActionsParentNode();
			foreach(IFunction function in functions)
			{
				TreeNode functionNode = InsertFunction(rootNode, function);
				foreach(IRoom room in function.Rooms)
				{
					((Room) room).Project = function.Project;
					// The room's Project is set to the function's project on the line before, so
					// the room's data comes from the project being shown.
					TreeNode roomNode = InsertRoom(functionNode, room);
                    InsertActions(roomNode, room.ActionsOfFunction(function));
				}
			}
			externalAddresses.EndUpdate();
		}

		/// <summary>
		/// Room nodes use image 4 and function nodes image 5, and each carries its model object as
		/// tag for the popups and edits.
		/// </summary>
		private TreeNode InsertRoom(TreeNode parent, IRoom room)
		{
			int imgIdx = 4;
            TreeNode roomNode = new TreeNode(room.Name, imgIdx, imgIdx);
			roomNode.Tag = room;
			parent.Nodes.Add(roomNode);
			return roomNode;
		}

		private TreeNode InsertFunction(TreeNode parent, IFunction function)
		{
			int imgIdx = 5;
			TreeNode functionNode = new TreeNode(function.Name, imgIdx, imgIdx);
			functionNode.Tag = function;
			parent.Nodes.Add(functionNode);
			return functionNode;
		}

		/// <summary>
		/// Set by the Display… methods. PP dialogs and GetExternalActionWithGroupAddress read the
		/// device's room and domain through it.
		/// </summary>
		private IDevice Device
		{
			get { return device; }
			set { device = value; }
		}

		/// <summary>
		/// Assigning null is ignored and keeps the previous project.
		/// </summary>
		public IProject Project
		{
			get { return project; }
			set
			{
				if(value != null)
				{
					project = value;
					IActions actions = project.Actions;
				}
			}
		}

		/// <summary>
		/// Falls back to the first room of the project's first domain when none was set, so Project
		/// must be set before Room is first read.
		/// </summary>
		public IRoom Room
		{
			get
			{
				// The fallback is cached, so later changes to Project do not change Room.
				if(room == null) room = Project.Domains.Item(0).Rooms.Item(0);
				return room;
			}
			set {room = value; }
		}

		/// <summary>
		/// This overload and the next do the same work for IActions and IActionsList, always
		/// appending without include.
		/// </summary>
		private void InsertActions(TreeNode parent, IActions actions)
		{
			foreach(IAction action in actions)
			{
				InsertAction(parent, action, false);
			}
		}

		private void InsertActions(TreeNode parent, IActionsList actions)
		{
			foreach(IAction action in actions)
			{
				InsertAction(parent, action, false);
			}
		}

		/// <summary>
		/// Einfügen einer Action in den Baum.
		/// </summary>
		/// <param name="parent">Vaterknoten</param>
		/// <param name="action">Action, aus der einzelne Knoten erzeugt werden.</param>
		private void InsertAction(TreeNode parent, IAction action, bool include)
		{
			// With a communication object set, actions that cannot connect to it get no node.
			if(CommunicationObject != null && !GroupAddress.CanConnect(Room.Actions, action, communicationObject)) return;
			int imgIdx = 1;
            TreeNode actionNode = new TreeNode(GroupAddress.FormatAddress(action.Name, action.GroupAddress, AddressLevel), imgIdx, imgIdx);
            actionNode.Tag = action;
            if(include)
            {
                // With include, the node goes before the selected action's position in parent, or
                // at the end when a container is selected.
                if(externalAddresses.SelectedNode.Tag is IAction)
                {
                    parent.Nodes.Insert(externalAddresses.SelectedNode.Index, actionNode);
                }
                else
                {
                    parent.Nodes.Add(actionNode);
                }
            }
            else
            {
                parent.Nodes.Add(actionNode);
            }
		}

        /// <summary>
        /// At either level, returns whether the first external room action with that number has
        /// associations. It is false when no such action exists.
        /// </summary>
        private bool HasAssociations(int oldAddr)
        {
            IActions actions = Room.Actions;
            foreach (IAction action in actions)
            {
                GroupAddress groupAddress = new GroupAddress(action.GroupAddress, AddressLevel);
                if (AddressLevel == 3)
                {
                    if (!IsInternal(action) && oldAddr == action.GroupAddress) return action.Associations.Count > 0;
                }
                else
                {
                    if (!IsInternal(action) && oldAddr == action.GroupAddress) return action.Associations.Count > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the concrete Action's InternalAddress flag. Any other IAction implementation makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public bool IsInternal(IAction a)
        {
            return ((Action)a).InternalAddress;
        }

		/// <summary>
		/// Looks only at internal room actions with the same number.
		/// </summary>
		private bool HasAssociations(InternalAddress internalAddress)
		{
			IActions actions = Room.Actions;
			foreach(IAction action in actions)
			{
				if(IsInternal(action) && internalAddress.Address == action.GroupAddress) return action.Associations.Count > 0;
			}
			return false;
		}

		/// <summary>
		/// Checks the action's own associations first, then those of the first external room action
		/// with the same number, because the room copy carries the links.
		/// </summary>
		private bool HasAssociations(IAction action)
		{
			if(action.Associations.Count > 0) return true;

			IActions actions = Room.Actions;
			foreach(IAction act in actions)
			{
				if(!IsInternal(act) && action.GroupAddress == act.GroupAddress) return act.Associations.Count > 0;
			}
			return false;
		}

		/// <summary>
		/// Returns the full number of the first missing main address. MainGroups must be ascending
		/// from 0. Example: mains 0, 1, 3 give 2, which at level 3 becomes "2/0/0". Only after an
		/// unbroken run does it check MaxMainAddress and throw.
		/// </summary>
		public int GetNextFreeMainGroup()
		{
			int proposedAddr = 0;
			foreach(MainGroup mainGroup in MainGroups)
			{
				// The first index that differs from the list's address is a gap, because a sorted
				// list without gaps has address i at index i.
				if(proposedAddr != mainGroup.address)
				{
					GroupAddress groupAddr;
					if (AddressLevel == 3)
					{
						groupAddr = new GroupAddress(proposedAddr + "/0/0", AddressLevel);
					}
					else
					{
						// Main 0 is proposed as 0/1 at level 2, so 0/0 is never suggested.
						if(proposedAddr == 0) groupAddr = new GroupAddress(proposedAddr + "/1", AddressLevel);
						else groupAddr = new GroupAddress(proposedAddr + "/0", AddressLevel);
					}
					
					return groupAddr.Number;
				}
				proposedAddr++;
			}
			if(proposedAddr > GroupAddress.MaxMainAddress)
				throw new Exception(ResourceFactory.RManager.GetString("addresses_#Es sind keine freien Adressen verfügbar."));

            GroupAddress grpAddr;
            if (AddressLevel == 3)
            {
                grpAddr = new GroupAddress(proposedAddr + "/0/0", AddressLevel);
            }
            else
            {
                if(proposedAddr == 0) grpAddr = new GroupAddress(proposedAddr + "/1", AddressLevel);
                else grpAddr = new GroupAddress(proposedAddr + "/0", AddressLevel);
            }
			return grpAddr.Number;
		}

		/// <summary>
		/// Same gap search over the main group's middle groups, which must be ascending from 0.
		/// Example: middles 0, 1, 2 give "main/3/0". More than eight middle groups (0 to 7) throws.
		/// </summary>
		public int GetNextFreeMiddleGroup(MainGroup mainGroup)
		{
			int proposedAddr = 0;
			foreach(MiddleGroup middleGroup in mainGroup.middleGroups)
			{
				if(proposedAddr != middleGroup.address)
				{
					GroupAddress groupAddr = new GroupAddress(mainGroup.address + "/" + proposedAddr + "/0", AddressLevel);
					return groupAddr.Number;
				}
				proposedAddr++;
			}

			if(proposedAddr > 7)
				throw new Exception(ResourceFactory.RManager.GetString("addresses_#Es sind keine freien Adressen verfügbar."));

			GroupAddress grpAddr = new GroupAddress(mainGroup.address + "/" + proposedAddr + "/0", AddressLevel);
			return grpAddr.Number;
		}

		/// <summary>
		/// Returns the smallest sub number from 0 to 2047 unused by any sub group of any middle
		/// group of this main group, as a sub number and not a full address. Main 0 never gets sub
		/// 0. Throws when all are taken.
		/// </summary>
		public int GetNextFreeSubGroup(MainGroup mainGroup)
		{
			int proposedAddr = -1;
			do
			{
				proposedAddr++;
				if(proposedAddr > 2047)
                    throw new Exception(ResourceFactory.RManager.GetString("addresses_#Es sind keine freien Adressen verfügbar."));
			} while(!IsSubGroupAllowed(mainGroup, proposedAddr));
			return proposedAddr;
		}

		/// <summary>
		/// A sub number is blocked when any sub group in any middle group of this main group
		/// already has it, and 0 is blocked under main 0.
		/// </summary>
		private bool IsSubGroupAllowed(MainGroup mainGroup, int trySubGroup)
		{
			foreach(MiddleGroup middleGroup in mainGroup.middleGroups)
			{
				foreach(SubGroup subGroup in middleGroup.subGroups)
				{
					if(trySubGroup == subGroup.address) return false;
				}
			}
			if(mainGroup.address == 0 && trySubGroup ==0 && trySubGroup <= 2047) return false;	// Unterorinierung wird nicht erlaubt
			return true;
		}

		/// <summary>
		/// Checks a single middle group. Sub 0 is blocked only under 0/0.
		/// </summary>
		private bool IsSubGroupAllowed(MainGroup mainGroup, MiddleGroup middleGroup, int trySubGroup)
		{
			foreach(SubGroup subGroup in middleGroup.subGroups)
			{
				if(trySubGroup == subGroup.address) return false;
			}

            if (mainGroup.address == 0 && trySubGroup == 0 && trySubGroup <= 255 && middleGroup.address == 0) return false;	// Unterorinierung wird nicht erlaubt
			return true;
		}

		/// <summary>
		/// Same as the level-2 search but limited to 0 to 255 within one middle group.
		/// </summary>
		public int GetNextFreeSubGroup(MiddleGroup middleGroup, MainGroup mainGroup)
		{
			int proposedAddr = -1; 
			do
			{
				proposedAddr++;
				if(proposedAddr > 255)
                    throw new Exception(ResourceFactory.RManager.GetString("addresses_#Es sind keine freien Adressen verfügbar."));
			} while(!IsSubGroupAllowed(mainGroup, middleGroup, proposedAddr));
			return proposedAddr;
		}

		/// <summary>
		/// The list is the caller's own list, so the sorts and inserts done here change the
		/// caller's data.
		/// </summary>
		public ArrayList MainGroups
		{
			get { return mgs; }
			set { mgs = value; }
		}

		/// <summary>
		/// Builds the group-address view. Init runs first, then the level is stored, a root with a
		/// null tag is added, and the main groups are inserted sorted, each with its middle and sub
		/// groups.
		/// </summary>
		public void InsertAddresses(ArrayList mainGroups, int groupAddressLevel)
		{
			MainGroups = mainGroups;
			Init(MainApplication.ETS);
			AddressLevel = groupAddressLevel;

			externalAddresses.BeginUpdate();
			int imgIdx = 0;
			TreeNode rootNode = new TreeNode(ResourceFactory.RManager.GetString("addresses_#Gruppenadressen"), imgIdx, imgIdx);
			externalAddresses.Nodes.Add(rootNode);

			ComparerForMainGroups mgc = new ComparerForMainGroups();
			// Sorts the caller's list in place, so MainGroups is ascending for the free-address
			// searches afterwards.
			mainGroups.Sort(mgc);
			foreach(MainGroup mainGroup in mainGroups) InsertMainGroup(rootNode, mainGroup, false);
			externalAddresses.EndUpdate();
		}

		/// <summary>
		/// Adds the main node, then sorts its middle groups in place and inserts them with the same
		/// include flag.
		/// </summary>
		private void InsertMainGroup(TreeNode parent, MainGroup mainGroup, bool include)
		{
			int imgIdx = 1;
			TreeNode mainNode = new TreeNode(GroupAddress.FormatETSAddress(mainGroup.name, mainGroup.address), imgIdx, imgIdx);
			mainNode.Tag = mainGroup;
            // With the root selected the node goes to the end. Otherwise it takes the selected
            // node's index, so it lands before the selected main group.
            if(include)
            {
                if(externalAddresses.SelectedNode.Tag == null)
                {
                    parent.Nodes.Add(mainNode);
                }
                else
                {
                    parent.Nodes.Insert(externalAddresses.SelectedNode.Index, mainNode);
                }
            }
            else
            {
                parent.Nodes.Add(mainNode);
            }

			ComparerForMiddleGroups mgc = new ComparerForMiddleGroups();
			mainGroup.middleGroups.Sort(mgc);
			foreach(MiddleGroup middleGroup in mainGroup.middleGroups)
			{
				InsertMiddleGroup(mainNode, middleGroup, include);
			}
		}

		/// <summary>
		/// Only level 3 gets middle nodes. At level 2 the sub groups are hung directly under the
		/// main node, with the middle part folded into their numbers by InsertSubGroup.
		/// </summary>
		private void InsertMiddleGroup(TreeNode parent, MiddleGroup middleGroup, bool include)
		{
			TreeNode node = parent;
			if(AddressLevel == 3)
			{
				int imgIdx = 2;
				TreeNode middleNode = new TreeNode(GroupAddress.FormatETSAddress(middleGroup.name, middleGroup.address), imgIdx, imgIdx);
				middleNode.Tag = middleGroup;
                if(include)
                {
                    if(externalAddresses.SelectedNode.Tag is MiddleGroup)
                    {
                        parent.Nodes.Insert(externalAddresses.SelectedNode.Index, middleNode);
                    }
                    else
                    {
                        parent.Nodes.Add(middleNode);
                    }
                }
                else
                {
                    parent.Nodes.Add(middleNode);
                }
				node = middleNode;
			}

			// Sorts the sub list in place before inserting, so the tree order follows the model
			// order.
			ComparerForSubGroups sgc = new ComparerForSubGroups();
			middleGroup.subGroups.Sort(sgc);
			foreach(SubGroup subGroup in middleGroup.subGroups)
			{
				InsertSubGroup(node, middleGroup.address, subGroup, include);
			}
		}

		/// <summary>
		/// Creates the node for a sub group and computes its number from the parent nodes. The node
		/// is removed again when a communication object is set and cannot use the address.
		/// </summary>
		private void InsertSubGroup(TreeNode parent, int middleGroupAddress, SubGroup subGroup, bool include)
		{
			int imgIdx = 3;
			int subAdd = 0;
			int mainAdd = 0;
			int middleAdd = 0;
			switch(AddressLevel)
			{
				case 2:
					mainAdd = ((MainGroup) parent.Tag).address;
                    if (CommunicationObject == null)
                    { 
                        // At level 2 with no communication object, the middle part is moved into
                        // bits 8 to 10 of the sub number. That combined value is written back into
                        // subGroup.address. Example: middle 2, sub 52 gives (2 << 8) + 52 = 564,
                        // and groupAddress = 2048 * 2 + 564 = 4660. Only the low 8 bits of the
                        // stored number are taken, so a subgroup that passes through here again
                        // (a sort rebuilds its nodes) keeps its address.
                        subAdd = (middleGroupAddress << 8) + (subGroup.address & 0xFF);

                        subGroup.address = subAdd;
                        subGroup.groupAddress = 2048 * mainAdd + subAdd;
                    }
                    else
                    {
                        subAdd = subGroup.address;
                    }
					break;
				case 3:
					mainAdd = ((MainGroup) parent.Parent.Tag).address;
					middleAdd = ((MiddleGroup) parent.Tag).address;
					subAdd = subGroup.address;

					// Example: 1/2/3 gives 2048 * 1 + 256 * 2 + 3 = 2563.
					subGroup.groupAddress = 2048 * mainAdd + 256 * middleAdd + subAdd;
					break;
			}
			TreeNode subNode = new TreeNode(GroupAddress.FormatETSAddress(subGroup.name, subAdd), imgIdx, imgIdx);
			subNode.Tag = subGroup;
            // With include and a sub-group node as parent, the new node goes before that sibling
            // in the grandparent's list. Otherwise it is appended.
            if(include)
            {
                if(parent.Tag is SubGroup)
                {
                    parent.Parent.Nodes.Insert(parent.Index, subNode);
                }
                else
                {
                    parent.Nodes.Add(subNode);
                }
            }
            else
            {
                parent.Nodes.Add(subNode);
            }
			// The filter runs after insertion, so GetGroupAddress can read the node's parents.
			if(CommunicationObject != null)
			{
                GroupAddress ga = GetGroupAddress(subNode);
                if (ga != null && !GroupAddress.CanConnect(Room.Actions, ga, communicationObject, FunctionView.GridFunctionView.GetAction(Room, ga))) parent.Nodes.Remove(subNode);
            }
        }
		/// <summary>
		/// This and the next two checks look up a group's guid in the matching New*Groups table. A
		/// group loaded from the project has no entry there.
		/// </summary>
		private bool IsMainGroupNew(MainGroup mainGroup)
		{
			return NewMainGroups.ContainsKey(mainGroup.guid);
		}

		private bool IsMiddleGroupNew(MiddleGroup middleGroup)
		{
			return NewMiddleGroups.ContainsKey(middleGroup.guid);
		}

		public bool IsSubGroupNew(SubGroup subGroup)
		{
			return NewSubGroups.ContainsKey(subGroup.guid);
		}

		/// <summary>
		/// Finds the sub group whose main, middle and sub parts all equal the action's number.
		/// Internal actions never match. The number is split again for every sub group tested.
		/// </summary>
		public SubGroup GetSubGroupForAction(IAction action)
		{
			foreach(MainGroup main in MainGroups)
			{
				foreach(MiddleGroup middle in main.middleGroups)
				{
					foreach(SubGroup sub in middle.subGroups)
					{
						GroupAddress groupAddress = new GroupAddress(action.GroupAddress, AddressLevel);
						if(!IsInternal(action) && sub.address == groupAddress.SubGroup && middle.address == groupAddress.MiddleGroup && main.address == groupAddress.MainGroup) return sub;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// All three New*Groups tables are created on first read and keyed by group guid.
		/// </summary>
		public Hashtable NewMainGroups
		{
			get
			{
				if(newMainGroups == null) newMainGroups = new Hashtable();
				return newMainGroups;
			}
		}

		public Hashtable NewMiddleGroups
		{
			get
			{
				if(newMiddleGroups == null) newMiddleGroups = new Hashtable();
				return newMiddleGroups;
			}
		}

		public Hashtable NewSubGroups
		{
			get
			{
				if(newSubGroups == null) newSubGroups = new Hashtable();
				return newSubGroups;
			}
		}

		/// <summary>
		/// Set only by Init. Delete, change, insert and drag branch on it.
		/// </summary>
		private MainApplication MainApplication
		{
			get { return mainApplication; }
			set { mainApplication = value; }
		}

		/// <summary>
		/// Setting the list rebuilds the internal tree: the old nodes are cleared, a fresh root is
		/// added, and each address goes through AddInternalAddress with its connection filter. Null
		/// leaves only the root.
		/// </summary>
		public InternalAddresses InternalAddresses
		{
			get { return ia; }
			set
			{
				ia = value;
				internalAddresses.BeginUpdate();
				internalAddresses.Nodes.Clear();
				int imgIdx = 0;
				TreeNode rootNode = new TreeNode(ResourceFactory.RManager.GetString("addresses_#Interne Gruppenadressen"), imgIdx, imgIdx);
				internalAddresses.Nodes.Add(rootNode);
				// The root is added even for a null list, because AddInternalAddress and
				// RemoveInternalAddress expect Nodes[0].
				if(ia != null)
				{
					foreach(InternalAddress internalAddress in ia) AddInternalAddress(internalAddress, false);
				}
				internalAddresses.EndUpdate();
			}
		}

		/// <summary>
		/// Hides one tree and lets the other fill the control. The splitter between them is hidden
		/// as well.
		/// </summary>
		public void HideExternalAddresses()
		{
			splitter2.Visible = false;
			externalAddresses.Visible = false;
			internalAddresses.Dock = DockStyle.Fill;
		}

		public void HideInternalAddresses()
		{
			splitter2.Visible = false;
			internalAddresses.Visible = false;
			externalAddresses.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Needs a selected node, because its Tag is read at once. It returns null for containers.
		/// </summary>
		public IAction Action
		{
			get
			{
				TreeNode selectedNode = externalAddresses.SelectedNode;
				if(selectedNode.Tag == null || !(selectedNode.Tag is IAction)) return null;
				return (IAction) selectedNode.Tag;
			}
		}

		/// <summary>
		/// Builds a GroupAddress for a sub-group node from the node and its ancestors. The name
		/// list goes sub first, then middle (level 3 only), then main. Non-sub-group nodes give
		/// null. At level 3 the grandparent must be a main group, at level 2 the parent.
		/// </summary>
		public GroupAddress GetGroupAddress(TreeNode node)
		{
			if(!(node.Tag is SubGroup)) return null;

			GroupAddress gp = new GroupAddress(AddressLevel);
			// neue Namensgebung
			ArrayList names = new ArrayList();
			gp.SubGroup = ((SubGroup)node.Tag).address;
			gp.SetSubGroup((SubGroup) node.Tag);
			names.Add(((SubGroup)node.Tag).name);
            gp.ExternalGroupAddressID = ((SubGroup)node.Tag).id;
			

			// The parts are read from the tree's parents, not from the sub group's stored number.
			if(AddressLevel == 3)
			{
				gp.MiddleGroup = ((MiddleGroup) node.Parent.Tag).address;
				names.Add(((MiddleGroup) node.Parent.Tag).name);
				gp.MainGroup = ((MainGroup) node.Parent.Parent.Tag).address;
                names.Add(((MainGroup)node.Parent.Parent.Tag).name);
            }
			else
			{
				gp.MainGroup = ((MainGroup) node.Parent.Tag).address;
                names.Add(((MainGroup)node.Parent.Tag).name);
            }
			gp.SetName(names);
            gp.SetFunctionName(names);
			return gp;
		}
		
		/// <summary>
		/// Needs a selected node. The root gives null, and other containers also give null through
		/// GetGroupAddress.
		/// </summary>
		public GroupAddress GroupAddress
		{
			get
			{
				TreeNode selectedNode = externalAddresses.SelectedNode;
				if(selectedNode.Tag == null) return null;
                return GetGroupAddress(selectedNode);
			}
		}

		/// <summary>
		/// Drag and mouse handlers are attached here rather than in the constructor. splitter1 is
		/// moved and disabled so it cannot resize the upper area.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Hier wird die Methode für Drag&Drop verwendet.
			externalAddresses.ItemDrag += new ItemDragEventHandler(externalAddresses_ItemDrag);
			internalAddresses.ItemDrag += new ItemDragEventHandler(internalAddresses_ItemDrag);

			externalAddresses.MouseDown += new MouseEventHandler(externalAddresses_MouseDown);
			internalAddresses.MouseDown += new MouseEventHandler(internalAddresses_MouseDown);

            // Only the horizontal position changes. Disabling it is what stops the user from
            // dragging it.
            splitter1.Location = new Point(3000, splitter1.Location.Y);
            splitter1.Enabled = false;
            
		}


		/// <summary>
		/// Selects the dragged node first, because the Action and GroupAddress properties read the
		/// selection. In PP only actions can be dragged, in ETS only sub groups, both as links.
		/// </summary>
		private void externalAddresses_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode selectedNode = (TreeNode) e.Item;
			externalAddresses.SelectedNode = selectedNode;
			switch(MainApplication)
			{
				case MainApplication.PP:
					if(selectedNode == null || selectedNode.Tag == null || !(selectedNode.Tag is IAction)) return;
					externalAddresses.DoDragDrop(Action, DragDropEffects.Link);
					break;
				case MainApplication.ETS:
					if(selectedNode == null || selectedNode.Tag == null || !(selectedNode.Tag is SubGroup)) return;
					externalAddresses.DoDragDrop(GroupAddress, DragDropEffects.Link);
					break;
				default:
					throw new ApplicationException("Unbekanntes Hauptprogramm.");
			}
		}

		/// <summary>
		/// Only InternalAddress nodes start a drag, carrying the InternalAddress read from the
		/// selection.
		/// </summary>
		private void internalAddresses_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode selectedNode = (TreeNode) e.Item;
			internalAddresses.SelectedNode = selectedNode;
			if(selectedNode == null || selectedNode.Tag == null || !(selectedNode.Tag is InternalAddress)) return;
			internalAddresses.DoDragDrop(InternalAddress, DragDropEffects.Link);
		}

		/// <summary>
		/// Attached to the menu item when the controls are built. The deletion itself runs through
		/// deleteExternal_Address, which Init attaches.
		/// </summary>
		private void menuItemDeleteAction_Click(object sender, System.EventArgs e)
		{
		}		

		/// <summary>
		/// Same arrangement as the action item: deleteExternal_Address does the work.
		/// </summary>
		private void menuItemDeleteAddress_Click(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Double-click opens the edit dialog only for new actions or new sub groups. Main and
		/// middle groups are edited through the menu.
		/// </summary>
		private void menuItemDoubleClick(object sender, EventArgs e)
        {
            // Doppelklick auf den Eintrag im AdressenBaum startet den Dialog zur Bearbeitung des Eintrags
			TreeNode selectedNode;
            selectedNode = externalAddresses.SelectedNode;

            if(selectedNode != null)
            {
                if (selectedNode.Tag is IAction)   // hier Doppelklick auf Aktion
                {
                    IAction act;
                    act = (IAction)selectedNode.Tag;

                    if (IsActionNew(act))   // nur wenn neu
                    {
                        ChangeExternalAddress();
                    }
                }
                else if (selectedNode.Tag is SubGroup)  // hier Doppelklick auf Gruppenadresse
                {
                    if (IsSelectedNodeNew(selectedNode))    // nur wenn neu
                    {
                        ChangeExternalAddress();
                    }
                }

            }
		}

		/// <summary>
		/// Sorts actions by group address in the model, then rebuilds the tree nodes below the
		/// selection from the sorted lists. Selecting an action does nothing. Selecting the root
		/// sorts every container below it. Views other than the four known ones throw.
		/// </summary>
		private void menuItemSortExternalActions_Click(object sender, System.EventArgs e)
		{
			object obj = externalAddresses.SelectedNode.Tag;
			TreeNode actionNode = externalAddresses.SelectedNode;
			switch(ViewType)
			{
				case RoomView.RA:
					// A room node: its action list is sorted ascending and its children rebuilt.
					// InsertActions applies the connection filter again.
					if(obj is MELMENEX.pp.BLogic.Room)
					{
						((Actions) ((IRoom) obj).Actions).SortByGroupAddress(SortOrder.Ascending);
						actionNode.Nodes.Clear();
						InsertActions(actionNode, ((IRoom) obj).Actions);
					}
					else if(obj is Action)
					{
					}
					else
					{
						// Root: every room of the first child's domain is sorted. Child i is
						// paired with the i-th room, so the tree order must match Domain.Rooms.
						obj = externalAddresses.SelectedNode.Nodes[0].Tag;
						int i = 0;
						foreach(IRoom room in ((IRoom)obj).Domain.Rooms)
						{
							actionNode = externalAddresses.SelectedNode.Nodes[i];
							((Actions) room.Actions).SortByGroupAddress(SortOrder.Ascending);
							actionNode.Nodes.Clear();
							InsertActions(actionNode, room.Actions);
							i++;
						}
					}
					break;
				case RoomView.FA:
					if(obj is Function)
					{
						((ActionsList) ((IFunction) obj).Actions).SortByGroupAddress(SortOrder.Ascending);
						actionNode.Nodes.Clear();
						InsertActions(actionNode, ((IFunction) obj).Actions);
					}
					else if(obj is Action)
					{
					}
					else
					{
						// Root: functions with actions are rebuilt, and i advances for every
						// function, so child i is paired with the i-th project function.
						obj = externalAddresses.SelectedNode.Nodes[0].Tag;
						int i = 0;
						foreach(IFunction function in ((IFunction) obj).Project.Functions)
						{
							if(function.Actions.Count > 0)
							{
								actionNode = externalAddresses.SelectedNode.Nodes[i];
								((ActionsList) function.Actions).SortByGroupAddress(SortOrder.Ascending);
								actionNode.Nodes.Clear();
								InsertActions(actionNode, function.Actions);
							}
							i++;
						}
					}
					break;
				// In the FRA view a function node rebuilds its room children, a room node rebuilds
				// its actions, and the root rebuilds the whole function, room and action
				// structure.
				case RoomView.FRA:
					if(obj is Function)
					{
						actionNode.Nodes.Clear();
						foreach(IRoom room in ((IFunction) obj).Rooms)
						{
							TreeNode roomNode = InsertRoom(actionNode, room);
							((ActionsList) room.ActionsOfFunction((IFunction) obj)).SortByGroupAddress(SortOrder.Ascending);
                            InsertActions(roomNode, room.ActionsOfFunction((IFunction)obj));
						}
					}
					else if(obj is MELMENEX.pp.BLogic.Room)
					{
						((ActionsList) ((IFunction) actionNode.Parent.Tag).ActionsInRoom((IRoom) obj)).SortByGroupAddress(SortOrder.Ascending);
                        actionNode.Nodes.Clear();
						InsertActions(actionNode, ((IFunction) actionNode.Parent.Tag).ActionsInRoom((IRoom) obj));
					}
					else
					{
						// The whole tree below the root is cleared and rebuilt for every domain of
						// the project.
						obj = externalAddresses.SelectedNode.Nodes[0].Tag;
						actionNode.Nodes.Clear();
						foreach(IDomain domain in ((IFunction) obj).Project.Domains)
						{
							foreach(IFunction function in domain.Project.Functions)
							{
								TreeNode functionNode = InsertFunction(actionNode, function);
								foreach(IRoom room in function.Rooms)
								{
									TreeNode roomNode = InsertRoom(functionNode, room);
									((ActionsList) function.ActionsInRoom(room)).SortByGroupAddress(SortOrder.Ascending);
									InsertActions(roomNode, function.ActionsInRoom(room));
								}
							}
						}
					}
					break;
				// In the RFA view a function node rebuilds its actions in its parent room, a room
				// node rebuilds its function children, and the root rebuilds all rooms.
				case RoomView.RFA:
					if(obj is Function)
					{
						((ActionsList) ((IFunction) obj).Actions).SortByGroupAddress(SortOrder.Ascending);
						actionNode.Nodes.Clear();
						InsertActions(actionNode, ((IFunction) obj).ActionsInRoom((IRoom) actionNode.Parent.Tag));
					}
					else if(obj is MELMENEX.pp.BLogic.Room)
					{
						actionNode.Nodes.Clear();
						foreach(IFunction function in ((IRoom) obj).Functions)
						{
							TreeNode functionNode = InsertFunction(actionNode, function);
							((ActionsList) function.ActionsInRoom((IRoom) obj)).SortByGroupAddress(SortOrder.Ascending);
							InsertActions(functionNode, function.ActionsInRoom((IRoom) obj));
						}
					}
					else
					{
						obj = externalAddresses.SelectedNode.Nodes[0].Tag;
						actionNode.Nodes.Clear();
						foreach(IRoom room in ((IRoom) obj).Domain.Rooms)
						{
							TreeNode roomNode = InsertRoom(actionNode, room);
							foreach(IFunction function in room.Functions)
							{
								TreeNode functionNode = InsertFunction(roomNode, function);
								((ActionsList) function.ActionsInRoom(room)).SortByGroupAddress(SortOrder.Ascending);
								InsertActions(functionNode, function.ActionsInRoom(room));
							}
						}
					}
					break;
				default:
					throw new NotSupportedException("Nicht unterstützte Ansicht");
			}
		}

		/// <summary>
		/// Attached to the menu item when the controls are built. Editing runs through
		/// changeExternal_Address, which Init attaches.
		/// </summary>
		private void menuItemChangeAction_Click(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Sorts the selected group's children in the model and rebuilds its nodes. Sub groups are
		/// left as they are, and groups recorded in RemovedAddressGroups are not shown again.
		/// </summary>
		private void menuItemSortExternalAddresses_Click(object sender, System.EventArgs e)
		{
			object obj = externalAddresses.SelectedNode.Tag;
			TreeNode selectedNode = externalAddresses.SelectedNode;
			if(obj is SubGroup)
			{
				// Dies wird auf jeden Fall nicht unterstützt
				return;
			}
			
			// Middle group: its subs are sorted and reinserted. At level 2 the low-eight-bit mask
			// in InsertSubGroup keeps their numbers stable when they pass through again.
			if(obj is MiddleGroup)
			{
				((MiddleGroup) externalAddresses.SelectedNode.Tag).subGroups.Sort(new ComparerForSubGroups());
				selectedNode.Nodes.Clear();
				foreach(SubGroup subGroup in ((MiddleGroup) externalAddresses.SelectedNode.Tag).subGroups)
				{
					if(!RemovedAddressGroups.ContainsKey(subGroup.guid))
						InsertSubGroup(selectedNode, ((MiddleGroup) obj).address, subGroup, false);
				}
			}
			else if(obj is MainGroup)
			{
				((MainGroup) externalAddresses.SelectedNode.Tag).middleGroups.Sort(new ComparerForMiddleGroups());
				selectedNode.Nodes.Clear();
				foreach(MiddleGroup middleGroup in ((MainGroup) externalAddresses.SelectedNode.Tag).middleGroups)
				{
					  if(!RemovedAddressGroups.ContainsKey(middleGroup.guid))
						  InsertMiddleGroup(selectedNode, middleGroup, false);
				}
			}
			else
			{
				// Root: every main group is rebuilt with its whole subtree.
				selectedNode.Nodes.Clear();

				MainGroups.Sort(new ComparerForMainGroups());
                foreach(MainGroup mainGroup in MainGroups) InsertMainGroup(selectedNode, mainGroup, false);
                
			}
		}

        #region Suchfunktion
        /// <summary>
        /// Überprüft, ob der Kanal (Farbsensor)/SubKanal (hier F) von der Typangabe her für die Aktion O in Frage kommt.
        /// Damit wird festgestellt, ob die Aktion dem Kanal grundsätzlich zugeordnet werden kann.
        /// </summary>
        /// <param name="channel">IChannel F</param>
        /// <param name="oldAction">IAction O</param>
        /// <returns>true, wenn der Typ des Kanals/SubKanals zum Typ der Aktion O passt</returns>
        private bool HasAssociationsWithAction_Channel(IChannel channel, IAction oldAction)
        {
            // A channel with sub-channels is decided by its sub-channels alone. One with the flag
            // set but no children is treated like a leaf.
            if (((Channel) channel).HasSubChannels && ((Channel) channel).Channels.Count > 0)   // habe ich SubKanäle?
            {
                foreach (IChannel subChannel in ((Channel) channel).Channels)   // ja, hier durchlaufe ich alle vorhandenen SubKanäle
                {
                    if (HasAssociationsWithAction_Channel(subChannel, oldAction)) return true;
                }
            }
            else    // am Kanal/SubKanal gibt es keine weiteren SubKanäle, somit ist die Prüfung auf Zuordnenbarkeit der Aktion beendet
            {
                // A leaf matches when any association of any communication object of the channel's
                // application refers to the action by ItemID.
                bool ok = false;
                // Adresse neuer Funktion auf Sichtbarkeit setzen
                foreach (ICommunicationObject co in channel.Application.CommunicationObjects)
                {
                    foreach (IAssociation ass in co.Associations)
                    {
                        if (ass.Action.ItemID == oldAction.ItemID) { ok = true; }
                    }
                }
                if (ok) return true;
            }
            return false;
            
        }
        /// <summary>
        /// Überprüfung ob es eine Zuordnung von der Aktion zur Adresse auf dem Gerät in Frage kommt
        /// Zunächst wird der übergebene Kanal auf SubKanäle analysiert, sofern welche vorhenden, werden die SubKanäle einzeln auf
        /// die aktuelle Aktion hin überprüft. (diese Prüfung ist für diesen Kanal/SubKanal dann abgeschlossen, es wird verlassen)
        /// Sind keine SubKanäle vorhanden wird überprüft ob die übergebene Aktion dem Typ nach im Kanal in Frage kommt.
        /// </summary>
        /// <param name="device">IDevice D, aktuell ausgewähltes Gerät</param>
        /// <param name="oldAction">IAction O, die zu durchsuchende Aktion</param>
        private bool HasAssociationsWithAction_Device (IDevice device, IAction oldAction) 
        {
            // Every channel is checked, with no early exit, and the result is true if any matched.
            bool result = false;
            foreach (IChannel channel in device.Channels)   // durchlaufe alle Kanäle des Geräts
            {
                if (HasAssociationsWithAction_Channel(channel, oldAction)) result = true;
            }
            if (result) return true;    // zueinander passen sie, dann zurück an die Aufrufende Methode (Baum bauen)
            else return false;          // keine Zuordnungsmöglichkeit, also zurück zum Aufrufer
        }

        /// <summary>
        /// Überprüfung ob es eine Zuordnung im Kanal auf dem Gerät geibt
        /// Zunächst wird der übergebene Kanal auf SubKanäle analysiert, sofern welche vorhenden, werden die SubKanäle einzeln auf
        /// die aktuelle Aktion hin überprüft. (diese Prüfung ist für diesen Kanal/SubKanal dann abgeschlossen, es wird verlassen)
        /// Sind keine SubKanäle vorhanden wird überprüft ob die übergebene Aktion dem Typ nach im Kanal in Frage kommt.
        /// </summary>
        /// <param name="channel">IChannel C, aktuell ausgewählte Kanal</param>
        /// <param name="action">IAction A, die zu durchsuchende Aktion</param>
        private bool IsActionInChannelFound(MELMENEX.pp.BLogic.IChannel channel, MELMENEX.pp.BLogic.IAction action)
        {
            // Marks matches with the current search mode. With the mode on this highlights them;
            // with it off, the same call clears them. Unlike HasAssociationsWithAction_Channel, a
            // channel with sub-channels also checks its own communication objects, because the
            // block below is not an else.
            bool searchmode;
            if (IsSearchMode) searchmode = true;
            else searchmode = false;
            bool foundChannel = false;

            // A parent channel counts as found when any of its sub-channels is found.
            if (((Channel) channel).HasSubChannels && ((Channel) channel).Channels.Count > 0)   // habe ich SubKanäle?
            {
                foreach (IChannel subChannel in ((Channel) channel).Channels)   // ja, hier durchlaufe ich alle vorhandenen SubKanäle
                {
                    if (IsActionInChannelFound(subChannel, action))
                    {
                        ((Channel) channel).IsSelected = searchmode;
                        foundChannel = true;
                    }
                }
                if (foundChannel)
                    ((Channel) channel).IsSelected = searchmode;
                else
                    ((Channel)channel).IsSelected = false;
            }


            // am Kanal/SubKanal gibt es keine weiteren SubKanäle, somit ist die Prüfung auf Zuordnenbarkeit der Aktion beendet

            {
                // Every matching association and its communication object get the search flag.
                foreach (ICommunicationObject co in channel.Application.CommunicationObjects)
                {
                    foreach (IAssociation ass in co.Associations)
                    {
                        if (ass.Action.ItemID == (action.ItemID))
                        {
                            ((MELMENEX.pp.BLogic.Association) ass).IsSelected = searchmode;
                            ((CommunicationObject) co).IsSelected = searchmode;
                            foundChannel = true;
                        }
                    }

                }
            }

            // The channel flag is reset to false when nothing under it matched, so stale marks on
            // that channel disappear.
            if (foundChannel)
                ((Channel) channel).IsSelected = searchmode;
            else
                ((Channel) channel).IsSelected = false;
            return foundChannel;

        }

        /// <summary>
        /// Überprüfung ob es im Kanal eine Zuordnung der Aktion geibt
        /// Zunächst wird der übergebene Kanal auf SubKanäle analysiert, sofern welche vorhenden, werden die SubKanäle einzeln auf
        /// die aktuelle Aktion hin überprüft. (diese Prüfung ist für diesen Kanal/SubKanal dann abgeschlossen, es wird verlassen)
        /// Sind keine SubKanäle vorhanden wird überprüft ob die übergebene Aktion dem Typ nach im Kanal in Frage kommt.
        /// </summary>
        /// <param name="channel">IChannel C, aktuell ausgewählte Kanal/SubKanal</param>
        /// <param name="sub">SubGroup SG, boolsche Rückgabewert</param>
        private bool IsAddressInChannelFound(MELMENEX.pp.BLogic.IChannel channel, MELMENEX.rcp.PlugInCommunication.ETS.SubGroup sub)
        {
            // Like IsActionInChannelFound, but it matches associations by full group number and
            // ignores internal actions. A channel without a match keeps whatever flag it had.
            bool searchmode;
            if (IsSearchMode) searchmode = true;
            else searchmode = false;
            bool foundChannel = false;
            if (((Channel) channel).HasSubChannels && ((Channel) channel).Channels.Count > 0)   // habe ich SubKanäle?
            {
                foreach (IChannel subChannel in ((Channel) channel).Channels)   // ja, hier durchlaufe ich alle vorhandenen SubKanäle
                {
                    if (IsAddressInChannelFound(subChannel, sub))
                    {
                        ((Channel) channel).IsSelected = searchmode;
                        foundChannel = true;
                    }
                }
                if (foundChannel)
                {
                    ((Channel) channel).IsSelected = searchmode;
                }

            }

            // am Kanal/SubKanal gibt es keine weiteren SubKanäle, somit ist die Prüfung auf Zuordnenbarkeit der Aktion beendet

            {
                // Matches on sub.groupAddress, the combined number set by InsertSubGroup.
                foreach (ICommunicationObject co in channel.Application.CommunicationObjects)
                {
                    foreach (IAssociation ass in co.Associations)
                    {
                        if (ass.Action.GroupAddress == (sub.groupAddress) && !(((Action)ass.Action).InternalAddress))
                        {
                            ((MELMENEX.pp.BLogic.Association) ass).IsSelected = searchmode;
                            ((CommunicationObject) co).IsSelected = searchmode;
                            foundChannel = true;
                        }
                    }
                }
            }
            if (foundChannel)
                ((Channel) channel).IsSelected = searchmode;

            return foundChannel;

        }

        /// <summary>
        /// Überprüft, ob es beim aktuell ausgwählten Gerät eine Zuordnung (Association) gibt
        /// </summary>
        /// <param name="device">A: IDevice D, aktuell ausgewähltes Gerät</param>
        /// <returns>boolscher Rückgabewert</returns>
        public bool IsActionInDeviceFound(MELMENEX.pp.BLogic.IDevice device, MELMENEX.pp.BLogic.IAction action)       
        {
            // Runs every channel and marks the device with the search mode when any matched, or
            // resets it to false otherwise.
            bool searchmode;
            bool result = false;
            if (IsSearchMode) searchmode = true;
            else searchmode = false;
            foreach (IChannel channel in device.Channels)   // durchlaufe alle Kanäle des Geräts
            {
                if (IsActionInChannelFound(channel, action)) result = true;
            }

            if (result)
            {
                ((Device)device).IsSelected = searchmode;
                return result = true;    // zueinander passen sie, dann zurück an die Aufrufende Methode (Baum bauen)
            }
            else
            {
                ((Device)device).IsSelected = false;
                return result = false;          // keine Zuordnungsmöglichkeit, also zurück zum Aufrufer
            }
        }

        /// <summary>
        /// Überprüft, ob es beim aktuell ausgwählten Gerät eine Zuordnung (Association) gibt
        /// </summary>
        /// <param name="device">IDevice D, aktuell ausgewähltes Gerät</param>
        /// <param name="sub">SubGroup SG, die gewählte Adresse der Kommunikationsobjekte</param>
        /// <returns>boolscher Rückgabewert</returns>
        private bool IsAddressInDeviceFound(MELMENEX.pp.BLogic.IDevice device, MELMENEX.rcp.PlugInCommunication.ETS.SubGroup sub)  
        {
            // Marks the device only on a match. A device without a match keeps its previous flag.
            bool searchmode;
            bool result = false;
            if (IsSearchMode) searchmode = true;
            else searchmode = false;
            foreach (IChannel channel in device.Channels)   // durchlaufe alle Kanäle des Geräts
            {
                if (IsAddressInChannelFound(channel, sub)) result = true;
            }

            if (result)
            {
                ((Device)device).IsSelected = searchmode;
                return result = true;    // zueinander passen sie, dann zurück an die Aufrufende Methode (Baum bauen)
            }
            else
            {
                return result = false;          // keine Zuordnungsmöglichkeit, also zurück zum Aufrufer
            }
        }

        /// <summary>
        /// Shared between the action, address and internal-address searches, so each can clear what
        /// another left marked.
        /// </summary>
        public MELMENEX.pp.BLogic.IAction TempAction
        {
            get { return tempAction; }
            set { tempAction = value; }
        }

        public SubGroup TempSubGroup
        {
            get { return tempSubGroup; }
            set { tempSubGroup = value; }
        }

        #endregion // ende Suchfunktion Baum

        /// <summary>
        /// Toggles search mode before searching. Clicking while already searching switches the mode
        /// off, and the same search then clears the marks instead of setting them. The grid is
        /// collapsed afterwards.
        /// </summary>
        private void menuItemSearchExternalAction_Click(object sender, EventArgs e)
        {
            object obj = externalAddresses.SelectedNode.Tag;
            ChangeSearchMode();

            SearchExternalAction(obj);
            this.FunctionView.GridFunctionView.CollapseAll();
        }

        /// <summary>
        /// Unmarks the previously marked action when it has another number or is internal, then
        /// finds the external room action with the clicked action's number, remembers it and marks
        /// it. The node is matched to the room copy by number, because the room copy carries the
        /// links.
        /// </summary>
        private void SearchExternalAction(object node)
        {
            if(node != null)
            {
                if (node is IAction)
                {
                    if (TempAction != null)
                    {
                        FunctionView.CollapseAll();  // Baum zuklappen

                        // An action with the same number stays marked. It is unmarked only when
                        // the new target differs.
                        if (TempAction.GroupAddress != ((IAction) node).GroupAddress || IsInternal(TempAction))
                        {
                            
                            
                            // To unmark, the mode is flipped off, the search is run, and the mode
                            // is flipped back. The search writes the current mode into the
                            // IsSelected flags.
                            if (IsSearchMode)
                            {
                                ChangeSearchMode();
                                ChangeActionsModus(TempAction);
                                ChangeSearchMode();
                                
                            }
                            else
                            {
                                ChangeActionsModus(TempAction);
                            }
                        }
                        
                    }

                    // Only the first external room action with the number is marked.
                    foreach(IAction act in Room.Actions)
                    {
                        if(!IsInternal(act) && ((IAction)node).GroupAddress == act.GroupAddress)
                        {
                            TempAction = act;
                            ChangeActionsModus(act);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each grid row holding a device, runs the device search, which sets or clears the
        /// marks. For matches it shows the rows from the device's first child cell up to the next
        /// node, or to the last row.
        /// </summary>
        public void ChangeActionsModus(IAction action)
        {

            object tag;
            Item item;


            Cell cel = null;

            Cell curCell = null;
            
            // Captured once before the loop, while the expansion done by ViewSelectedItems may
            // change the row count that the loop reads on each pass.
            Int32 lastRow = FunctionView.GridFunctionView.Rows.Count - 1;   // letzte Zeile maximal

            for (int i = 0; i < FunctionView.GridFunctionView.Rows.Count; i++)
            {
                tag = FunctionView.GridFunctionView.GetItem(i).Tag;

                if(tag is Device)
                {
                    if (IsActionInDeviceFound((IDevice)tag, action))
                    {
                        item = FunctionView.GridFunctionView.GetItem(i);
                        cel = (Cell)FunctionView.GridFunctionView[i, item.Level + 1];
                        Node node = FunctionView.GridFunctionView.GetNode(i);

                        // GetNextNode fills curCell with the next node's cell when one exists,
                        // which bounds the shown range for this device.
                        if(FunctionView.GridFunctionView.GetNextNode(i, ref curCell, 0))
                        {
                            FunctionView.GridFunctionView.ViewSelectedItems(cel.Row, curCell.Row);
                        }
                        else // wenn dies nicht möglich ist  bis zum Ende des Grids gehen
                        {
                            FunctionView.GridFunctionView.ViewSelectedItems(cel.Row, lastRow);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Same scan as ChangeActionsModus, but each device is tested for associations with the sub
        /// group's full number.
        /// </summary>
        public void ChangeAddressesModus(SubGroup sub)
        {
            object tag;
            Item item;


            Cell cel = null;

            Cell curCell = null;

            Int32 lastRow = FunctionView.GridFunctionView.Rows.Count - 1;   // letzte Zeile maximal

            for (int i = 0; i < FunctionView.GridFunctionView.Rows.Count; i++)
            {
                tag = FunctionView.GridFunctionView.GetItem(i).Tag;

                if (tag is Device)
                {
                    if (IsAddressInDeviceFound((IDevice)tag, sub))
                    {
                        item = FunctionView.GridFunctionView.GetItem(i);
                        cel = (Cell)FunctionView.GridFunctionView[i, item.Level + 1];
                        Node node = FunctionView.GridFunctionView.GetNode(i);
                        if (FunctionView.GridFunctionView.GetNextNode(i, ref curCell, 0))
                        {
                            FunctionView.GridFunctionView.ViewSelectedItems(cel.Row, curCell.Row);
                        }
                        else // wenn dies nicht möglich ist  bis zum Ende des Grids gehen
                        {
                            FunctionView.GridFunctionView.ViewSelectedItems(cel.Row, lastRow);
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Same toggle-then-search pattern as the action search, for sub groups.
        /// </summary>
        private void menuItemSearchExternalAddress_Click(object sender, EventArgs e)
        {
            object obj = externalAddresses.SelectedNode.Tag;
            ChangeSearchMode();
            SearchExternalAddress(obj);
            this.FunctionView.GridFunctionView.CollapseAll();

        }

        /// <summary>
        /// Unmarks the previous sub group when any part differs and unmarks and forgets any marked
        /// action. It then marks every sub group in the model with the same full number. The
        /// comparison address is taken from the selected node, which the callers set to the clicked
        /// node first.
        /// </summary>
        private void SearchExternalAddress(object node)
        {
            if(node != null)
            {
                if (node is SubGroup)
                {
                    GroupAddress ga = GetGroupAddress(externalAddresses.SelectedNode);

                    FunctionView.CollapseAll();  // Baum zuklappen

                    // The previous sub group is compared part by part after splitting its stored
                    // full number.
                    if (TempSubGroup != null)
                    {
                        GroupAddress temp = new GroupAddress( TempSubGroup.groupAddress, AddressLevel );
                        if (ga.MainGroup != temp.MainGroup || ga.MiddleGroup != temp.MiddleGroup || ga.SubGroup != temp.SubGroup)
                        {
                            if (IsSearchMode)
                            {
                                ChangeSearchMode();
                                ChangeAddressesModus(TempSubGroup);
                                ChangeSearchMode();
                            }
                            else
                            {
                                ChangeAddressesModus(TempSubGroup);
                            }
                        }
                    }
                    // An action marked by another search is always unmarked here, because an
                    // address search replaces it.
                    if(TempAction != null)
                    {
                        if(IsSearchMode)
                        {
                            ChangeSearchMode();
                            ChangeActionsModus(TempAction);
                            ChangeSearchMode();
                        }
                        else
                        {
                            ChangeActionsModus(TempAction);
                        }
                        TempAction = null;
                    }
                    
                    // The break leaves only the innermost loop, so the scan goes on through the
                    // remaining middle and main groups.
                    foreach (MainGroup mainGrp in MainGroups)
                    {
                        foreach (MiddleGroup middleGrp in mainGrp.middleGroups)
                        {
                            foreach (SubGroup subGrp in middleGrp.subGroups)
                            {
                                if (((SubGroup)node).groupAddress == subGrp.groupAddress)
                                {
                                    TempSubGroup = subGrp;
                                    ChangeAddressesModus(subGrp);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the clicked node for any mouse button, so the context menu acts on it. In search
        /// mode, clicking an action or a sub group moves the highlight to it.
        /// </summary>
        private void externalAddresses_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = externalAddresses.GetNodeAt( e.X, e.Y );
            if (node != null)
            {
                // Clearing the other tree's selection keeps exactly one selected entry across both
                // trees.
                internalAddresses.SelectedNode = null;

                // damit beim Klick ein Context-Menü angezeigt wird
                if (e.Button == MouseButtons.Right)
                {
                    externalAddresses.SelectedNode = node;
                }
                externalAddresses.SelectedNode = node;
                object tag = node.Tag;

                // Outside search mode a click only selects, and the search menu starts searching.
                if (tag is IAction && this.IsSearchMode)
                {
                    SearchExternalAction(tag);
                }

                if (tag is SubGroup && this.IsSearchMode)
                {
                    SearchExternalAddress(tag);
                    
                }
            }
        }

        /// <summary>
        /// Same as the external handler: clears the other tree's selection, selects the clicked
        /// node, and in search mode moves the highlight to the clicked internal address.
        /// </summary>
        private void internalAddresses_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = internalAddresses.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                externalAddresses.SelectedNode = null;
                object tag = node.Tag;

                // damit beim Klick ein Context-Menü angezeigt wird
                if (e.Button == MouseButtons.Right)
                {
                    internalAddresses.SelectedNode = node;
                }
                internalAddresses.SelectedNode = node;

                if (tag is InternalAddress && IsSearchMode == true)
                {
                    SearchInternalAddress(tag);
                }
            }
        }

        /// <summary>
        /// Attached to SizeChanged when the control is built. No layout work is done on resize.
        /// </summary>
        private void Addresses_SizeChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Removes the first room action with the same number and the same internal flag.
        /// DeleteFromCollectionOnly takes it out of the collection only. The break follows
        /// immediately, because the collection was changed during foreach.
        /// </summary>
        private void DeleteActionFromRaum(IAction action)
        {
            foreach(IAction act in Room.Actions)
            {
                if(act.GroupAddress == action.GroupAddress && IsInternal(act)==IsInternal(action))
                {
                    MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/DeleteActionFromRaum(): action({0}) was deleted from room {1}", act.GroupAddress.ToString(), Room.Name));
                    ((Actions) Room.Actions).DeleteFromCollectionOnly(act);
                    break;
                }
            }
        }

		/// <summary>
		/// Creates a new room action through AddNew and copies the visible fields from the given
		/// action. It is flagged as plug-in, and ExternalGroupAddressID holds the source action's
		/// ItemID, so the copy stays linked to the source.
		/// </summary>
		public void AddNewActionToRaum(IAction action)
		{
			int itemId;
            MELMENEX.pp.BLogic.IAction newAction;
            Room.Actions.AddNew(out newAction, out itemId);
            ((Action) newAction).PlugIn = true;
            newAction.Central = action.Central;
            newAction.DisplayOrder = action.DisplayOrder;
			newAction.GroupAddress = action.GroupAddress;
			newAction.LockTimeEvent = action.LockTimeEvent;
			newAction.Message = action.Message;
			newAction.Name = action.Name;
			newAction.ObjectType = action.ObjectType;
			newAction.SignalTon = action.SignalTon;
			((Action) newAction).ExternalGroupAddressID = action.ItemID;
            MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/AddNewActionToRaum(): new action({0}) was added to room {1}", newAction.GroupAddress.ToString(), Room.Name));
		}

		/// <summary>
		/// Creates an internal room action as a switch with neutral defaults. The InternalAddress
		/// flag is what IsInternal reads, which keeps it apart from an external action with the
		/// same number.
		/// </summary>
		public void AddNewInternalActionToRaum(int internalAddress, string name)
		{
			int itemId;
            MELMENEX.pp.BLogic.IAction newAction;
            Room.Actions.AddNew(out newAction, out itemId);
            ((Action) newAction).PlugIn = true;
            newAction.GroupAddress = internalAddress;
			newAction.Name = name;
			((Action) newAction).SetTypeFromRCP(MELMENEX.pp.PDBEnums.ObjectType.Switch);
            newAction.Central = false;
            newAction.Message = 0;
			newAction.SignalTon = false;
			newAction.LockTimeEvent = false;
			newAction.DisplayOrder = 0;
            ((Action)newAction).InternalAddress = true;
            MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/AddNewInternalActionToRaum(): internal action({0}) was added to room {1}", newAction.GroupAddress.ToString(), Room.Name));
        }

		/// <summary>
		/// Updates the first room action with the old number to the action's number, name and type.
		/// This lookup does not check the internal flag.
		/// </summary>
		private void ChangeActionFromRaum(int groupAddress, IAction action)
		{
			foreach (IAction act in Room.Actions)
			{
				// Neue Zuordnungen werden immern an den Actionslistn angehägt, von daerher kommt 
				//	es zu keinen "Reihenfolge" Problemen bei der Sortierung
				if (act.GroupAddress == groupAddress)
				{
					act.GroupAddress = action.GroupAddress;
					act.Name = action.Name;
					act.ObjectType = action.ObjectType;
					break;

				}
			}
		}

		/// <summary>
		/// Renumbers and renames the first room action with the old number, whether internal or
		/// not, then stops.
		/// </summary>
		private void ChangeAddressFromRaum(int oldGroupAddress, GroupAddress groupAddress)
		{
            
            foreach(IAction act in Room.Actions)
            {
                if (act.GroupAddress == oldGroupAddress)
                {
                    act.GroupAddress = groupAddress.Number;
                    act.Name = groupAddress.Name;
                    break;

                }
                
            }
		}

		/// <summary>
		/// Adds an external switch action for a new sub group, linked through
		/// ExternalGroupAddressID.
		/// </summary>
		private void AddNewAddressToRaum(GroupAddress groupAddress, string name)
		{
			int itemId;
            MELMENEX.pp.BLogic.IAction newAction;
            Room.Actions.AddNew(out newAction, out itemId);
            ((Action) newAction).PlugIn = true;
            newAction.GroupAddress = groupAddress.Number;
			newAction.Name = name;
			((Action) newAction).SetTypeFromRCP(MELMENEX.pp.PDBEnums.ObjectType.Switch);
			newAction.Central = false;
			newAction.Message = 0;
			newAction.SignalTon = false;
			newAction.LockTimeEvent = false;
			// Using the number as display order makes lists sorted by display order follow the
			// address order.
			newAction.DisplayOrder = groupAddress.Number;
            ((Action)newAction).ExternalGroupAddressID = groupAddress.ExternalGroupAddressID;
            MELMENEX.pp.Utilities.Utilities.WriteLine(String.Format("Info RCPControls/Addresses/AddNewAddressToRaum(): new action({0}) was added to room {1}", newAction.GroupAddress.ToString(), Room.Name));

        }

		/// <summary>
		/// Same toggle-then-search pattern as the external searches, for the selected internal
		/// address.
		/// </summary>
		private void menuItemSearchInternalAddress_Click(object sender, EventArgs e)
		{
			object obj = internalAddresses.SelectedNode.Tag;
			ChangeSearchMode();
			SearchInternalAddress(obj);
			this.FunctionView.GridFunctionView.CollapseAll();
		}

		/// <summary>
		/// Unmarks the previous action when it has another number or is external, unmarks and
		/// forgets any marked sub group, then marks the first internal room action with this
		/// address. The cast before the null check is harmless, because casting null to a class
		/// type yields null.
		/// </summary>
		private void SearchInternalAddress(object node)
		{
			InternalAddress ia = (InternalAddress) node;
			if(node != null)
			{
				if(node is InternalAddress)
				{
					FunctionView.CollapseAll();  // Baum zuklappen

					// An internal action with the same number stays marked. Only a different
					// target is unmarked.
					if (TempAction != null)
					{
						if(TempAction.GroupAddress != ia.Address || !IsInternal(TempAction))
						{
							if(IsSearchMode)
							{
								ChangeSearchMode();
								ChangeActionsModus(TempAction);
								ChangeSearchMode();
							}
							else
							{
								ChangeActionsModus(TempAction);
							}
						}
					}

					// An internal search always clears a sub-group highlight left by the address
					// search.
					if (TempSubGroup != null)
					{
						if(IsSearchMode)
						{
							ChangeSearchMode();
							ChangeAddressesModus(TempSubGroup);
							ChangeSearchMode();
						}
						else
						{
							ChangeAddressesModus(TempSubGroup);
						}
						TempSubGroup = null;
					}
					
					// Only internal actions match. An external action with the same number is
					// skipped.
					foreach(IAction act in Room.Actions)
					{
						if(act.GroupAddress == ia.Address && IsInternal(act))
						{
							TempAction = act;
							ChangeActionsModus(act);
							break;
						}
					}
				}
			}
		}
	}
}
