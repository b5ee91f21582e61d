/*
 * Pushes the group-address tree into the host through PlugInEvents, restores a room from a
 * binary-serialized temp file, and prints a configuration report; it also holds the small menu and
 * button handlers. Printing runs in two passes. mainMenuPrint_Click writes the whole report as
 * indented text lines to print.txt next to the assembly and counts them in LinesCount.
 * PrintDocument_PrintPage then reads that file back through the shared StreamReader one page at a
 * time and uses LinesCount for the "page x of y" header. PageNumber, PageNumbers, PrintFont,
 * LinesCount, StreamReader and CountBmp are form-level state shared by these steps and reset at
 * the start of each print. A restore replaces InnerProject only after the old project's database
 * has been detached, then re-points the controls and reconciles internal addresses and
 * associations with the restored actions.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Microsoft.Win32;
using PrjDB = MELMENEX.pp.BLogic.Data;
using Action = MELMENEX.pp.BLogic.Action;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.Utilities;
using Utilities = MELMENEX.pp.Utilities.Utilities;
using MELMENEX.rcp;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.Controls;
using ResourceFactory;

namespace MELMENEX.rcp
{
    #region Hauptfenster
    /// <summary>
    /// Das Hauptfenster der RCP-Settings-Anwendung
    /// </summary>
    public partial class MainForm : Form
	{
        /// <summary>
        /// Gruppenadressen im ETS anlegen.
        /// </summary>
        private void AddGroups()
        {
            // Walks main, middle and sub groups in that nesting order, so each middle group is
            // created with the ID its main group has just received. Only entries with a non-empty
            // guid are created in the host, and each returned ID is stored back on the group
            // object.
            Utilities.WriteLine("Info MainForm_AddGroups()");

            PlugInEvents pe = new PlugInEvents(PlugInData.HostDispatch,
                PlugInData.PlugInVersion);

            foreach (MainGroup mainGroup in addressCtrl.MainGroups)
            {
                if (!mainGroup.guid.Equals(Guid.Empty))
                {
                    mainGroup.id = pe.CreateMainGroup((short)mainGroup.address, mainGroup.name);
                }

                foreach (MiddleGroup middleGroup in mainGroup.middleGroups)
                {
                    if (!middleGroup.guid.Equals(Guid.Empty))
                    {
                        // mainGroup.id is refreshed above only when the main group's guid is set;
                        // otherwise whatever ID the object already carries is passed as the
                        // parent.
                        middleGroup.id = pe.CreateMiddleGroup(mainGroup.id, (short)middleGroup.address, middleGroup.name);
                    }

                    foreach (SubGroup subGroup in middleGroup.subGroups)
                    {
                        if (!subGroup.guid.Equals(Guid.Empty))
                        {
                            // Combines the three address parts into one group address so the
                            // action bound to that numeric address can be looked up.
                            GroupAddress groupAddress =
                                new GroupAddress(addressCtrl.AddressLevel);
                            groupAddress.MainGroup = mainGroup.address;
                            groupAddress.MiddleGroup = middleGroup.address;
                            groupAddress.SubGroup = subGroup.address;

							IAction pAction = GetActionForSubSroup(groupAddress.Number);
							
							// Sub groups with no action, or with an internal action, are not
							// created in the host and keep their previous id.
							if (pAction != null && !addressCtrl.IsInternal(pAction))
							{
                                // In three-level addressing the sub-group number is passed as it
                                // is. In both branches the new host ID is copied to the action
                                // only when the action's own sub group is this one, matched by
                                // guid.
                                if (addressCtrl.AddressLevel == 3)
                                {
                                    subGroup.id = pe.CreateSubGroup
                                        ((short)mainGroup.address,
                                        "",
                                        (short)middleGroup.address,
                                        "",
                                        (short)subGroup.address, 
                                        subGroup.name);

                                    // Nach der Anlage der Gruppe im ETS die ID an der Action setzen
                                    if (addressCtrl.GetSubGroupForAction(pAction).guid.Equals(subGroup.guid))
                                        ((Action)pAction).ExternalGroupAddressID = subGroup.id;
                                }
                                else
                                {
                                    // In other address levels the stored sub address includes the
                                    // middle group times 256, which is removed here. For example,
                                    // middle group 2 with sub address 515 gives 515 - 512 = 3.
                                    int sgAddress = subGroup.address - (middleGroup.address * 256);
                                    subGroup.id = pe.CreateSubGroup
                                        ((short)mainGroup.address, 
                                        "",
                                        (short)middleGroup.address, 
                                        "",
                                        (short)sgAddress, 
                                        subGroup.name);

                                    // Nach der Anlage der Gruppe im ETS die ID an der Action setzen
                                    if (addressCtrl.GetSubGroupForAction(pAction).guid.Equals(subGroup.guid))
                                        ((Action)pAction).ExternalGroupAddressID = subGroup.id;
                                }
							}
						}
                    }
                }
            }
        }

        /// <summary>
        /// Hands the current InnerProject, its first room of the first domain, its internal
        /// addresses and its devices to both views. It must run again whenever InnerProject is
        /// replaced, as after a restore, or the views keep the old objects.
        /// </summary>
        private void InitRCPControls()
        {
            // Project und Raum zuweisen
            addressCtrl.Project  = InnerProject.Project;

            addressCtrl.Room = InnerProject.Project.Domains[0].Rooms[0];
            functionView.GridFunctionView.Project = InnerProject.Project;
            functionView.GridFunctionView.Room = InnerProject.Project.Domains[0].Rooms[0];
			// interne GAs zuweisen
			addressCtrl.InternalAddresses = InnerProject.InternalAddresses;
            functionView.InternalAddresses  = InnerProject.InternalAddresses;
			functionView.NewProject       = InnerProject.NewProject;
			functionView.Devices          = InnerProject.RCPDevicesList;
        }

		/// <summary>
		/// Raum aus Datei wiederherstellen.
		/// </summary>
        private void mainMenuRecover_Click(object sender, EventArgs e)
		{
			Stream stream;
			// ProjectBinder, as the formatter's SerializationBinder, decides which type each
			// serialized type name in the stream is bound to.
			IFormatter formatter = new BinaryFormatter();
			formatter.Binder = new ProjectBinder();
			string name = "";
			Cursor.Current = Cursors.WaitCursor;
			// Slashes in project name and article number become underscores so they cannot add
			// path segments to the file name.
			string projectName = PlugInData.ProjectName;
			projectName = projectName.Replace("\\", "_");
			projectName = projectName.Replace("/", "_");

			string artNumber = PlugInData.ArtNumber;
			artNumber = artNumber.Replace("\\", "_");
			artNumber = artNumber.Replace("/", "_");

			// ReplaceCharacters lower-cases this and turns the leading backslash and every other
			// character outside a-z, 0-9, '_' and '.' into '_'. For example, project 'Haus A',
			// article '12/3' and a formatted address '1.1.5' give '_haus_a_12_3_1.1.5', and then
			// '_haus_a_12_3_1.1.5.paf' in the temp folder.
			name = name + "\\" + projectName + "_" + artNumber + "_" + FormatDeviceAddress(PlugInData.DeviceAddress);
			name = ReplaceCharacters(name);
			name = Path.GetTempPath() + name + ".paf";
			
			// Without a saved file the restore silently does nothing and the current project
			// stays.
			if (!File.Exists(name))
				return;
			
			Utilities.WriteLine("Info MainForm_mainMenuRecover_Click(): " + name);
			Cursor.Current = Cursors.WaitCursor;

			// EventHandler abkoppeln
			AddHandlerToRCPFont(false);

			// Font handlers are detached before reading and reattached on every later exit:
			// deserialization failure, incompatible project and success.
			stream = new FileStream(name, FileMode.Open);
			InnerProject tmpProject;
			try
			{
				// Any deserialization failure is shown to the user and leaves the current project
				// untouched. The finally block closes the file in both cases.
				tmpProject = (InnerProject)formatter.Deserialize(stream);
			}
			catch (Exception ex)
			{
				AddHandlerToRCPFont(true);
				MessageBox.Show(ex.Message);
				return;
			}
			finally
			{
				stream.Close();
			}

            // An incompatible saved project is dropped without a message, again keeping the
            // current one.
            if (!this.Compatible(tmpProject, this.InnerProject))
            {
                AddHandlerToRCPFont(true);
                return;
            }

			// Datenbank abkoppeln
            ((PrjDB)InnerProject.Project).Database.DetachCollections();
            ((PrjDB)InnerProject.Project).Database.DetachEvents();

			// The old project's database collections and events have been detached just above,
			// before devices are reset and InnerProject is swapped. Events are attached again only
			// on the new project.
			this.ResetDevices();

			// Memberobjekt erneuern
			InnerProject = null;
			InnerProject = tmpProject;
			// Static state derived from the project is rebuilt from the restored instance before
			// any control sees it.
			InnerProject.InitStaticProperties();

			// EventHandler wieder ankoppeln
			AddHandlerToRCPFont(true);

            ((PrjDB)InnerProject.Project).Database.AttachEvents();

			// Until this call the address control and function view still reference the old
			// project.
			this.InitRCPControls();
			// Jetzt werden unbekannte Internal Actions ergänzt
			if(PlugInData.PlugInVersion != "POWERPRO_40")
			{
				// Skipped when the plug-in version is 'POWERPRO_40'. An internal action whose
				// group address is not yet in InternalAddresses is added both to that list and to
				// the room. Each non-internal action goes to InsertLostAddresses.
				foreach(IAction pAction in InnerProject.Project.Domains[0].Rooms[0].Actions)
				{
					if(addressCtrl.IsInternal(pAction))
					{
                        bool mapped = false;
						// InternalAddresses is cast to ArrayList here and in the Add below, so it
						// must be one at run time.
						foreach(InternalAddress internalAddress in (ArrayList)addressCtrl.InternalAddresses)
						{
							if(pAction.GroupAddress == internalAddress.Address)
							{
                                mapped = true;
                                break; 
							}
						}
                        if (!mapped)
                        {
                            ((ArrayList)addressCtrl.InternalAddresses).Add(new InternalAddress((uint)pAction.GroupAddress, pAction.Name));
                            addressCtrl.AddNewInternalActionToRaum(pAction.GroupAddress, pAction.Name);
                        }
					}
					else
					{
						addressCtrl.InsertLostAddresses(pAction);
					}
				}
			}
            // Alle Assoziationen der Actions werden gegen die lokale Hashtable
            // geprüft, damit nachher korrekt gespeichert wird
            foreach (IAction pAction in InnerProject.Project.Domains[0].Rooms[0].Actions)
            {
                // Every association of the restored actions is registered in NewAssociations under
                // its ItemID. The Contains check keeps Add from seeing a key twice. A
                // re-registered ID is also taken out of RemovedAssociations, so saving does not
                // treat it as removed.
                foreach (IAssociation asso in pAction.Associations)
                {
                    if (!NewAssociations.Contains(asso.ItemID))
                    {
                        if (functionView.GridFunctionView.RemovedAssociations.Contains(asso.ItemID))
                        {
                            functionView.GridFunctionView.RemovedAssociations.Remove(asso.ItemID);
                        }
                        NewAssociations.Add(asso.ItemID, asso);
                    }
                }
            }
                
			this.ShowFreeCharacters();
			Cursor.Current = Cursors.Default;

            FreeMemoryLeak();
		}

        /// <summary>
        /// Ersetzt bei einem String die (für den Dateinamen) nicht zugelässigen Zeichen durch "_"
        /// </summary>
        private string ReplaceCharacters(string fileName)
        {
            // Lower-casing first means only lower-case letters need listing. Replace swaps every
            // occurrence of the offending character at once and keeps the length unchanged, so the
            // index loop stays valid. Example: 'A/b C' becomes 'a/b c', then 'a_b c', then
            // 'a_b_c'.
            fileName = fileName.ToLower();
            for (int i = 0; i <= fileName.Length - 1; i++)
            {
                if (
                    fileName.Substring(i, 1).CompareTo("a") != 0 &&
                    fileName.Substring(i, 1).CompareTo("b") != 0 &&
                    fileName.Substring(i, 1).CompareTo("c") != 0 &&
                    fileName.Substring(i, 1).CompareTo("d") != 0 &&
                    fileName.Substring(i, 1).CompareTo("e") != 0 &&
                    fileName.Substring(i, 1).CompareTo("f") != 0 &&
                    fileName.Substring(i, 1).CompareTo("g") != 0 &&
                    fileName.Substring(i, 1).CompareTo("h") != 0 &&
                    fileName.Substring(i, 1).CompareTo("i") != 0 &&
                    fileName.Substring(i, 1).CompareTo("j") != 0 &&
                    fileName.Substring(i, 1).CompareTo("k") != 0 &&
                    fileName.Substring(i, 1).CompareTo("l") != 0 &&
                    fileName.Substring(i, 1).CompareTo("m") != 0 &&
                    fileName.Substring(i, 1).CompareTo("n") != 0 &&
                    fileName.Substring(i, 1).CompareTo("o") != 0 &&
                    fileName.Substring(i, 1).CompareTo("p") != 0 &&
                    fileName.Substring(i, 1).CompareTo("q") != 0 &&
                    fileName.Substring(i, 1).CompareTo("r") != 0 &&
                    fileName.Substring(i, 1).CompareTo("s") != 0 &&
                    fileName.Substring(i, 1).CompareTo("t") != 0 &&
                    fileName.Substring(i, 1).CompareTo("u") != 0 &&
                    fileName.Substring(i, 1).CompareTo("v") != 0 &&
                    fileName.Substring(i, 1).CompareTo("w") != 0 &&
                    fileName.Substring(i, 1).CompareTo("x") != 0 &&
                    fileName.Substring(i, 1).CompareTo("y") != 0 &&
                    fileName.Substring(i, 1).CompareTo("z") != 0 &&
                    fileName.Substring(i, 1).CompareTo("0") != 0 &&
                    fileName.Substring(i, 1).CompareTo("1") != 0 &&
                    fileName.Substring(i, 1).CompareTo("2") != 0 &&
                    fileName.Substring(i, 1).CompareTo("3") != 0 &&
                    fileName.Substring(i, 1).CompareTo("4") != 0 &&
                    fileName.Substring(i, 1).CompareTo("5") != 0 &&
                    fileName.Substring(i, 1).CompareTo("6") != 0 &&
                    fileName.Substring(i, 1).CompareTo("7") != 0 &&
                    fileName.Substring(i, 1).CompareTo("8") != 0 &&
                    fileName.Substring(i, 1).CompareTo("9") != 0 &&
                    fileName.Substring(i, 1).CompareTo("0") != 0 &&
                    fileName.Substring(i, 1).CompareTo("_") != 0 &&
                    fileName.Substring(i, 1).CompareTo(".") != 0
                    )
                {
                    fileName = fileName.Replace(fileName.Substring(i, 1), "_");
                }
            }
            return fileName;
        }

		private void addressCtrl_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Alle Elemente der Liste aufklappen.
		/// </summary>
		private void mainMenuExpand_Click(object sender, System.EventArgs e)
		{
			// Fires the first item of the function-view menu before expanding, so that item's
			// handler runs before ExpandAll.
			mainMenuFunctionView.MenuItems[0].PerformClick();
			functionView.ExpandAll();
		}

		/// <summary>
		/// Alle Elemente der Liste zuklappen.
		/// </summary>
		private void mainMenuCollapse_Click(object sender, System.EventArgs e)
		{
			functionView.CollapseAll();
		}

		/// <summary>
		/// Raum beenden.
		/// </summary>
		private void buttonClose_Click(object sender, EventArgs e)
		{
			// The toolbar buttons reuse the menu handlers and move focus to button13. Close,
			// expand and collapse move it before the action; save, print and preview move it
			// after.
			button13.Select();
            
			Close();
		}

		/// <summary>
		/// Raum speichern.
		/// </summary>
		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			mainMenuSave_Click(sender, e);
			button13.Select();
		}

		/// <summary>
		/// Raum drucken.
		/// </summary>
		private void buttonPrint_Click(object sender, System.EventArgs e)
		{
			mainMenuPrint_Click(sender, e);
			button13.Select();
		}

		/// <summary>
		/// Alles aufklappen.
		/// </summary>
		private void buttonExpandAll_Click(object sender, System.EventArgs e)
		{
			button13.Select();

			mainMenuExpand_Click(sender, e);
		}

		/// <summary>
		/// Alles zuklappen.
		/// </summary>
		private void buttonCollapseAll_Click(object sender, System.EventArgs e)
		{
			button13.Select();

			mainMenuCollapse_Click(sender, e);
		}

		/// <summary>
		/// Vorschau drucken.
		/// </summary>
		private void buttonPreview_Click(object sender, System.EventArgs e)
		{
			mainMenuShowPreview_Click(sender, e);
			button13.Select();
		}
		
		/// <summary>
		/// Anzeige der Main-Help-File - CHM, dabei wird vorausgesetzt, dass die Help-Datei im HelpVerzeichnis des Programmverzeichnises zu finden ist.
		/// </summary>
        private void mainMenuTopics_Click(object sender, System.EventArgs e)
        {
            // Opens the culture-specific path stored in helpProvider.HelpNamespace, so
            // InitHelpProvider must have run first.
            System.Windows.Forms.Help.ShowHelp(this, helpProvider.HelpNamespace);
		}
		
		/// <summary>
		/// Helpfile initialisieren.
		/// </summary>
        private void InitHelpProvider()
        {
            // HelpFile am Assemblyverzeichnis
            // => RCP-Home-Verzeichnis
            string applicationPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Cuts the file name off the assembly location, leaving its directory with no trailing
            // separator.
            applicationPath = applicationPath.Substring(0, applicationPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));

            // HelpFile anpassbar für verschiedene Kulturen
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            // E.g. UI culture 'de-DE' gives '<dir>\on_hilfe\Help_de-DE.chm'. The file name follows
            // the full culture name, not just the language.
            string helpFile = string.Format("{0}{2}on_hilfe{2}Help_{1}.chm",
                applicationPath, uiCulture.Name, System.IO.Path.DirectorySeparatorChar);
            helpProvider.HelpNamespace = helpFile;

            // Lets the form open the same help file on F1 through the help provider.
            helpProvider.SetShowHelp(this, true);
        }

        /// <summary>
        /// Druckt den Konfigurationsbericht.
        /// </summary>
        private void mainMenuPrint_Click(object sender, System.EventArgs e)
        {
            string appDir = 
                   System.Reflection.Assembly.GetExecutingAssembly().Location;
            appDir = appDir.Substring(0, appDir.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            // The report text file lives next to the assembly, not in the temp folder, and is
            // rebuilt from scratch on each print.
            string fileNameTXT = appDir + @"\print.txt";
 
            // CountBmp bounds the image1..imageN.bmp files deleted after printing; it starts at
            // zero for each print.
            CountBmp = 0;   // Counter für Bmps (wegen Löschung)
 
            if(File.Exists(fileNameTXT))
                File.Delete(fileNameTXT);
 
            // PrintFont is shared with PrintDocument_PrintPage, which measures line height and
            // image line spans with it.
            PrintFont = new Font("Arial",10);
            StreamWriter streamWriter = File.CreateText(fileNameTXT);
            // LinesCount must equal the number of lines written, because PrintPage derives the
            // page total from it. Each Write...LineToFile helper and each header line increments
            // it once per written line.
            LinesCount = 0;
            
            IDevicesList deviceList = InnerProject.RCPDevicesList;
            string textString = "";
            // For each device the report holds: the device line; a parameter header with visible
            // parameters at indent 4 and their visible children at 8; a channel header; then each
            // visible channel at indent 4 with its parameters, sub-channels and communication
            // objects.
            foreach(IDevice device in deviceList)
            {
                WriteDeviceLineToFile(device, streamWriter);
                textString = RManager.GetString("print_#Parameter:");
                streamWriter.WriteLine("  " + textString);
                LinesCount = LinesCount + 1;
                foreach(IParameter devParameter in device.Parameters)
                {
                    if (devParameter.Visible)
                    {
                        WriteParameterLineToFile(devParameter, 
                            GetParameterValueAsString(devParameter), 4, streamWriter);
                        foreach (IParameter innerParameter in devParameter.Parameters)
                        {
                            if (innerParameter.Visible)
                            {
                                WriteParameterLineToFile(innerParameter, 
                                    GetParameterValueAsString(innerParameter), 8, streamWriter);
						    }
                        }
                    }
                }
                textString = RManager.GetString("print_#Kanäle:");
                streamWriter.WriteLine("  " + textString);
                LinesCount = LinesCount + 1;
                foreach(IChannel channel in device.Channels)
                {
                    if (channel.Visible)
                    {
                        WriteApplicationLineToFile(channel, 4, streamWriter);
                        textString = RManager.GetString("print_#Parameter:");
                        streamWriter.WriteLine("      " + textString);
                        LinesCount = LinesCount + 1;
                        foreach (IParameter channelParameter in channel.Application.Parameters)
                        {
                            if (channelParameter.Visible)
                            {
                                WriteParameterLineToFile(channelParameter, 
                                    GetParameterValueAsString(channelParameter), 8, streamWriter);
                                foreach (IParameter innerParameter in channelParameter.Parameters)
                                {
                                    // Inner parameters of type V_COL with DisplayOrder 0 are left
                                    // out of the channel report; all others still need to be
                                    // visible.
                                    if (!((innerParameter.Type.ToString() == 
                                    "V_COL") && (innerParameter.DisplayOrder == 0)))
                                    {
                                        if (innerParameter.Visible)
                                        {
                                            WriteParameterLineToFile(innerParameter, 
                                                GetParameterValueAsString(innerParameter), 12, streamWriter);
                                            // Third-level parameters are written at the same
                                            // indent of 12 as their parent.
                                            foreach (IParameter innerInnerParameter in innerParameter.Parameters)
                                            {
                                                if (innerInnerParameter.Visible)
                                                {
                                                    WriteParameterLineToFile(innerInnerParameter, 
                                                        GetParameterValueAsString(innerInnerParameter), 12, streamWriter);
                                                }
                                            }
										}
									}
                                }
                            }
                        }
                        // Sub-channels are listed only for container applications that actually
                        // have child channels. They are printed before the parent channel's own
                        // communication objects, each with its parameters at indents 8 and 10.
                        if ((((Channel)channel).Channels.Count > 0) &&
                            ((channel.Application.Type & ApplicationType.Container) != 0))
                        { 	// untere Ebene
                            foreach (IChannel subChannel in ((Channel)channel).Channels)
                            {
                                if (subChannel.Visible)
                                {
                                    WriteApplicationLineToFile(subChannel, 4, streamWriter);
                                    textString = RManager.GetString(
                                        "print_#Parameter:");
                                    streamWriter.WriteLine(
                                        "      " + textString);
                                    LinesCount = LinesCount + 1;
                                    foreach (IParameter channelParameter in subChannel.Application.Parameters)
                                    {
                                        if (channelParameter.Visible)
                                        {
                                            WriteParameterLineToFile(channelParameter, 
                                                GetParameterValueAsString(channelParameter), 8, streamWriter);
                                            foreach (IParameter innerParameter in channelParameter.Parameters)
                                            {
                                                if (innerParameter.Visible)
                                                {
                                                    WriteParameterLineToFile(innerParameter, 
                                                        GetParameterValueAsString(innerParameter), 10, streamWriter);
                                                }
                                            }
                                        }
                                    }
                                    textString = RManager.GetString("print_#Objekte:");
                                    streamWriter.WriteLine("      " + textString);
                                    LinesCount = LinesCount + 1;
                                    foreach (ICommunicationObject commObject in subChannel.Application.CommunicationObjects)
                                    {
                                        WriteCommObjectLineToFile(commObject, 8, streamWriter);
                                        WriteAssociationLineToFile(commObject, 10, streamWriter);
                                    }
                                }
                            }
                        }
                        textString = RManager.GetString("print_#Objekte:");
                        streamWriter.WriteLine("      " + textString);
                        LinesCount = LinesCount + 1;
                        foreach (ICommunicationObject commObject in channel.Application.CommunicationObjects)
                        {
                            WriteCommObjectLineToFile(commObject, 8, streamWriter);
                            WriteAssociationLineToFile(commObject, 10, streamWriter);
                        }
                    }
                }
            }
			// The writer must be closed before the same file is reopened for reading below.
			streamWriter.Close();

			// Seitenangaben initialisieren
			PageNumber = 0;
			PageNumbers = 0;
   
            try
            {
                // StreamReader is form state read by PrintDocument_PrintPage. It stays open across
                // all pages of the job and is closed in the finally block.
                StreamReader = new StreamReader(fileNameTXT);
                try
                {
                    OperatingSystem osInfo = Environment.OSVersion;
                    // The print dialog, preset with the stored printer, is shown only on Windows
                    // NT version 6 or later. Otherwise printing starts at once with
                    // printDocument's existing settings.
                    if(osInfo.Platform.Equals(PlatformID.Win32NT) &&  osInfo.Version.Major >= 6)
                    {
                        string printerSetting = this.ReadPrinterSettingFromRegistry();
                    
                        PrintDialog printDialog = new PrintDialog();
                        printDialog.AllowSomePages = false;
                        printDialog.AllowPrintToFile = false;
                        printDialog.ShowNetwork = true;
                        printDialog.Document = printDocument;
                        printDialog.PrinterSettings.Collate = false;
                        
                        if(!string.IsNullOrEmpty(printerSetting))
                        {
                            // The stored value is 'printer,left,top,right,bottom', and only the
                            // printer name is read back. It is applied only if an installed
                            // printer has that name, compared case-insensitively; otherwise the
                            // default printer stays.
                            string[] printerProperties = printerSetting.Split(new char[] {','});
                            for(int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                            {
                                if(string.Compare(PrinterSettings.InstalledPrinters[i], printerProperties[0], true) == 0)
                                {
                                    printDialog.PrinterSettings.PrinterName = printerProperties[0];
                                    printDocument.PrinterSettings.PrinterName = printerProperties[0];
                                    break;
                                }
                            }
                        }
                        // An invalid printer or a cancelled dialog returns from here. The finally
                        // block still closes the reader and unhooks the handler, but the text file
                        // and bitmaps are not deleted on that path.
                        if (printDialog.PrinterSettings.IsValid)
                        {
                            if (printDialog.ShowDialog() == DialogResult.OK)
                            {
                                // Ränder vom PageSetup übernehmen        
                                if(pageSetupDialog.PageSettings != null)        
                                    printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;

                                // Page settings from pageSetupDialog are applied first, then the
                                // chosen printer. The margins then written to the registry come
                                // from those page settings.
                                printDocument.PrinterSettings = printDialog.PrinterSettings;
                                this.WritePrinterSettingToRegistry(printDocument.DefaultPageSettings.Margins);
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                            return;
                    }

                    // The handler is attached only for this call and removed in finally, so
                    // repeated prints never stack handlers. Print() calls PrintDocument_PrintPage
                    // once per page until it sets HasMorePages to false.
                    this.PrintDocument.PrintPage += 
                        new PrintPageEventHandler(PrintDocument_PrintPage);
                    this.PrintDocument.Print();
                }
                finally
                {
                    StreamReader.Close();

                    this.PrintDocument.PrintPage -=
                        new PrintPageEventHandler(PrintDocument_PrintPage);
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the file, the dialog or printing are shown and logged, and
                // the cleanup below still runs.
                MessageBox.Show(ex.Message);
                Utilities.WriteLine("Info MainForm_mainMenuPrint_Click(): " + ex.Message);
            }

            File.Delete(fileNameTXT);
            // Deletes image1.bmp up to imageCountBmp.bmp in the assembly directory. A file that
            // cannot be deleted is only logged, so the remaining ones are still tried.
            for (int i = 1; i <= CountBmp; i++)
            {
                fileNameTXT = String.Format(@"{0}\image{1}.bmp",
                    appDir, i.ToString());
                if (File.Exists(fileNameTXT))
                {
                    try
                    {
                        File.Delete(fileNameTXT);
                    }
                    catch (Exception ex)
                    {
                        Utilities.WriteLine(ex.Message);
                    }
                }
            }			
        } //mainMenuPrint()

        private string ReadPrinterSettingFromRegistry()
        {
            // Opens the key writable under the current user. Returns null when the key or the
            // value is missing, and the caller then keeps the default printer.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel", true);
            string val = null;
            if (key != null) 
            {
                object objVal = key.GetValue("PrinterSettings");
                if(objVal != null)
                    val = objVal.ToString();
                key.Close();
            }
            return val;
        }

        private void WritePrinterSettingToRegistry(Margins margins)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(
                @"Software\BelveRix Elektro\Raum Control Panel", true);
            // Nothing is stored when the key is missing, because OpenSubKey returns null rather
            // than creating it.
            if (key != null) 
            {
                // Writes printer name, then left, top, right and bottom margins, comma-separated,
                // the layout ReadPrinterSettingFromRegistry splits on.
                key.SetValue("PrinterSettings", 
                    string.Format("{0},{1},{2},{3},{4}",
                    printDocument.PrinterSettings.PrinterName,
                    margins.Left.ToString(),
                    margins.Top.ToString(),
                    margins.Right.ToString(),
                    margins.Bottom.ToString()));
                key.Close();
            }
        }
                        

		/// <summary>
		/// Schreibt die Beschreibung des Gerätes in Textdatei.
		/// </summary>
		private void WriteDeviceLineToFile (IDevice device,
                                    StreamWriter streamWriter)
		{
			// Newlines are flattened so one device yields exactly one file line, keeping
			// LinesCount in step with the file.
			string textString = device.TextItem;
			textString = textString.Replace("\n", " ");
			streamWriter.WriteLine(textString);
			LinesCount = LinesCount + 1;
		}

		/// <summary>
		/// Schreibt den Parameter in Textdatei.
		/// </summary>
		private void WriteParameterLineToFile (IParameter param,
			string parameterValue, int countBlanks, StreamWriter streamWriter)
		{
			string textString = "";
			for (int i = 0; i < countBlanks; i++)
			{
				textString = textString + " ";
			}
			// A V_PAGE parameter prints only its text, as a heading; every other type prints
			// 'text:  value'.
			if (param.Type.ToString() != "V_PAGE")
			{
				if (param.Text != null)
				{
					textString = textString + param.Text + ":  "
						+ parameterValue;
				}
				else
				{ 
					// A parameter without text gets four extra spaces in place of its label, so
					// its value still lines up under the label column.
					textString = textString + "    " + parameterValue;
				}
			}
			else
			{
				textString = textString + param.Text;
			}
			textString = textString.Replace("\n", " ");
			streamWriter.WriteLine(textString);
            LinesCount = LinesCount + 1;
		}

		/// <summary>
		/// Schreibt den Kanal in Textdatei.
		/// </summary>
		private void WriteApplicationLineToFile (
			IChannel channel, int countBlanks, StreamWriter streamWriter)
		{
			string textString = "";
			int i;
			for (i = 0; i < countBlanks; i++)
			{
				textString = textString + " ";
			}
            IApplication application = channel.Application;
			textString = textString + channel.Name
				+ ":  " + application.Name;
			textString = textString.Replace("\n", " ");
			streamWriter.WriteLine(textString);
			LinesCount = LinesCount + 1;
		}

		/// <summary>
		/// Schreibt das Kommunikationsobjekt in Textdatei.
		/// </summary>
		private void WriteCommObjectLineToFile (
			ICommunicationObject commObject, int countBlanks, StreamWriter streamWriter)
		{
			string textString = "";
			for (int i = 0; i < countBlanks; i++)
			{
				textString = textString + " ";
			}
			textString = textString + commObject.Name;
			textString = textString.Replace("\n", " ");
			streamWriter.WriteLine(textString);
			LinesCount = LinesCount + 1;
		}

		/// <summary>
		/// Schreibt die Association des Kommunikationsobjektes in Textdatei.
		/// </summary>
		private void WriteAssociationLineToFile (
			ICommunicationObject commObject, int countBlanks, StreamWriter streamWriter)
		{
			string textString = "";
			foreach (IAssociation oAssociation in commObject.Associations)
			{
                // Each association adds '[address] name  ', and all associations of one object
                // share a single line. Internal actions show the raw group address number; others
                // go through ConvertGroupadressToString with the host's address level.
                textString = textString +"[" +
                         (((Action)oAssociation.Action).InternalAddress == true ? oAssociation.Action.GroupAddress.ToString() : ConvertGroupadressToString(oAssociation.Action.GroupAddress,PlugInData.HostGroupAddressLevel))
                         +"] " +
                         oAssociation.Action.Name +
				"  ";
                Utilities.WriteLine("Info MainForm_WriteAssociationLineToFile(): " + textString);
			}
			// An object without associations writes no line and adds nothing to LinesCount. The
			// line uses a fixed ten-space indent, whatever countBlanks is.
			if(textString != "")
			{
				textString = textString.Replace("\n", " ");
                streamWriter.WriteLine("          " + textString);
				LinesCount = LinesCount + 1;
			}
		}

        /// <summary>
        /// Fügt den ProjectName am Beginn der Seite und einen Pagebreak an deren Ende ein.
        /// Solange die aktuelle Position der Textdatei nicht zum Seitenende gelangt hat,  
        /// wird jede Textzeile gelesen und in den Printevent eingefügt.
        /// </summary>
        private void PrintDocument_PrintPage(object sender,
                                     System.Drawing.Printing.PrintPageEventArgs ev)
        {
            // Mit jedem erneuten Start der Druckvorgangs eine Page hinzufuegen
            PageNumber = PageNumber + 1;

            float leftMargin = ev.MarginBounds.Left;
            float topMargin = ev.MarginBounds.Top;
            float rightMargin = ev.MarginBounds.Right;
            float bottomMargin = ev.MarginBounds.Bottom;
            int curLine = 0;
            string fileText = null;
            // Four line heights of the margin box are reserved for header and footer. For example,
            // a margin height of 900 with a line height of 16 gives 900 / 16 - 4 = 52.25 lines per
            // page.
            float lineHeight = PrintFont.GetHeight(ev.Graphics);

            // Anzahl der Zeilen pro Seite berechnen
            float LinesPerPage = ev.MarginBounds.Height /
                                            lineHeight - 4;
            
            // Anzahl der Seiten und gez. Seiten
			PageNumbers = LinesCount / LinesPerPage;
			// Rounds the page total up when there is a remainder. For example, 120 lines / 52.25 =
			// 2.30, plus one is 3.30, shown as (int) 3; an exact 2.0 stays 2.
			if (PageNumbers - (int) (LinesCount / LinesPerPage) > 0)
			{
				PageNumbers = PageNumbers + 1;
			}
            // Keeps the total from dropping below the current page, since image entries use more
            // vertical space than their one counted line.
            PageNumbers = Math.Max(PageNumbers, PageNumber);
			string pages = RManager.GetString("print_#Seite") + " " + PageNumber
				+ " " + RManager.GetString("print_#von") + " " + (int) PageNumbers;

			// Print ProjectName at top of page
            ev.Graphics.DrawString(PlugInData.ProjectName,
                PrintFont, Brushes.Black, leftMargin, topMargin,
                new StringFormat());
			// The right-aligned page text is drawn in a 200-unit-wide box ending at the right
			// margin, on the same line as the project name.
			RectangleF rectanglePage = new RectangleF(rightMargin - 200, 
                                   topMargin, 200, topMargin - lineHeight);
			StringFormat formatPage = new StringFormat();
			formatPage.Alignment = StringAlignment.Far;
			ev.Graphics.DrawString(pages, PrintFont, 
                                        Brushes.Black, rectanglePage, formatPage);
			// The rule under the header sits one line height below the top margin; body lines
			// start one line further down.
			ev.Graphics.DrawLine(new Pen(Color.Black),
				leftMargin, topMargin + lineHeight,
				rightMargin, topMargin + lineHeight);

            // Lines are placed from the third line slot on (2 + curLine), below the header and its
            // rule. Reading continues where the previous page stopped, because StreamReader
            // persists between calls.
            while (curLine < LinesPerPage &&
                    ((fileText=StreamReader.ReadLine()) != null))
            {
                fileText = fileText.Replace("\n", " ");
                // A line containing '_#File:' after at least one character is an image entry. The
                // text before the marker is printed as a label, and the text after it is a bitmap
                // path drawn 200 units right of the left margin.
                int charPosition = fileText.LastIndexOf("_#File:");
                if (charPosition > 0) // Linie gepruft auf "_#File:"
                {
                    string imageName = fileText.Substring(0, charPosition);
                    ev.Graphics.DrawString(imageName, PrintFont,
                        Brushes.Black, leftMargin,
                        topMargin + (2 + curLine) * lineHeight, new StringFormat());
                    
                    // Pfad zur BMP-Datei
                    fileText = fileText.Substring(charPosition + 7);
                    // Disposing right after drawing releases the file lock Image.FromFile holds,
                    // which the deletion loop after printing relies on.
                    Image image = Image.FromFile(fileText);
                    ev.Graphics.DrawImage(image, 
                        leftMargin + 200,
                        topMargin + (2 + curLine) * lineHeight);
                    int charHeight = PrintFont.Height;
                    int heightImage = image.Height + charHeight / 2;
                    image.Dispose();
                    // Skips as many line slots as the image covers, rounded to nearest. For
                    // example, a 60-unit image with font height 16 gives (60 + 8) / 16 = 4 extra
                    // slots, plus the usual one below.
                    int numLines = heightImage / charHeight;
                    while (numLines > 0)
                    {
                        numLines--;
                        curLine++;
                    }
                }
                else
                {
                    ev.Graphics.DrawString(fileText, PrintFont, Brushes.Black,
                        leftMargin,
                        topMargin + (2 + curLine) * lineHeight,
                        new StringFormat());
                }
                curLine++;
            }

			// Linie über der Fußzeile
			ev.Graphics.DrawLine (new Pen(Color.Black),
				leftMargin, bottomMargin - (float) 1.1 * lineHeight,
				rightMargin, bottomMargin - (float) 1.1 * lineHeight);

			// Print date at bottom of page
			DateTime dt = DateTime.Now;
			// The footer shows the current date and time right-aligned in the same 200-unit box
			// width as the page number, just above the bottom margin.
			string date = dt.ToShortDateString() + " " +  dt.ToShortTimeString();
			ev.Graphics.DrawString(date, PrintFont, Brushes.Black,
				new RectangleF(rightMargin-200, bottomMargin-lineHeight,
				200, lineHeight), formatPage);
            // A non-null fileText means the loop ended because the page filled, with fileText
            // still holding the last printed line, so another page is requested. Only a ReadLine
            // that returned null ends the job.
            if(fileText != null)
                ev.HasMorePages = true;
            else
                ev.HasMorePages = false;
        }  // printDocument_PrintPage()

        #region Eventhandler
        private void mainMenuChangeAddress_Click(object sender, System.EventArgs e)
        {
            DlgDeviceSettings dlgDeviceSettings = new DlgDeviceSettings();
            dlgDeviceSettings.PlugInData = this.PlugInData;
            // On OK the title is cut at its last '/' and the new address is appended, e.g.
            // 'Raum/1.1.5' becomes 'Raum/1.1.7'. The title must already contain a '/'.
            if (dlgDeviceSettings.ShowDialog() == DialogResult.OK)
            {
                // Titelbalken anpassen
                Text = Text.Substring(0, Text.LastIndexOf("/"));
                Text = Text + "/" + dlgDeviceSettings.Address;
            }
        }

        private void freeCharacters_Changed(object sender, EventArgs e)
        {
            ShowFreeCharacters();
        }
        #endregion // Eventhandler
    }
    #endregion	// MainForm
}
