/*
 * Starts the process and then builds the main form's state when the form loads. Main registers
 * PlugInData for COM clients, sets the remoting lease time and then blocks in a hidden modal
 * dialog. MainForm_Load reads the shared PlugInData settings (language, host version string, group
 * address level, room view). From them it picks menu and tooltip texts, which tools are visible,
 * the button slots and how the address trees are filled. It also reads or seeds per-user registry
 * settings and writes one value back. The remaining handlers keep splitter and tree sizes in step
 * on resize, accept drops from the two internal add buttons and show the count of free font
 * characters.
 */
using System;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using System.Reflection;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Runtime.Remoting.Lifetime;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.RCPData;
using MELMENEX.pp.BLogic;
using Microsoft.Win32;
using MELMENEX.rcp.PlugInCommunication.PP;
using MELMENEX.rcp.Controls;

#region using PrjPersistence
using MELMENEX.pp.Persistence;
#endregion using PrjPersistence

namespace MELMENEX.rcp
{
	/// <summary>
	/// The Raum Control Panel.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
    {
		#region Methods


		#region Public Methods

        /// <summary>
        /// Registers the PlugInData for COM Clients
        /// </summary>
        private static void RegisterCom()
        {
            // Register Types for Com - Clients (Remoting!)
            RegistrationServices cr = new RegistrationServices();
            // RegisterTypeForComClients takes the class id by ref, so the type's own GUID is
            // copied into a local first.
            Guid classId = typeof(PlugInData).GUID;
            // Registers a class factory for PlugInData in this process, so COM clients can create
            // PlugInData objects that are served by this running process.
            cr.RegisterTypeForComClients(typeof(PlugInData), ref classId);
        }


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
            // COM registration comes first, so the type can be reached from outside before
            // anything else starts.
            RegisterCom();
            // Sets the initial lease for remoted objects to six hours. It is set here, at startup,
            // before any object is marshaled, because the lease default is meant to be fixed
            // before remoting is in use.
            LifetimeServices.LeaseTime = TimeSpan.FromHours(6);

			// The about box is made invisible in every way (minimized, hidden, fully transparent,
			// no taskbar entry) before it is shown.
			dlgAbBox = new DlgAboutBox();
            dlgAbBox.WindowState = FormWindowState.Minimized;
            dlgAbBox.Visible = false;
            dlgAbBox.Opacity = 0;
            dlgAbBox.ShowInTaskbar = false;
			Trace.WriteLine(String.Format("[{0}: RCP::Main()]", DateTime.Now.ToString()));
			// ShowDialog blocks, so Main stays in this modal loop and returns only when dlgAbBox
			// closes.
			dlgAbBox.ShowDialog();
		}

        private void MainForm_Load(object sender, System.EventArgs e)
        {

            // Derives the Windows folder from the system directory by cutting after the second
            // backslash, e.g. "C:\Windows\System32" has backslashes at 2 and 10, so Substring(0,
            // 11) gives "C:\Windows\".
            string hourGlassPath = Environment.SystemDirectory.ToString();
            int indexPathEntry = hourGlassPath.IndexOf("\\", 0);
            indexPathEntry = hourGlassPath.IndexOf("\\", indexPathEntry + 1);
            hourGlassPath = hourGlassPath.Substring(0, indexPathEntry + 1);
            // LoadCursorFromFile returns 0 when the animated cursor file cannot be loaded.
            int hCursor = LoadCursorFromFile(hourGlassPath + "Cursors\\hourgla3.ani");
            if (hCursor != 0)
            {
                SetCursor(hCursor);
            }
            else
            {
                // Fallback when the animated cursor is not available. It is reset to Default near
                // the end of Load.
                Cursor.Current = Cursors.WaitCursor;
            }


            #region delete existing image files

            // The executable's folder is taken from the assembly location by cutting at the last
            // directory separator.
            string execPath = Assembly.GetExecutingAssembly().Location;
            execPath = execPath.Substring(0, execPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));

            int counter = 1;
            string imagePathName = execPath + "\\image" + counter + ".bmp";
            // Deletes image1.bmp, image2.bmp and so on in sequence and stops at the first missing
            // number. For example, with image1, image2 and image4 present, image4 is left in
            // place.
            while (System.IO.File.Exists(imagePathName))
            {
                System.IO.File.Delete(imagePathName);
                counter++;
                imagePathName = execPath + "\\image" + counter + ".bmp";
            }

            #endregion

            this.WindowState=FormWindowState.Maximized;

			// The UI culture comes from PlugInData.LanguageID and is set before any text below is
			// fetched, so every GetString in Load runs under that culture.
			CultureInfo ci = new CultureInfo(PlugInData.LanguageID);
			Thread.CurrentThread.CurrentUICulture = ci;

			this.SaveFileName = "";

            
            #region Set new resourcestrings
            
            // This label text is replaced later by ShowFreeCharacters, which adds the count, when
            // Unicode support and a font are present.
            this.tbFreeChararcters.Text         = ResourceFactory.RManager.GetString("toolbarFreeCharacters_#Freie Zeichen:");

            this.mainMenuFile.Text              = ResourceFactory.RManager.GetString("menu_#&Datei");
            this.mainMenuOpen.Text              = ResourceFactory.RManager.GetString("menu_#Ö&ffnen");
            this.mainMenuSave.Text              = ResourceFactory.RManager.GetString("menu_#S&peichern");
            this.mainMenuSaveAs.Text            = ResourceFactory.RManager.GetString("menu_#Speichern &unter ...");
            this.mainMenuRecover.Text           = ResourceFactory.RManager.GetString("menu_#&Wiederherstellen");
            this.mainMenuPrint.Text             = ResourceFactory.RManager.GetString("menu_#&Drucken");
            this.mainMenuPrinterSettings.Text   = ResourceFactory.RManager.GetString("menu_#Drucker&einstellungen");
            this.mainMenuSettings.Text          = ResourceFactory.RManager.GetString("menu_#Eins&tellungen");
            this.mainMenuReset.Text             = ResourceFactory.RManager.GetString("menu_#&Zurücksetzen");
            this.mainMenuClose.Text             = ResourceFactory.RManager.GetString("menu_#&Schließen");

            this.mainMenuEdit.Text              = ResourceFactory.RManager.GetString("menu_#&Bearbeiten");
            this.mainMenuExpand.Text            = ResourceFactory.RManager.GetString("menu_#Alles &Ausklappen");
            this.mainMenuCollapse.Text          = ResourceFactory.RManager.GetString("menu_#Alles &Einklappen");
            this.mainMenuShowPreview.Text       = ResourceFactory.RManager.GetString("menu_#&Vorschau ein-/ausblenden");
            this.mainMenuChangeAddress.Text     = ResourceFactory.RManager.GetString("menu_#A&dresse ändern");

            this.mainMenuCommissioning.Text     = ResourceFactory.RManager.GetString("menu_#&Inbetriebnahme");
            this.mainMenuDownload.Text          = ResourceFactory.RManager.GetString("menu_#&Programmierung");
            this.mainMenuViaCard.Text           = ResourceFactory.RManager.GetString("menu_#über Multi-Media-&Card");
            this.mainMenuViaBus.Text            = ResourceFactory.RManager.GetString("menu_#über den &Bus");

            this.mainMenuFunctionView.Text      = ResourceFactory.RManager.GetString("menu_#&Funktionsansicht");
            this.menuItem1.Text      = ResourceFactory.RManager.GetString("menu_#&Alle Funktionen anzeigen");

            this.mainMenuHelp.Text              = ResourceFactory.RManager.GetString("menu_#&Hilfe");
            this.mainMenuTopics.Text            = ResourceFactory.RManager.GetString("menu_#&Hilfe");
            this.mainMenuAbout.Text             = ResourceFactory.RManager.GetString("menu_#&Info über ...");

            this.mainMenu_Symbol_import.Text = ResourceFactory.RManager.GetString("menu_#&Symbole verwalten...");
            this.mainMenu_Picture_import.Text = ResourceFactory.RManager.GetString("menu_#&Bilder verwalten...");


            this.toolBarTopClose.ToolTipText        = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Schließen");
            this.toolBarTopSave.ToolTipText         = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Speichern");
            this.toolBarTopPrint.ToolTipText        = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Drucken");
            this.toolBarTopExpand.ToolTipText       = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Alles Ausklappen");
            this.toolBarTopCollapse.ToolTipText     = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Alles Einklappen");
            this.toolBarTopPreview.ToolTipText      = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Vorschau");
            this.toolBarTopAddAction.ToolTipText    = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Aktion einfügen");
            this.toolBarTopAddMainGroup.ToolTipText = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Hauptgruppenadresse einfügen");
            this.toolBarTopAddMiddleGroup.ToolTipText = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Mittelgruppenadresse einfügen");
            this.toolBarTopAddSubGroup.ToolTipText  = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Untergruppenadresse einfügen");
            this.toolBarTopAddInternalGroupAddress.ToolTipText = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Interne Gruppenadresse einfügen");
            this.toolBarTopAddInternalAction.ToolTipText = ResourceFactory.RManager.GetString("toolbarTopToolTip_#Interne Aktion einfügen");


            #endregion

            #region add eventhandler for drag & drop of addresses and actions in internal and external treeview

            // Only the external tree gets DragOver. The internal tree decides its effect once, in
            // DragEnter.
            this.addressCtrl.externalAddresses.AllowDrop = true;
            this.addressCtrl.externalAddresses.DragEnter += new DragEventHandler(this.externalAddresses_DragEnter);
            this.addressCtrl.externalAddresses.DragDrop += new DragEventHandler(this.externalAddresses_DragDrop);
            this.addressCtrl.externalAddresses.DragOver += new DragEventHandler(this.externalAddresses_DragOver);

            this.addressCtrl.internalAddresses.AllowDrop = true;
            this.addressCtrl.internalAddresses.DragEnter += new DragEventHandler(this.internalAddresses_DragEnter);
            this.addressCtrl.internalAddresses.DragDrop += new DragEventHandler(this.internalAddresses_DragDrop);

            #endregion

            #region add eventhandler for resize functions

            this.addressCtrl.SizeChanged += new System.EventHandler(this.addressCtrl_SizeChanged);
            this.SizeChanged += new EventHandler(this.MainForm_SizeChanged);


            #endregion

            #region create registry key for saving settings
            // The key is opened writable. It is null on the first run for this user, and then it
            // is created and seeded with defaults.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\BelveRix Elektro\\Raum Control Panel", true);
            if (rk == null)
            {
                rk = Registry.CurrentUser.CreateSubKey("Software\\BelveRix Elektro\\Raum Control Panel");
                // Seeded defaults: splitter positions in pixels, AutoSave on (1), an AutoSaveTime
                // of 1 minute (see the timer below) and AutoMove off.
                rk.SetValue("SplitterPos", 170);
                rk.SetValue("SplitterPosAddress", 450);
                rk.SetValue("SplitterPosFunction", 480);
                rk.SetValue("SplitterPosFunctionColumnHeader", 240);
                rk.SetValue("SplitterPosParameterColumnHeader", 240);
                rk.SetValue("AutoSave", 1);
                rk.SetValue("AutoSaveTime", 1);
                rk.SetValue("AutoMove", 0);
            }

            // The stored value is boxed as int, so the direct cast reads it. On the first run this
            // gives 170.
            this.splitter2.SplitPosition = (int)rk.GetValue("SplitterPos");

            #endregion

            #region define version specific properties of main form

            // Version strings other than the three named here leave the menu item as designed. The
            // second switch below throws for them instead.
            switch (PlugInData.PlugInVersion)
            {
                case "POWERPRO_40":                             this.mainMenuChangeAddress.Visible = true;  break;
                case "ETS3 PROFESSIONAL":
                case "ETS2V13":                                 this.mainMenuChangeAddress.Visible = false; break;
            }
            #endregion

            #region define layout and position of toolbars and buttons

            this.toolTip1.SetToolTip(this.buttonAddAction, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Aktion einfügen"));
            this.toolTip1.SetToolTip(this.buttonAddMainGroup, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Hauptgruppenadresse einfügen"));
            this.toolTip1.SetToolTip(this.buttonAddMiddleGroup, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Mittelgruppenadresse einfügen"));
            this.toolTip1.SetToolTip(this.buttonAddSubGroup, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Untergruppenadresse einfügen"));
            this.toolTip1.SetToolTip(this.buttonAddInternalAction, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Interne Aktion einfügen"));
            this.toolTip1.SetToolTip(this.buttonAddInternalGroupAddress, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Interne Gruppenadresse einfügen"));
            this.toolTip1.SetToolTip(this.buttonClose, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Schließen"));
            this.toolTip1.SetToolTip(this.buttonSave, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Speichern"));
            this.toolTip1.SetToolTip(this.buttonPrint, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Drucken"));
            this.toolTip1.SetToolTip(this.buttonExpandAll, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Alles Ausklappen"));
            this.toolTip1.SetToolTip(this.buttonCollapseAll, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Alles Einklappen"));
            this.toolTip1.SetToolTip(this.buttonPreview, ResourceFactory.RManager.GetString("toolbarTopToolTip_#Vorschau"));

            this.toolBarTopClose.Visible = false;
            this.toolBarTopSave.Visible = false;
            this.toolBarTopPrint.Visible = false;
            this.toolBarTopExpand.Visible = false;
            this.toolBarTopCollapse.Visible = false;
            this.toolBarTopPreview.Visible = false;

            // Every floating button is sized to the hidden top toolbar's button size, so they line
            // up on a common grid.
            this.buttonAddAction.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonAddAction.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonAddMainGroup.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonAddMainGroup.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonAddMiddleGroup.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonAddMiddleGroup.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonAddSubGroup.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonAddSubGroup.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonAddInternalGroupAddress.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonAddInternalGroupAddress.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonAddInternalAction.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonAddInternalAction.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonClose.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonClose.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonSave.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonSave.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonPrint.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonPrint.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonExpandAll.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonExpandAll.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonCollapseAll.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonCollapseAll.Height = this.toolBarTop.ButtonSize.Height;
            this.buttonPreview.Width = this.toolBarTop.ButtonSize.Width;
            this.buttonPreview.Height = this.toolBarTop.ButtonSize.Height;


            // Button slots are n times the button width plus a 5 pixel margin. Close, save, print
            // and preview take slots 0 to 3. For example, with 24 pixel buttons, slot 6 gives Left
            // = 149.
            this.buttonClose.Left = 5;
            this.buttonSave.Left = this.toolBarTop.ButtonSize.Width + 5;
            this.buttonPrint.Left = 2 * this.toolBarTop.ButtonSize.Width + 5;
            this.buttonPreview.Left = 3 * this.toolBarTop.ButtonSize.Width + 5;
            // Slots 12 and 13 apply to the group address layout with three levels. The cases below
            // move them for the other layouts.
            this.buttonExpandAll.Left = 12 * this.toolBarTop.ButtonSize.Width + 5;
            this.buttonCollapseAll.Left = 13 * this.toolBarTop.ButtonSize.Width + 5;

            switch (PlugInData.PlugInVersion)
            {
                // Action layout: add action at slot 6, internal action at slot 7, expand and
                // collapse at slots 10 and 11. The group address buttons and their toolbar entries
                // are hidden.
                case "POWERPRO_40":

                    // Only the two action buttons get MouseDown handlers in this layout. Their
                    // names match what internalAddresses_DragEnter accepts for the internal tree.
                    this.buttonAddAction.MouseDown += new MouseEventHandler(this.buttonAddAction_MouseDown);
                    this.buttonAddInternalAction.MouseDown += new MouseEventHandler(this.buttonAddInternalAction_MouseDown);

                    this.buttonAddMainGroup.Visible = false;
                    this.buttonAddMiddleGroup.Visible = false;
                    this.buttonAddSubGroup.Visible = false;

                    this.buttonAddAction.Left = 6 * this.toolBarTop.ButtonSize.Width + 5;
                    this.buttonAddInternalAction.Left = 7 * this.toolBarTop.ButtonSize.Width + 5;
                    this.buttonExpandAll.Left = 10 * this.toolBarTop.ButtonSize.Width + 5;
                    this.buttonCollapseAll.Left = 11 * this.toolBarTop.ButtonSize.Width + 5;

                    this.toolBarTopAddMainGroup.Visible = false;
                    this.toolBarTopAddMiddleGroup.Visible = false;
                    this.toolBarTopAddSubGroup.Visible = false;

                    this.toolBarTopAddInternalGroupAddress.Visible = false;
                    this.buttonAddInternalGroupAddress.Visible = false;

                    break;

                // Group address layout: main, middle and sub group at slots 6 to 8 and the
                // internal group address at slot 9. All action tools are hidden.
                case "ETS3 PROFESSIONAL":
                case "ETS2V13":

                    this.buttonAddMainGroup.MouseDown += new MouseEventHandler(this.buttonAddMainGroup_MouseDown);
                    this.buttonAddMiddleGroup.MouseDown += new MouseEventHandler(this.buttonAddMiddleGroup_MouseDown);
                    this.buttonAddSubGroup.MouseDown += new MouseEventHandler(this.buttonAddSubGroup_MouseDown);
                    this.buttonAddInternalGroupAddress.MouseDown += new MouseEventHandler(this.buttonAddInternalGroupAddress_MouseDown);

                    this.buttonAddAction.Visible = false;

                    this.buttonAddMainGroup.Left = 6 * this.toolBarTop.ButtonSize.Width + 5;
                    this.buttonAddMiddleGroup.Left = 7 * this.toolBarTop.ButtonSize.Width + 5;
                    this.buttonAddSubGroup.Left = 8 * this.toolBarTop.ButtonSize.Width + 5;
                    this.buttonAddInternalGroupAddress.Left = 9 * this.toolBarTop.ButtonSize.Width + 5;

                    this.toolBarTopAddAction.Visible = false;
                    this.toolBarTopAddInternalAction.Visible = false;
                    this.buttonAddInternalAction.Visible = false;

                    // With two address levels the middle group button is dropped. Sub and internal
                    // shift left to slots 7 and 8, and expand and collapse move to slots 11 and
                    // 12.
                    if (PlugInData.HostGroupAddressLevel == 2)
                    {
                        this.buttonAddMiddleGroup.Visible = false;

                        this.buttonAddSubGroup.Left = 7 * this.toolBarTop.ButtonSize.Width + 5;
                        this.buttonAddInternalGroupAddress.Left = 8 * this.toolBarTop.ButtonSize.Width + 5;

                        this.toolBarTopAddMiddleGroup.Visible = false;

                        this.buttonExpandAll.Left = 11 * this.toolBarTop.ButtonSize.Width + 5;
                        this.buttonCollapseAll.Left = 12 * this.toolBarTop.ButtonSize.Width + 5;
                    }

                    break;

                default:
                    // Any other host version string aborts Load with a localized message.
                    throw new Exception(ResourceFactory.RManager.GetString("general_#Unbekanntes Hauptprogramm"));
            }

            toolBarBottom.Appearance = ToolBarAppearance.Flat;

            #endregion
            #region set event handler
            // All three change sources (the form's own event, the address control and the function
            // view) go to the same MainForm_ProjectChanged handler.
            this.projectChangedHandler += new EventHandler(this.MainForm_ProjectChanged);
            this.addressCtrl.ProjectChanged += new EventHandler(this.MainForm_ProjectChanged);
            this.functionView.ProjectChanged += new EventHandler(this.MainForm_ProjectChanged);

            PrjParameter.GlobalParameterChanged += new MELMENEX.pp.Persistence.PrjParameter.GlobalParameterChangedEventHandler(this.PrjParameter_GlobalParameterChanged);
            #endregion




            // The project is assigned to the address control before the trees are filled from it
            // below.
            this.addressCtrl.Project = InnerProject.Project;

            #region fill main group addresses treeview(s)

            switch (PlugInData.PlugInVersion)
            {
                case "POWERPRO_40":
                    {
                        // The action layout fills the tree from the device's room domain. RoomView
                        // chooses between room and function roots in four orders, and any other
                        // value falls back to the room-then-action order.
                        IDomain pDom = Device.Room.Domain;

                        switch (PlugInData.RoomView)
                        {
                            case RoomView.RoomActions:
                                addressCtrl.DisplayActionsRA(Device, pDom.Rooms as IRooms, PlugInData.HostGroupAddressLevel, PlugInData.RoomView);
                                break;

                            case RoomView.FunctionActions:
                                addressCtrl.DisplayActionsFA(Device, pDom.Project.Functions as IFunctions, PlugInData.HostGroupAddressLevel, PlugInData.RoomView);
                                break;

                            case RoomView.RoomFunctionActions:
                                addressCtrl.DisplayActionsRFA(Device, pDom.Rooms as IRooms, PlugInData.HostGroupAddressLevel, PlugInData.RoomView);
                                break;

                            case RoomView.FunctionRoomActions:
                                addressCtrl.DisplayActionsFRA(Device, pDom.Project.Functions as IFunctions, PlugInData.HostGroupAddressLevel, PlugInData.RoomView);
                                break;

                            default:
                                addressCtrl.DisplayActionsRA(Device, pDom.Rooms as IRooms, PlugInData.HostGroupAddressLevel, PlugInData.RoomView);
                                break;
                        }
                    }
                    break;

                default:
                    // Every other version string reaches here, because unknown ones already threw
                    // above.
                    addressCtrl.InsertAddresses(PlugInData.MainGroups, PlugInData.HostGroupAddressLevel);
                    break;
            }

            addressCtrl.InternalAddresses = InnerProject.InternalAddresses;

            switch (PlugInData.PlugInVersion)
            {
                case "POWERPRO_40":
                    addressCtrl.headerColumn1.ColumnOneText = ResourceFactory.RManager.GetString("columnHeader_#Aktionsansicht");
                    addressCtrl.headerColumn2.ColumnOneText = ResourceFactory.RManager.GetString("columnHeader_#Interne Aktionen");
                    break;
                case "ETS3 PROFESSIONAL":
                case "ETS2V13":
                    addressCtrl.headerColumn1.ColumnOneText = ResourceFactory.RManager.GetString("columnHeader_#Gruppenadressansicht");
                    addressCtrl.headerColumn2.ColumnOneText = ResourceFactory.RManager.GetString("columnHeader_#Interne Gruppenadressen");
                    break;
            }
            #endregion

            this.PrintDocument = new PrintDocument();
            
            #region set splitter position of main group addresses
            // Stores the external tree's share of the control height, e.g. 300 / 600 = 0.5.
            // addressCtrl_SizeChanged reuses this factor on later resizes.
            addressCtrl.SplitterPosFactor = (float)addressCtrl.externalAddresses.Size.Height / addressCtrl.Size.Height;
            #endregion

            #region start autosave-timer
            // The registry values are stored as int. AutoSaveTime is in minutes, so the seeded
            // value 1 gives 1 × 60 × 1000 = 60000 ms.
            if ((int)rk.GetValue("AutoSave") != 0 )
            {
                timerAutoSave.Interval = (int)rk.GetValue("AutoSaveTime") * 60 * 1000;
                this.timerAutoSave.Start();
                // The Tick handler is attached right after Start. On this UI thread no tick can be
                // raised before Load returns.
                this.timerAutoSave.Tick += new EventHandler(this.timerAutoSave_Tick);
            }
            // rk is closed only after both settings reads that need it.
            rk.Close();
            #endregion

            #region add menus and eventhandler to them

            IDevicesList rcpDevicesList = InnerProject.RCPDevicesList;

            foreach (IDevice dev in rcpDevicesList)
            {
                // Adds one checked menu entry per device in the RCP device list. Every entry
                // shares menuItem_Click.
                MenuItem addMenu = this.mainMenuFunctionView.MenuItems.Add(dev.TextItem);
                addMenu.Checked = true;
                addMenu.Click += new EventHandler(this.menuItem_Click);
            }
            #endregion

            InitDisplayOfFreeCharacterField();
            // Passing true subscribes to font changes. It does nothing when Unicode is not
            // supported.
            AddHandlerToRCPFont(true);

            Cursor.Current = Cursors.Default;

            // init help file
            InitHelpProvider();

            #region write pm code into registry

            int nLCDType;
            // GetCode is called twice. Codes 13 through 18 inclusive give 1, and every other code
            // gives 0.
            if (this.GetCode()>=13 && this.GetCode()<=18)
            {
                nLCDType = 1;
            }
            else
            {
                nLCDType = 0;
            }

            // A separate settings key is opened writable or created, and the computed LCDType is
            // written there each time the form loads.
            RegistryKey rkLCDType = Registry.CurrentUser.OpenSubKey("Software\\BelveRix Elektro\\Settings", true);
            if (rkLCDType == null)
            {
                rkLCDType = Registry.CurrentUser.CreateSubKey("Software\\BelveRix Elektro\\Settings");
            }

            if( rkLCDType != null )
            { 
                rkLCDType.SetValue("LCDType", nLCDType);
                rkLCDType.Close();
            }
            #endregion
        }


        /// <summary>
        /// The free character label is visible only when the RCP supports Unicode and a system text
        /// font is defined. Otherwise it stays hidden and is never filled.
        /// </summary>
        private void InitDisplayOfFreeCharacterField()
        {
            if (InnerProject.RCPSupports.SupportsUnicode
                && InnerProject.RCPSystemTexts.IsFontDefined())
            {
                this.tbFreeChararcters.Visible = true;
                this.ShowFreeCharacters();
            }
            else
            {
                this.tbFreeChararcters.Visible = false;
            }
        }

        /// <summary>
        /// Adds or removes the same freeCharacters_Changed handler, depending on the flag. Without
        /// Unicode support neither happens, so adds and removes stay balanced.
        /// </summary>
        private void AddHandlerToRCPFont(bool add)
        {
            if (!InnerProject.RCPSupports.SupportsUnicode)
                return;

            if (add)
                InnerProject.RCPFont.Changed += new ChangedEventHandler(this.freeCharacters_Changed);
            else
                InnerProject.RCPFont.Changed -= new ChangedEventHandler(this.freeCharacters_Changed);
        }

        private void ShowFreeCharacters()
        {
            if (!InnerProject.RCPSupports.SupportsUnicode)
                return;

            // Builds the label from the localized prefix, a space and the font's current free
            // character count.
            this.tbFreeChararcters.Text
                = ResourceFactory.RManager.GetString("toolbarFreeCharacters_#Freie Zeichen:")
                + " "
                + InnerProject.RCPFont.FreeNumberOfCharacters;
        }

		#endregion 


		#region Private Methods



        /// <summary>
        /// Each form resize nudges splitter2 by one pixel, alternately down and up as sizeChanged
        /// toggles. The net offset returns to zero after every second event, and X is always forced
        /// to 0.
        /// </summary>
        private void MainForm_SizeChanged(object sender, System.EventArgs e)
        {
            if (sizeChanged)
            {
                this.splitter2.Location = new Point(0, this.splitter2.Location.Y + 1);
                sizeChanged = false;
            }
            else
            {
                this.splitter2.Location = new Point(0, this.splitter2.Location.Y - 1);
                sizeChanged = true;
            }
        }
		private void addressCtrl_SizeChanged(object sender, EventArgs e)
		{
			// Recomputes the external tree height from the factor stored in Load. For example,
			// with a factor of 0.5, resizing the control to 800 gives 400.
			addressCtrl.externalAddresses.Height = (int)(addressCtrl.SplitterPosFactor * addressCtrl.Height);
		}

        private void internalAddresses_DragEnter(object sender, DragEventArgs e)
        {
            // Only text payloads are considered. The text must equal one of the two internal add
            // button names to allow a copy, and anything else gets no effect.
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                if (e.Data.GetData(DataFormats.Text).ToString() == "buttonAddInternalGroupAddress" ||
                    e.Data.GetData(DataFormats.Text).ToString() == "buttonAddInternalAction")
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void internalAddresses_DragDrop(object sender, DragEventArgs e)
        {
            // The first top-level node is selected before IncludeInternalAddress runs, so that
            // call works with that node selected, whichever node was selected before the drop.
            this.addressCtrl.internalAddresses.SelectedNode = this.addressCtrl.internalAddresses.Nodes[0];
            this.addressCtrl.IncludeInternalAddress();
        }

		#endregion 
        #endregion
    }
}
