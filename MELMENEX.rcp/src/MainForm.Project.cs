/*
 * Checks that the external group addresses used by the inner project's associations are known to
 * the host tool, and writes the inner project out as a .rcp file, a temporary .paf autosave, a
 * device blob or a controller image. The address check walks devices, channels, any sub-channels,
 * their communication objects and associations, and picks its rules by PlugInData.PlugInVersion.
 * ETS versions search addressCtrl's group tree and then PlugInData.MainGroups by external id;
 * POWERPRO_40 searches the actions of the domain's rooms. An action matched by address alone gets
 * an id stored in its ExternalGroupAddressID, so the check also changes the project. On every save
 * path that serializes the project, the RCP font handler is detached during serialization and
 * attached again afterwards, and several save paths end with a forced garbage collection.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using MELMENEX.pp.Utilities;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MELMENEX.pp.BLogic;
using Control=System.Windows.Forms.Control;
using System.Configuration;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.PlugInCommunication.ETS;
#region x24doc
/// @cond x24doc
#endregion x24doc

namespace MELMENEX.rcp
{
    public partial class MainForm : Form
	{
        #region Check associations correctness

        /// <summary>
        /// Compares associations of inner project with ets-application-groupadresses
        /// </summary>
        /// <returns>true, if inner project associations are consistent</returns>
        bool CompareAddresses(RCPData.InnerProject inPrj)
        {

            // The setting is read on every call. Any value other than missing, empty or "0" (for
            // example "1") makes OutputGroupadress run on the project before any checking starts.
            string sOutputGroupadress = System.Configuration.ConfigurationSettings.AppSettings["Output:GroupAdress"];
            // A subgroup objectSize of -1 accepts an action of any size in the ETS searches below;
            // the POWERPRO_40 room search does not use it.
            const int AnySize = -1;
            bool isValid = (sOutputGroupadress != null) && (sOutputGroupadress != "") && (sOutputGroupadress != "0");
            if (isValid)
            { OutputGroupadress(inPrj); }

            IDevicesList devicesList = inPrj.RCPDevicesList;
            // found starts true, so a project with no devices, channels or external associations
            // returns true. Each search clears it, and an association that no search matched makes
            // the method return false at once, so later associations are not checked.
            bool found = true;
	
            // prüfe jeden Kanal/ Applikation im Gerät


            foreach (IDevice device in devicesList)
            {
                foreach (IChannel channel in device.Channels)
                {
                    // The cast to the concrete Channel is needed to read sub-channels; a channel
                    // of another IChannel type throws InvalidCastException here. Sub-channel
                    // associations are checked first, then the channel's own application further
                    // below.
                    if (((MELMENEX.pp.BLogic.Channel)channel).HasSubChannels)
                    {
                        foreach (IChannel subChannel in ((MELMENEX.pp.BLogic.Channel)channel).Channels)
                        {
                            IApplication app = subChannel.Application;
                            foreach (ICommunicationObject co in app.CommunicationObjects)
                            {
                                foreach (IAssociation association in co.Associations)
                                {
                                    // The version is read for each association. Inside this
                                    // switch, continue moves on to the next association, while
                                    // break leaves the switch and runs the external-id search
                                    // after it.
                                    switch (PlugInData.PlugInVersion)
                                    { 
                                        // Internal addresses are skipped. Otherwise a subgroup in
                                        // addressCtrl's tree matches when it has no id and a
                                        // non-empty guid, the same group address, and a type of 0,
                                        // a type equal to the action's ObjectSize, or an
                                        // objectSize of -1.
                                        case "ETS2V13":
                                        case "ETS3 PROFESSIONAL":
                                            {
                                                // no internal groupadresses
                                                if (addressCtrl.IsInternal(association.Action))
                                                    continue;

                                                // not found flag
                                                found = false;

                                                //search in 3-tupel  this action's address
                                                foreach (MainGroup mainGrp in addressCtrl.MainGroups)
                                                {
                                                    foreach (MiddleGroup midGrp in mainGrp.middleGroups)
                                                    {
                                                        foreach (SubGroup subGrp in midGrp.subGroups)
                                                        {
                                                            // no external groupadr
                                                            // no internal groupadr
                                                            // add address and size
                                                            if ((subGrp.id == null) && !(subGrp.guid.Equals(System.Guid.Empty))) 
                                                                if (association.Action.GroupAddress == subGrp.groupAddress)
                                                                if ((subGrp.type == 0) || ((short)((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == subGrp.type) || (subGrp.objectSize == AnySize))
                                                                {
                                                                    // A match ends all three group loops through the
                                                                    // found checks. If no subgroup matches, found stays
                                                                    // false and the external-id search after the switch
                                                                    // gets its turn.
                                                                    found = true; 
                                                                    break;
                                                                }
                                                        }
                                                        // found address
                                                        if (found) break;
                                                    }
                                                    // found address
                                                    if (found) break;

                                                }
                                            } break;

                                        // The actions of every room in the domain of the form's
                                        // Device are candidates. This case never reaches the
                                        // external-id search: it either continues on a match or
                                        // logs and returns false.
                                        case "POWERPRO_40":
                                            {
                                                // no internal groupadresses
                                                if (addressCtrl.IsInternal(association.Action))
                                                    continue;

                                                // not found flag
                                                found = false;

                                                //search in 3-tupel  this action's address

                                                foreach (IRoom room in Device.Room.Domain.Rooms)
                                                {
                                                    foreach(IAction act in room.Actions)
                                                    {
                                                        // This test does not depend on act, so for one
                                                        // association every act takes the same branch. An
                                                        // action of the same project must already carry the
                                                        // act's ItemID as its external id; an action of
                                                        // another project is linked by address and size
                                                        // alone.
                                                        if (Device.Room.Domain.Project.ItemID == association.Action.Room.Domain.Project.ItemID)
                                                        {
                                                            // no external groupadr
                                                            // no internal groupadr & equal types / objectsizes
                                                            // add address and size
                                                            if (association.Action.GroupAddress == act.GroupAddress && (act.ObjectType == 0 
                                                                || ((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == ((MELMENEX.pp.BLogic.Action)act).ObjectSize)
                                                                && act.ItemID.Equals(((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID))
                                                            {
                                                                // The break leaves the act loop, and the check after
                                                                // it leaves the room loop, so the first match wins.
                                                                found = true; 
                                                                break;
                                                            }
                                                        }
                                                        else if (association.Action.GroupAddress == act.GroupAddress)
                                                        {
                                                            // On the first act with the same address whose
                                                            // ObjectType is 0 or whose ObjectSize equals the
                                                            // action's, that act's ItemID is stored on the
                                                            // action, so the check links the action to the host
                                                            // address.
                                                            if (act.ObjectType == 0 || ((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == ((MELMENEX.pp.BLogic.Action)act).ObjectSize)
                                                            {
                                                                ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID = act.ItemID;
                                                                found = true;
                                                                break;
                                                            }
                                                        } 
                                                    }
                                                    // found address
                                                    if (found) break;
                                                }

                                                //loop2
                                                if (found) continue;

                                                // Reached only when no room action matched. The log
                                                // line names the action's address and ObjectType,
                                                // and the method stops here without checking the
                                                // remaining associations.
                                                MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info MainForm_compareAddresses()=false: association in innerproject: Action(address={0}); ObjectType={1}", association.Action.GroupAddress.ToString(), association.Action.ObjectType.ToString()));
                                                return found;
                                            }
                                        // Any other version skips the association and leaves found
                                        // unchanged.
                                        default: continue; 
                                    }

                                    // loop3
                                    // search in 3-tupel  this action's external address id 
                                    foreach (MainGroup mainGrp in PlugInData.MainGroups)
                                    {
                                        // Runs for the ETS versions after the addressCtrl search.
                                        // If that search already found the address, found is true
                                        // on entry, so the found checks end this scan after the
                                        // first middle group; a match inside that group still
                                        // updates the action.
                                        foreach (MiddleGroup midGrp in mainGrp.middleGroups)
                                        {
                                            // For each subgroup, the ids are compared with == or,
                                            // for a non-null id, with Equals. If both ids are
                                            // null, == holds, so an action without an external id
                                            // must then match that subgroup's address and size.
                                            // When the ids match but address or size differ, the
                                            // address-only branch is not tried for that subgroup.
                                            foreach (SubGroup subGrp in midGrp.subGroups)
                                            {
                                                // found internal&external groupadresses
                                                // add address and size
                                                if (((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID == subGrp.id
                                                    || ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID != null 
                                                    && ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID.Equals(subGrp.id))
                                                {
                                                    // Example: an action with ObjectSize 1 and a
                                                    // subgroup with the same id and address match if the
                                                    // subgroup's objectSize is 1 or -1, but not if it is
                                                    // 8.
                                                    if ((association.Action.GroupAddress == subGrp.groupAddress) && ((short)((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == subGrp.objectSize || subGrp.objectSize == AnySize))
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                // internal groupadr
                                                // external not defined
                                                // search in 3-tupel  this action's address
                                                else if (association.Action.GroupAddress == subGrp.groupAddress) 
                                                    if ((short)((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == subGrp.objectSize || subGrp.objectSize == AnySize)
                                                    {
                                                        ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID = subGrp.id;
                                                        // Reached only when the ids differ. The first
                                                        // subgroup with the same address and a fitting size
                                                        // lends its id to the action, so a later call can
                                                        // match it by id in the branch above.
                                                        found = true;
                                                        break;
                                                    }
                                            }
                                            // found address
                                            if (found) break;
                                         }
                                        // found address
                                        if (found) break;
                                    }
                                    // An association matched by either search is done. Otherwise
                                    // the log below names the address and ObjectSize, and the
                                    // method returns false.
                                    if (found)
                                    { continue; }

                                    MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info MainForm_compareAddresses()=false: association in innerproject: Action(address={0}); ObjectSize={1}", association.Action.GroupAddress.ToString(), ((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize.ToString()));
					
                                    return found;
                                }
                            }
                        }
                    }

                    // Every channel's own application is checked, whether or not it has
                    // sub-channels. Here the internal-address test and the reset of found run
                    // before the switch, for every version.
                    IApplication mainapp = channel.Application;
                    foreach (ICommunicationObject co in mainapp.CommunicationObjects)
                    {
                        foreach (IAssociation association in co.Associations)
                        {
                            // no internal groupadresses
                            if (addressCtrl.IsInternal(association.Action))
                                continue;

                            // not found flag
                            found = false;

                            // Unlike the sub-channel path, an unlisted version has already cleared
                            // found before default skips the association, so the value returned at
                            // the end can be false without any search having failed.
                            switch (PlugInData.PlugInVersion)
                            {
                                case "ETS2V13":
                                case "ETS3 PROFESSIONAL":
                                    {
                                        //search in 3-tupel  this action's address
                                        foreach (MainGroup mainGrp in addressCtrl.MainGroups)
                                        {
                                            foreach (MiddleGroup midGrp in mainGrp.middleGroups)
                                            {
                                                foreach (SubGroup subGrp in midGrp.subGroups)
                                                {
                                                    // no external groupadr
                                                    // no internal groupadr
                                                    // add address and size
                                                    if ((subGrp.id == null) && !(subGrp.guid.Equals(System.Guid.Empty)))
                                                        if (association.Action.GroupAddress == subGrp.groupAddress)
                                                            if ((subGrp.type == 0) || ((short)((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == subGrp.type) || (subGrp.objectSize == AnySize))
                                                            {
                                                                // A match ends the three loops; the external-id
                                                                // search after the switch then runs as in the
                                                                // sub-channel path.
                                                                found = true;
                                                                break;
                                                            }
                                                }
                                                // found address
                                                if (found) break;

                                            }
                                            // found address
                                            if (found) break;

                                        }
                                    } break; // END 1V13

                                // This is the same rule as the sub-channel path. The external-id
                                // comparison runs only after the group address has matched,
                                // because of the short-circuit.
                                case "POWERPRO_40":
                                    {
                                        //search in 3-tupel  this action's address

                                        foreach (IRoom room in Device.Room.Domain.Rooms)
                                        {
                                            foreach (IAction act in room.Actions)
                                            {
                                                if (Device.Room.Domain.Project.ItemID == association.Action.Room.Domain.Project.ItemID)
                                                {
                                                    // no external groupadr
                                                    // no internal groupadr & equal types / objectsizes
                                                    // add address and size
                                                    if (association.Action.GroupAddress == act.GroupAddress 
                                                        && act.ItemID.Equals(((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID)
                                                        && (((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == ((MELMENEX.pp.BLogic.Action)act).ObjectSize || act.ObjectType == 0))
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                else if (association.Action.GroupAddress == act.GroupAddress)
                                                {
                                                    // Same linking as in the sub-channel path: the first
                                                    // fitting act of another project gives its ItemID to
                                                    // the action.
                                                    if (act.ObjectType == 0 || ((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == ((MELMENEX.pp.BLogic.Action)act).ObjectSize)
                                                    {
                                                        ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID = act.ItemID;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            // found address
                                            if (found) break;
                                        }
                                        //loop2
                                        if (found) continue;

                                        // address not found at all
                                        MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info MainForm_compareAddresses()=false: association in innerproject: Action(address={0}); ObjectType={1}", association.Action.GroupAddress.ToString(), association.Action.ObjectType.ToString()));
                                        // found is false here, so the first unmatched main-channel
                                        // association ends the whole check.
                                        return found;
                                    } //END PP 
                                default: continue;
                            }

                            // loop3
                            // search in 3-tupel  this action's external address id 
                            foreach (MainGroup mainGrp in PlugInData.MainGroups)
                            {
                                foreach (MiddleGroup midGrp in mainGrp.middleGroups)
                                {
                                    // The same two-step subgroup test as in the sub-channel path.
                                    // It also stops after the first middle group when the
                                    // addressCtrl search has already set found.
                                    foreach (SubGroup subGrp in midGrp.subGroups)
                                    {
                                        // found internal&external groupadresses
                                        // add address and size
                                        if (((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID == subGrp.id
                                                || ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID != null
                                                && ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID.Equals(subGrp.id))
                                        {
                                            if ((association.Action.GroupAddress == subGrp.groupAddress) && ((short)((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == subGrp.objectSize || subGrp.objectSize == AnySize))
                                            {
                                                found = true;
                                                break;
                                            }
                                        }
                                        // internal groupadr
                                        // external not defined
                                        // search in 3-tupel  this action's address
                                        else if (association.Action.GroupAddress == subGrp.groupAddress)
                                            if ((short)((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize == subGrp.objectSize || subGrp.objectSize == AnySize)
                                            {
                                                ((MELMENEX.pp.BLogic.Action)association.Action).ExternalGroupAddressID = subGrp.id;
                                                found = true;
                                                break;
                                            }

                                    }
                                    // found address
                                    if (found) break;
                                }
                                // found address
                                if (found) break;
                            }

                            if (found)
                            { continue; }

                            MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info MainForm_compareAddresses()=false: association in innerproject: Action(address={0}); ObjectSize={1}", association.Action.GroupAddress.ToString(), ((MELMENEX.pp.BLogic.Action)association.Action).ObjectSize.ToString()));
					
							// Returns false at the first main-channel association that neither
							// search matched; associations after it are neither checked nor
							// linked.
							return found;
                        }
                    }
                }
            }
            // Reached only when no search failed. The result is the last value found held: true
            // after a match or when nothing was searched, and false only through the
            // unlisted-version case above.
            return found;
        }
        #endregion

        /// <summary>
        /// Forces a full collection and then blocks until pending finalizers have run. The save
        /// paths that call it do so last, so the UI thread waits for both.
        /// </summary>
        private void FreeMemoryLeak()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }




        /// <summary>
        /// Holds the name chosen in Save As; it is set only after the dialog is confirmed.
        /// </summary>
        private string SaveFileName
        {
            get { return saveFileName; }
            set { saveFileName = value; }
        }

        /// <summary>
        /// The default name is project_article_address.rcp; for example, device address 1.2.34
        /// gives a name ending in _0102034.rcp. ReplaceCharacters is applied to the project name
        /// and the article number but not to the address.
        /// </summary>
        private void mainMenuSaveAs_Click(object sender, System.EventArgs e)
        {
            string deviceAddress = FormatDeviceAddress(PlugInData.DeviceAddress);
            string projectName = PlugInData.ProjectName;
            projectName = ReplaceCharacters(projectName);
            string artNumber = PlugInData.ArtNumber;
            artNumber = ReplaceCharacters(artNumber);
            saveFileDialog.FileName = projectName + "_" + artNumber + "_" + deviceAddress + ".rcp";
            saveFileDialog.Filter = ResourceFactory.RManager.GetString("fileSaveDialogFilter1_#Projekt-Datei") + "(*.rcp)|*.rcp|" +
                ResourceFactory.RManager.GetString("fileSaveDialogFilter1_#Alle Dateien") + "(*.*)|*.*";
	
            DialogResult result = saveFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // RestoreDirectory is set after the dialog has closed, so it takes effect from the
                // next time the dialog is shown.
                saveFileDialog.RestoreDirectory = true;
                SaveFileName = saveFileDialog.FileName;
                SaveProjectFile(saveFileDialog.FileName);
            }
            // Runs whether the dialog was confirmed or cancelled.
            FreeMemoryLeak();
        }

        /// <summary>
        /// Expects area.line.device separated by dots. Area and line are padded to two digits and
        /// device to three, then joined without separators: 1.2.34 gives 0102034, and 15.15.255
        /// gives 1515255. Parts that are already longer are kept. Without a dot, IndexOf returns -1
        /// and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private string FormatDeviceAddress(string deviceAddress)
        {
            // Format area
            int point = deviceAddress.IndexOf(".",0);
            string area = deviceAddress.Substring(0,point);
            if (area.Length == 1)
                area = "0" + area;
            deviceAddress = deviceAddress.Substring(point + 1);
					
            // Format location 
            point = deviceAddress.IndexOf(".",0);
            string location = deviceAddress.Substring(0,point);
            if (location.Length == 1)
                location = "0" + location;
            string device = deviceAddress.Substring(point + 1);
            if (device.Length == 2)
                device = "0" + device;
            if (device.Length == 1)
                device = "00" + device;
            deviceAddress = area + location + device;
            return deviceAddress;
        }

        /// <summary>
        /// Writes the serialized inner project as the .rcp file; FileMode.Create replaces any
        /// existing file of that name.
        /// </summary>
        private void SaveProjectFile(string fileName)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            // Only a null list is replaced with the address control's list. An empty list is kept
            // here, whereas SaveBlob refills an empty one.
            if (InnerProject.InternalAddresses == null)
            {
                InnerProject.InternalAddresses = this.addressCtrl.InternalAddresses;
            }
            IFormatter binFormatter = new BinaryFormatter();
            FileStream fs = new FileStream(fileName, FileMode.Create);
            // The font handler is taken off for serialization and put back afterwards. If
            // Serialize throws, neither the re-attach nor the Close below runs.
            AddHandlerToRCPFont(false);
            binFormatter.Serialize(fs, InnerProject);
            AddHandlerToRCPFont(true);
            byte[] buf = new byte[fs.Length];
            SqlBinary blobData;
            fs.Seek(0, SeekOrigin.Begin);
            fs.Read(buf, 0, (int)fs.Length);
            blobData = new SqlBinary(buf);
            fs.Close();
            buf = null;
            System.Windows.Forms.Cursor.Current = Cursors.Default;

            FreeMemoryLeak();
        }


        private void CopyPictures(string fileName)
        {
            RCPData.RCPPictures.CopyPicture(fileName);
        }


        /// <summary>
		/// Save image of current ProjectData to file
		/// </summary>
		/// <param name="fileName"></param>
		private IntPtr SaveImageFile(string fileName)
		{
			MELMENEX.pp.Utilities.Utilities.WriteLine(string.Format("Info MainForm_SaveImageFile({0})", fileName));
			// -1 is returned when the version is neither POWERPRO_40 nor an ETS version. The
			// returned handle is taken while the stream is open, and the stream is closed before
			// the method returns.
			IntPtr fileHandle = (IntPtr)(-1);
			switch (PlugInData.PlugInVersion)
			{
				case "POWERPRO_40":
				    {
					    // The blob is stored on the device first; the image bytes are then
					    // obtained from the device for the inner project.
					    SaveBlob();
					    object visualData;
					    byte[] buffer = ((MELMENEX.pp.BLogic.Device) Device).GetImageForController(InnerProject, -1, out visualData);
					    // On this path the font handler is off only around the file write, after
					    // the image has been built.
					    AddHandlerToRCPFont(false);
					    FileStream fs = new FileStream(fileName, FileMode.Create);
					    fileHandle = fs.Handle;
					    fs.Write(buffer, 0, buffer.Length); 
					    fs.Close(); 
					    AddHandlerToRCPFont(true);
				    } break;
			    case "ETS3 PROFESSIONAL":
			    case "ETS2V13":
				    {
					    // The inner project is handed to PlugInData before its ImageBuffer is
					    // read, and the buffer is written unchanged. This path does not touch the
					    // font handler.
					    PlugInData.oInnerProject = InnerProject;
					    byte[] buffer = PlugInData.ImageBuffer;
					    FileStream fs = new FileStream(fileName, FileMode.Create);
					    fileHandle = fs.Handle;
					    fs.Write(buffer, 0, buffer.Length); 
					    fs.Close(); 
				    }
					    break;
			}
            FreeMemoryLeak();
			return fileHandle;
		}

        private void mainMenuReset_Click(object sender, EventArgs e)
        {
            MELMENEX.pp.Utilities.Utilities.WriteLine("Info MainForm_mainMenuReset_Click()");
            Cursor.Current = Cursors.WaitCursor;
            string sMessage = ResourceFactory.RManager.GetString("msgBoxResetText_#Durch diesen Vorgang gehen ALLE parametrierten Daten verloren. Fortsetzen?");
            string sCaption = ResourceFactory.RManager.GetString("msgBoxResetCaption_#Bestätigen");
            // Nothing changes unless the user answers Yes.
            if (MessageBox.Show(sMessage, sCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // This clears the current list and then takes a copy of NewAssociations, so a
                // later save that clears it leaves NewAssociations as it is.
                TempNewAssociations.Clear();
                TempNewAssociations = (Hashtable)NewAssociations.Clone();
                (InnerProject.Project as MELMENEX.pp.BLogic.Data).Database.DetachCollections();
                (InnerProject.Project as MELMENEX.pp.BLogic.Data).Database.DetachEvents();
                // Database events are off while the devices are reset and back on before the
                // controls are rebuilt. After that, the function view is collapsed and the first
                // device is selected.
                ResetDevices();
                (InnerProject.Project as MELMENEX.pp.BLogic.Data).Database.AttachEvents();
                InitRCPControls();
                functionView.CollapseAll();
                functionView.GridFunctionView.SelectFirstDevice();
                // Characters added to the font by the old configuration are removed, so the reset
                // project does not carry them; only panels with Unicode texts have a font.
                if (RCPData.InnerProject.RCPSupports.SupportsUnicode)
                    RCPData.InnerProject.RCPFont.RemoveProjectedCharacters();
                Cursor.Current = Cursors.Default;

                if (Preview.IsOpen())
                {
                    Preview.Close();
                }
            }
        }

        /// <summary>
        /// Runs only when the project changed since the last autosave and the autosave timer exists
        /// and is enabled. It writes the same serialized inner project as a .rcp save, but to a
        /// .paf file in the temp folder.
        /// </summary>
        private void ExecuteAutoSave()
	    {
            if (projectChanged && timerAutoSave != null && timerAutoSave.Enabled)
            {
				string pafName = "";

				string deviceAddress = FormatDeviceAddress(PlugInData.DeviceAddress);
				string projectName = PlugInData.ProjectName;
	            // Slashes in the project name and the article number become underscores so they
	            // cannot add folders to the path. For example, project A/B, article 12\3 and
	            // address 1.2.34 give \A_B_12_3_0102034 before ReplaceCharacters.
	            projectName = projectName.Replace("\\","_");
				projectName = projectName.Replace("/","_");
				string artNumber = PlugInData.ArtNumber;
	            artNumber = artNumber.Replace("\\","_");
				artNumber = artNumber.Replace("/","_");
				pafName = @"\" + projectName + "_" + artNumber + "_" + deviceAddress;
				pafName = ReplaceCharacters(pafName);
	            string cPafName = System.IO.Path.GetTempPath() + pafName + ".paf";

                AddHandlerToRCPFont(false);
                IFormatter binFormatter = new BinaryFormatter();
                FileStream fs = new FileStream(cPafName, FileMode.Create);
                binFormatter.Serialize(fs, InnerProject);
				fs.Close();  
				AddHandlerToRCPFont(true);
				
				// Clearing the flag after the write means a later timer tick saves again only
				// after another change.
				projectChanged = false;

            	MELMENEX.pp.Utilities.Utilities.WriteLine("MainForm_ExecuteAutoSave():" + pafName);
            }
	    }
	    
        /// <summary>
        /// Stores the serialized inner project with the host: on the device for POWERPRO_40, or in
        /// PlugInData.BlobData and through the plug-in events for the ETS versions. For any other
        /// version nothing is serialized, though the font handler is still toggled.
        /// </summary>
        private void SaveBlob()
        {
			MELMENEX.pp.Utilities.Utilities.WriteLine("Info MainForm_SaveBlob()");
            // The cast needs InternalAddresses to be an ArrayList, and a null value throws here.
            // An empty list is refilled from the address control.
            if (((ArrayList)InnerProject.InternalAddresses).Count == 0)
            {
                InnerProject.InternalAddresses = this.addressCtrl.InternalAddresses;
            }
            AddHandlerToRCPFont(false);
            switch (PlugInData.PlugInVersion)
            {
                case "POWERPRO_40":
                    {
                        IFormatter binFormatter = new BinaryFormatter();
                        MemoryStream blobStream = new MemoryStream();
                        binFormatter.Serialize(blobStream, InnerProject);
                        SqlBinary sqlBinaryData = new SqlBinary(blobStream.GetBuffer());
                        blobStream.Close();
                        ((MELMENEX.pp.BLogic.Device)Device).SaveInnerProject(sqlBinaryData);
                    } break;
                case "ETS3 PROFESSIONAL":
                case "ETS2V13":
                    {
                        // The events object is built from the host dispatch for this call only.
                        // The blob is kept in PlugInData before SetDeviceBlobData sends it.
                        MELMENEX.rcp.PlugInCommunication.PlugInEvents plugInEvents = new MELMENEX.rcp.PlugInCommunication.PlugInEvents(PlugInData.HostDispatch, PlugInData.PlugInVersion);    
                        IFormatter binFormatter = new BinaryFormatter();
                        MemoryStream blobStream = new MemoryStream();
                        binFormatter.Serialize(blobStream, InnerProject);
                        SqlBinary sqlBinaryData = new SqlBinary(blobStream.GetBuffer());
                        blobStream.Close();
                        PlugInData.BlobData = sqlBinaryData;
                        plugInEvents.SetDeviceBlobData(sqlBinaryData);
                    } break;
            }
            AddHandlerToRCPFont(true);
        }

    }
}
