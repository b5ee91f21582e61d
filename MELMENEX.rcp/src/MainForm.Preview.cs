/*
 * Wires the form's drag-and-drop, closing, preview, memory-card and print-setup handlers. The add
 * buttons start drags that carry their own Name as text; the external address tree's DragEnter,
 * DragOver and DragDrop handlers accept or refuse the drop by that string and use a shared timer
 * to expand the hovered node. Project and parameter changes bump fileNumber, write a fresh image
 * into the temp directory through ChangedProjectImage and hand it to the open Preview, then point
 * the Preview at a device and channel index computed by GetObjectIndex. viaCard_Click saves an
 * image file and then locks, dismounts and closes the removable volume it went to. On close, the
 * user chooses whether to transfer the configuration to the host program, and the version string
 * picks which calls run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.RCPEnums;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.Utilities;
using Utilities = MELMENEX.pp.Utilities.Utilities;
using RCPImage = MELMENEX.rcp.RCPData.RCPImage.RCPImage;
using Microsoft.Win32;
using ResourceFactory;

namespace MELMENEX.rcp
{
	public partial class MainForm : System.Windows.Forms.Form 
	{
		/// <summary>
		/// Sets the drop effect and the auto-expand timer for each mouse move over the external
		/// address tree; DragEnter has already filtered the drag text to the four accepted button
		/// names.
		/// </summary>
		private void externalAddresses_DragOver(object sender, System.Windows.Forms.DragEventArgs e) 
		{
			Point pt = addressCtrl.externalAddresses.PointToClient( new Point(e.X, e.Y));
					
			if (e.Data.GetDataPresent(DataFormats.Text)) 
			{
				addressCtrl.externalAddresses.SelectedNode = addressCtrl.externalAddresses.GetNodeAt(pt);
				// When the node under the cursor is the top visible node, the first root node is
				// scrolled into view.
				if (addressCtrl.externalAddresses.SelectedNode == addressCtrl.externalAddresses.TopNode) 
				{
					addressCtrl.externalAddresses.Nodes[0].EnsureVisible();
				}
			}

			// Looked up again, independent of the selection above, so the group checks and the
			// final timer check test the node under the cursor.
			TreeNode dropNode = addressCtrl.externalAddresses.GetNodeAt(pt);

			switch (PlugInData.PlugInVersion)
			{
				case "POWERPRO_40":
					// This version string handles only action drags; other drag text leaves
					// e.Effect as DragEnter set it.
					if (e.Data.GetDataPresent(DataFormats.Text) && e.Data.GetData(DataFormats.Text).ToString()=="buttonAddAction")
					{	
						addressCtrl.externalAddresses.SelectedNode = addressCtrl.externalAddresses.GetNodeAt(pt);
						if (addressCtrl.externalAddresses.SelectedNode != null
							&&(addressCtrl.externalAddresses.SelectedNode == addressCtrl.externalAddresses.TopNode
							||addressCtrl.externalAddresses.SelectedNode.Tag is IRoom
							||addressCtrl.externalAddresses.SelectedNode.Tag is IFunction))
						{
							// After one second over the root, a room or a function, time_Tick
							// expands the hovered node. The handler is removed before it is added,
							// so the timer keeps one however many passes run, and the stop paths
							// below and in DragDrop remove it.
							this.timer.Interval = 1000;
							this.timer.Start();																				
							this.timer.Tick -= new EventHandler(this.time_Tick);
							this.timer.Tick += new EventHandler(this.time_Tick);
						}
						else 
						{
							this.timer.Tick -= new EventHandler(this.time_Tick);
							this.timer.Stop();
						}

						// An action can be dropped only onto a node that carries a Tag; empty
						// space or an untagged node refuses it.
						if (addressCtrl.externalAddresses.SelectedNode == null
							|| addressCtrl.externalAddresses.SelectedNode.Tag == null)
						{
							e.Effect = DragDropEffects.None;
						}
						else 
						{
							e.Effect = DragDropEffects.Copy;						
						}
					}
					break;
				case "ETS3 PROFESSIONAL":
				case "ETS2V13":
					if (e.Data.GetDataPresent(DataFormats.Text))
					{
						// For these version strings the expand timer starts on every pass with
						// text data, whatever node is hovered; the check at the end of the method
						// stops it where no expansion is wanted.
						this.timer.Interval = 1000;
						this.timer.Start();																				
						this.timer.Tick -= new EventHandler(this.time_Tick);
						this.timer.Tick += new EventHandler(this.time_Tick);

						if (e.Data.GetData(DataFormats.Text).ToString()=="buttonAddMainGroup")
						{	
							// A main group may go only onto empty space or an untagged node, never
							// onto an existing group node.
							if (dropNode == null || dropNode.Tag == null) 
							{
								e.Effect = DragDropEffects.Copy;
							}
							else 
							{							
								e.Effect = DragDropEffects.None;						
							}
						}
						if (e.Data.GetData(DataFormats.Text).ToString()=="buttonAddMiddleGroup")
						{
							if (dropNode != null && dropNode.Tag is MELMENEX.rcp.PlugInCommunication.ETS.MainGroup) 
							{
								e.Effect = DragDropEffects.Copy;
							}
							else 
							{							
								e.Effect = DragDropEffects.None;						
							}
						}
						if (e.Data.GetData(DataFormats.Text).ToString()=="buttonAddSubGroup")
						{
							// With two-level addressing there are no middle groups, so a sub group
							// goes under a main group; otherwise it must go under a middle group.
							if (PlugInData.HostGroupAddressLevel==2)
							{
								if (dropNode != null && dropNode.Tag is MELMENEX.rcp.PlugInCommunication.ETS.MainGroup)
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
								if (dropNode != null && dropNode.Tag is MELMENEX.rcp.PlugInCommunication.ETS.MiddleGroup)
								{
									e.Effect = DragDropEffects.Copy;
								}
								else 
								{							
									e.Effect = DragDropEffects.None;						
								}
							}							
						}					
					}
					break;
			}



			// observing the expand state of the node is necessary
			// to ensure ever-expanding nodes after the visit
			if (dropNode == null
				|| (e.Effect        == DragDropEffects.None && dropNode.IsExpanded)
				|| dropNode.Tag is MELMENEX.rcp.PlugInCommunication.ETS.SubGroup
				|| (dropNode      == addressCtrl.externalAddresses.Nodes[0] && dropNode.IsExpanded))   
			{
				timer.Tick -= new EventHandler(this.time_Tick);
				timer.Stop();
			}

		}

		/// <summary>
		/// Keeps expanding the selected node on each tick; once no node is selected it detaches and
		/// stops itself, which ends expansion after the drag leaves the nodes.
		/// </summary>
		private void time_Tick(Object sender, EventArgs e) 
		{	
			if (addressCtrl.externalAddresses.SelectedNode != null)
			{
				if (!addressCtrl.externalAddresses.SelectedNode.IsExpanded)
				{
					addressCtrl.externalAddresses.SelectedNode.Expand();
				}
			}
			else 
			{
				timer.Tick -= new EventHandler(this.time_Tick);
				timer.Stop();
			}
		}

		/// <summary>
		/// Only the four button names listed here are accepted on entry; any other text, including
		/// the names of the internal-address buttons, or non-text data gets None.
		/// </summary>
		private void externalAddresses_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) 
		{
			if (e.Data.GetDataPresent(DataFormats.Text)) 
			{
				if (e.Data.GetData(DataFormats.Text).ToString()=="buttonAddAction"
					|| e.Data.GetData(DataFormats.Text).ToString()=="buttonAddMainGroup"
					|| e.Data.GetData(DataFormats.Text).ToString()=="buttonAddMiddleGroup" 
					|| e.Data.GetData(DataFormats.Text).ToString()=="buttonAddSubGroup") 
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

		private void externalAddresses_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The timer is stopped first so time_Tick cannot expand nodes while
			// IncludeExternalAddress changes the tree.
			timer.Stop();
			timer.Tick -= new EventHandler(this.time_Tick);
			addressCtrl.IncludeExternalAddress();
		}

		private void buttonAddAction_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The drag payload is the button's Name string, which DragEnter and DragOver compare
			// literally, so renaming a button changes which drops are accepted.
			buttonAddAction.DoDragDrop(buttonAddAction.Name, DragDropEffects.Copy);
		}

		private void buttonAddMainGroup_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			buttonAddMainGroup.DoDragDrop(buttonAddMainGroup.Name, DragDropEffects.Copy);
		}

		private void buttonAddMiddleGroup_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			buttonAddMiddleGroup.DoDragDrop(buttonAddMiddleGroup.Name, DragDropEffects.Copy);
		}

		private void buttonAddSubGroup_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			buttonAddSubGroup.DoDragDrop(buttonAddSubGroup.Name, DragDropEffects.Copy);
		}

		private void buttonAddInternalGroupAddress_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			buttonAddInternalGroupAddress.DoDragDrop(buttonAddInternalGroupAddress.Name, DragDropEffects.Copy);
		}

		private void buttonAddInternalAction_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			buttonAddInternalAction.DoDragDrop(buttonAddInternalAction.Name, DragDropEffects.Copy);
		}


		/// <summary>
		/// Asks whether to transfer the configuration before closing; Cancel keeps the form open,
		/// while Yes and No both run ExecuteAutoSave and CloseChildren after their version-specific
		/// calls.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) 
		{
			Utilities.WriteLine("Info MainForm_OnClosing()");

			// With no inner project there is nothing to transfer, so the form closes without
			// asking.
			if (innerProject == null) 
			{
				return;
			}

			string		message	= RManager.GetString("msgBoxCloseText_#Wichtiger Hinweis! Die Projektierung wurde noch nicht mit dem Hauptprogramm abgeglichen! Soll die Projektierung vor dem Schließen in das Hauptprogramm übertragen werden?");
			string		caption	= RManager.GetString("msgBoxOpenCaption_#Frage an den Benutzer");
			DialogResult result = MessageBox.Show(message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

			switch (result)
			{
				case DialogResult.Cancel:
					e.Cancel = true;
					return;
				case DialogResult.Yes:
					GridFunctionView fv = functionView.GridFunctionView;
					// Moves the grid's focus to cell [0,1] before any transfer call runs.
					fv.SetFocusCell(fv[0,1]);

					// Mousepointer in den Icon-Ordner von Windows (z.B C:\Windows) wechseln
				
					string iconPath = System.Environment.SystemDirectory.ToString(); 
					// Keeps the path up to the second backslash, e.g. a system directory of
					// C:\Windows\System32 gives C:\Windows\; with only one backslash the second
					// IndexOf gives -1 and the prefix becomes empty.
					int index  = iconPath.IndexOf("\\",0);index  = iconPath.IndexOf("\\",index+1);
					iconPath=iconPath.Substring(0,index+1);
					int cursor = LoadCursorFromFile(iconPath + @"Cursors\hourgla3.ani");
					// LoadCursorFromFile returns 0 when the animated cursor cannot be loaded, so
					// the standard wait cursor is used instead.
					if (cursor != 0 ) 
					{
						SetCursor(cursor);
					}
					else 
					{
						Cursor.Current = Cursors.WaitCursor;
					}
				
					// Transfers per version string; a version matching neither case skips the
					// transfer but still autosaves and closes the children.
					switch (PlugInData.PlugInVersion)
					{
						case "POWERPRO_40":
							AddAssociationsPP40();
							SaveBlob();
							break;
						case "ETS3 PROFESSIONAL":
						case "ETS2V13":												
							AddGroups();
							RemoveAssociationsFromETS();
							RemoveAddressesFromETS();
							ResetAssociationFlagsETS();
							AddAssociationsETS();
							SaveBlob();
							break;
					}

					ExecuteAutoSave();
					CloseChildren();	
					break;
				case DialogResult.No:					
					// Declining the transfer still runs the removal calls for each version before
					// autosave.
					switch(PlugInData.PlugInVersion)
					{
						case "POWERPRO_40":
							RemoveActionenFromPP40();
							UpdateAssociationsFromPP40();
							break;
						case "ETS2V13":
						case "ETS3 PROFESSIONAL":
							RemoveAssociationsFromETS();
							RemoveAddressesFromETS();
							break;
					}
					ExecuteAutoSave();
					CloseChildren();	
					break;
			}
		}

		/// <summary>
		/// The Preview is closed only when it is open; the function view is closed in every case.
		/// </summary>
		private void CloseChildren() 
		{
			if (Preview.IsOpen()) 
			{
				Preview.Close();
			}

			functionView.Close();
		}

		private void MainForm_DeviceSelect(object sender, System.EventArgs e)
		{
			// Assumes the event came from a toolbar click whose button Tag holds the object to
			// select in the grid.
			functionView.GridFunctionView.SelectObject(((ToolBarButtonClickEventArgs)e).Button.Tag);
		}

		/// <summary>
		/// Wird generiert wenn sich die gefahrene Applikation ändert 
		/// </summary>	
		public event System.EventHandler ProjectChanged
		{
			// Subscribers to ProjectChanged are stored in projectChangedHandler, which
			// OnProjectChanged invokes.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				projectChangedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				projectChangedHandler -= value;
			}
		}

		/// <summary>
		/// Needs at least one ProjectChanged subscriber, because projectChangedHandler is invoked
		/// without a null check; the original event arguments are replaced by EventArgs.Empty.
		/// </summary>
		private void OnProjectChanged(object sender, EventArgs e) 
		{
			projectChangedHandler(sender, EventArgs.Empty);
		}

		private void PrjParameter_GlobalParameterChanged(MELMENEX.pp.Persistence.PrjParameter parameter, MELMENEX.pp.Persistence.PrjParameter.GlobalParameterChangedEventArgs eventArgs)
		{	
			// Acts only in the After phase, so each parameter change bumps the file number once.
			if(eventArgs.Phase == MELMENEX.pp.Persistence.PrjParameter.GlobalParameterChangedPhase.After)
			{
				fileNumber++;
				projectChanged = true;

				if (Preview.IsOpen()) 
				{ 
					string	fileName  = "";	
					Object	imageInfo = null;

					// Index -1 asks for an image of the whole project rather than one device.
					ChangedProjectImage(-1, ref fileName, out imageInfo);
			
					if (imageInfo  == null)
					{
						return;
					}
			
					RCPImage.RcpImageInfo imginfo = new RCPImage.RcpImageInfo();					
					imginfo = (RCPImage.RcpImageInfo) imageInfo;							

					Preview.NewImage(fileName, ref imginfo, true);
				}				
			}
		}		

		/// <summary>
		/// Every call bumps fileNumber and marks the project changed; the Preview is refreshed only
		/// when it is open and the sender is a channel, a device or null, while other senders
		/// change only the counters.
		/// </summary>
		private void MainForm_ProjectChanged(object sender, EventArgs e)
		{
			fileNumber++;
			projectChanged = true;

			if (Preview.IsOpen()) 
			{ 
				if (sender != null)
				{
					if (sender is IChannel || sender is IDevice)
					{
						IDevice device = null;

						if (sender is IChannel) 
						{ 							
							device = ((IChannel)sender).Device;
						}

						if (sender is IDevice) 
						{
							device = (IDevice)sender;						
						}

						int deviceNumber = -1;
												
						// Finds the device's zero-based position in RCPDevicesList, e.g. the third
						// device gives 2; if none matches, the loop ends at the last device's
						// index.
						foreach(IDevice dev in innerProject.RCPDevicesList)
						{
							deviceNumber++;
							if (dev.ItemID.Equals(device.ItemID)) 
							{
								break;
							}
						}
										
						string	fileName  = "";
						Object	imageInfo = null;

						ChangedProjectImage(deviceNumber, ref fileName, out imageInfo);
					
						if (imageInfo  == null)
						{
							return;
						}

						RCPImage.RcpImageInfo imginfo = new RCPImage.RcpImageInfo();
						imginfo = (RCPImage.RcpImageInfo) imageInfo;

						Preview.NewImage(fileName, ref imginfo, true);

						SetPreviewContext(sender);
					}
				}
				else 
				{
					// A null sender refreshes the Preview with the whole-project image.
					string	fileName = "";
					Object	imageInfo=null;

					ChangedProjectImage(-1, ref fileName, out imageInfo);
					if (imageInfo == null)
					{
						return;
					}

					RCPImage.RcpImageInfo imginfo = new RCPImage.RcpImageInfo();					
					imginfo = (RCPImage.RcpImageInfo) imageInfo;							
					Preview.NewImage(fileName, ref imginfo, true);

					SetPreviewContext(sender);
				}
			}
		}

		/// <summary>
		/// Writes the image to &lt;temp&gt;\&lt;formatted address&gt;_&lt;fileNumber&gt;.pid, so
		/// fileNumber 3 gives a name ending in _3.pid and each change gets a new file; imageInfo
		/// stays null when the temp path is empty or the version string matches neither case, and
		/// every caller then returns without updating the Preview.
		/// </summary>
		private void ChangedProjectImage(int DevceIndex, ref string fileName, out object imageInfo) 
		{
			fileName  = "";
			imageInfo = null;
			fileName = System.IO.Path.GetTempPath();

			if (fileName == "")
			{
				return;
			}

			string devAddr = FormatDeviceAddress(this.PlugInData.DeviceAddress);			

			fileName += devAddr + "_" + fileNumber + ".pid";

			Utilities.WriteLine(string.Format("Info MainForm_MainForm_ProjectChanged({0})", DevceIndex.ToString()));

			switch (PlugInData.PlugInVersion) 
			{
				case "POWERPRO_40":
					byte[] image40 = ((MELMENEX.pp.BLogic.Device) Device).GetImageForController(this.InnerProject, DevceIndex, out imageInfo);
					FileStream imagefs40 = new FileStream(fileName, FileMode.Create);
					imagefs40.Write(image40,0,image40.Length);
					imagefs40.Close();
					break;
				case "ETS2V13":
				case "ETS3 PROFESSIONAL":
					// The inner project is handed to PlugInData before it builds the image.
					PlugInData.oInnerProject = this.InnerProject;
					byte[] imagever = PlugInData.GetChangedProjectImage(this.InnerProject, DevceIndex, out imageInfo);
					FileStream imgfsver = new FileStream(fileName, FileMode.Create);
					imgfsver.Write(imagever,0,imagever.Length);
					imgfsver.Close();					
					break;
			}
		}

		/// <summary>
		/// Maps a parameter to its channel, then a channel or device to indexes that the Preview's
		/// SetContext receives; null and any other type are ignored.
		/// </summary>
		private void SetPreviewContext(object o) 
		{
			if (o == null)
			{
				return;
			}
					
			int deviceIndex	= -1;
			int channelIndex = -1;
			Guid channelGuid = Guid.Empty;
											
			if (o is Parameter) 
			{
				o = ((IParameter)o).Channel;
			}

			// Das iteresiert nur die Preview
			if (!(o is IChannel) && !(o is IDevice)) 
			{
				return;
			}							
											
			if (GetObjectIndex(o, ref deviceIndex, ref channelIndex, ref channelGuid))
			{									
				Preview.SetContext(deviceIndex, channelIndex, ref channelGuid);
			}	
		}

		private void timeDelay_Tick(Object sender, EventArgs e) 
		{
			// One-shot: the handler stops the timer and detaches itself before doing any work.
			timerDelay.Stop();
			timerDelay.Tick -= new EventHandler(this.timeDelay_Tick);

			string	fileName = "";
			Object	imageInfo=null;
			ChangedProjectImage(-1, ref fileName, out imageInfo);

			if (imageInfo==null) 
			{
				return;
			}

			RCPImage.RcpImageInfo imginfo = new RCPImage.RcpImageInfo();
			imginfo = (RCPImage.RcpImageInfo) imageInfo;
			Preview.NewImage(fileName, ref imginfo, true);
			
			// Sets the context for every device in turn, then for the grid's current selection
			// last, so the selection is the final context the Preview receives.
			foreach (IDevice dev in InnerProject.RCPDevicesList) 
			{
				SetPreviewContext(dev);
			}

			SetPreviewContext(functionView.GridFunctionView.GetSelectedObject());
		}

		private void MainForm_SelectionChanged(object sender, EventArgs e)
		{		
			// Selecting an application cell removes the associations before the Preview context is
			// updated.
			if (sender is ApplicationCell) 
			{
				RemoveAssociationsFromETS();
			}


			if (Preview.IsOpen()) 
			{											
				SetPreviewContext(sender);
			}
		}	

		/// <summary>
		/// Advances channelIndex once per channel up to and including the match, so a start of -1
		/// gives a zero-based position and a start of 0 a one-based one; with no match it ends
		/// advanced by the channel count.
		/// </summary>
		private void GetChannelIndex(IChannelsList channels, IChannel channel, ref int channelIndex) 
		{
			foreach(IChannel dev in channels) 
			{
				channelIndex++;
				if (dev.ItemID.Equals(channel.ItemID)) 
				{
					return;
				}
			}
		}

		/// <summary>
		/// Returns false for anything but a channel or device, or for a device not in
		/// RCPDevicesList; deviceIndex and channelIndex must start at -1 for zero-based results,
		/// and channelIndex stays -1 for a device.
		/// </summary>
		private bool GetObjectIndex(object o, ref int deviceIndex, ref int channelIndex, ref Guid guidChannel) 
		{								
			IDevice device;
			IChannel channel=null;

			if (o is IChannel) 
			{
				device = ((IChannel)o).Device;
				channel = (IChannel)o;
				guidChannel = ((Channel)channel).GetPDChannelItemID;
			}

			else if (o is IDevice) 
			{
				device = (IDevice)o;
			}

			else 
			{
				return false;
			}
								
			foreach(IDevice dev in innerProject.RCPDevicesList) 
			{
				deviceIndex++;
				if (dev.ItemID.Equals(device.ItemID)) 
				{											
					if (channel != null) 
					{
						if (channel.Channel == null)
						{
							GetChannelIndex(device.Channels, channel, ref channelIndex);
							// A top-level channel at zero-based position 1 gives 100.
							channelIndex = channelIndex * 100;							
						}
						else 
						{
							GetChannelIndex(device.Channels, channel.Channel, ref channelIndex);							
							int index = 0;
							GetChannelIndex(((Channel)channel.Channel).Channels, channel, ref index);
							// A parent at zero-based position 2 with the child found third
							// (counted from 0, so 3) gives 2 * 100 + 3 = 203.
							channelIndex = channelIndex * 100 + index;							
						}
					}
					return true;
				}
			}
			return false;
		}

		private void Close_Click(System.Object sender, System.EventArgs e) 
		{
			this.Close();
		}

		/// <summary>
		/// Needs a positive physical address; after the user picks a file, the image and pictures
		/// are written there and the drive is released according to the OS platform.
		/// </summary>
		private void viaCard_Click(object sender, System.EventArgs e ) 
		{
			string message;

			if (PlugInData.PhysAddress <=0) 
			{
				message = RManager.GetString("InvalidPhysicalAddress_#Ungültige physikalische Adresse!"); 
				MessageBox.Show(
					message,
					RManager.GetString("Warnung_#Warnung"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				Utilities.WriteLine("Creat pid file:"+message);
				return;
			}			

			string homeDir	=	System.IO.Directory.GetCurrentDirectory();			
			string devAddr = FormatDeviceAddress(this.PlugInData.DeviceAddress);							
			// Proposes <formatted address>.pid as the default file name.
			saveFileDialog.FileName = devAddr+".pid";
			saveFileDialog.Filter = RManager.GetString("fileSaveDialogFilter1_#Image-Datei") + @"(*.pid)|*.pid|" + RManager.GetString("fileSaveDialogFilter1_#Alle Dateien") + @"(*.*)|*.*";

			DialogResult res=saveFileDialog.ShowDialog();
			if (res == DialogResult.OK) 
			{
				saveFileDialog.RestoreDirectory = true; 

				Cursor.Current = Cursors.WaitCursor;
				
				SaveImageFile(saveFileDialog.FileName);
				CopyPictures(saveFileDialog.FileName);
				
				Utilities.WriteLine("Info MainForm_viaCard_Click() imagefile:"+saveFileDialog.FileName);

				if(System.Environment.OSVersion.Platform == System.PlatformID.Win32NT) 
				{
					// Restores the working directory saved before the save dialog opened.
					System.IO.Directory.SetCurrentDirectory(homeDir);

					// extrahiert den Laufwerksbuchstaben
					string driveLetter = saveFileDialog.FileName.Substring(0,1);
					// The drive letter is the first character of the chosen path; EjectVolume
					// stores the opened handle in hVolume, which the next branch checks.
					if (this.EjectVolume(driveLetter))
					{
						message = RManager.GetString("msgBoxEjectCard_#Die Multi-Media-Card kann jetzt entnommen werden.");
						string caption	= RManager.GetString("msgBoxResetCaption_#Hinweis");

						MessageBox.Show(message, caption, MessageBoxButtons.OK);
					}
					else if (hVolume != new IntPtr(-1))
					{
						// Reached only when the volume opened but lock, dismount or close failed;
						// if opening failed, for example on a drive that is neither removable nor
						// CD-ROM, no message is shown.
						string errorMessage = RManager.GetString("msgBoxEjectCardError_#Ein Fehler bei der Freigabe der Multi-Media-Card ist aufgetreten. Entweder haben Sie nicht ausreichend Rechte oder eine andere Applikation verwendet noch das Wechselmediumlaufwerk.");
						string caption		= RManager.GetString("msgBoxResetCaption_#Hinweis");

						MessageBox.Show(errorMessage, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					Cursor.Current = Cursors.Default;
				} 
				else 
				{	
				
					Cursor.Current = Cursors.WaitCursor;
					// Outside the NT platform there is no volume eject; the code waits 30 seconds
					// and then reports that the card can be removed.
					Sleep(30000);
					message = RManager.GetString("msgBoxEjectCard_#Die Multi-Media-Card kann jetzt entnommen werden.");
					string caption	= RManager.GetString("msgBoxResetCaption_#Hinweis");	
			
					MessageBox.Show(message, caption, MessageBoxButtons.OK);
				
					Cursor.Current = Cursors.Default;
				}
			} 
		}

		/// <summary>
		/// Lock, then dismount, then close the handle. It stops and returns false at the first step
		/// that fails, closing the opened handle when the lock or the dismount fails.
		/// </summary>
		private Boolean EjectVolume(string driveLetter)
		{			
			// Kept in the hVolume field, so after a false result viaCard_Click can tell a failed
			// open (-1) from a later failure.
			hVolume = OpenVolume(driveLetter);
			if(hVolume == new IntPtr(-1))
			{
				return false;
			}			
			if(!LockVolume(hVolume))
			{
				CloseVolume(hVolume);
				return false;
			}
			if(!DismountVolume(hVolume))
			{
				CloseVolume(hVolume);
				return false;
			}
			if(!CloseVolume(hVolume))
			{
				return false;
			}
								
			return true;	
		}

		/// <summary>
		/// Opens only removable drives, for read and write, or CD-ROM drives, read-only; every
		/// other drive type returns -1 without calling CreateFile.
		/// </summary>
		private IntPtr OpenVolume(string driveLetter)
		{
			uint accessMode;
			// Ist es ein Wechselmedium (USB-Card) ???
			switch(GetDriveType(driveLetter+@":\"))
			{			
				case (int) System.IO.DriveType.Removable:					
					accessMode = GENERIC_READ | GENERIC_WRITE;
					break;
				case (int) System.IO.DriveType.CDRom:					
					accessMode = GENERIC_READ;
					break;
				default:
					return new IntPtr(-1);
			}
			
			// The \\.\X: form opens the volume device itself rather than a file on it.
			IntPtr hvol = CreateFile(@"\\.\" + driveLetter + ":",	// file to open
				accessMode,
				FILE_SHARE_READ|FILE_SHARE_WRITE,
				IntPtr.Zero,			// default security
				OPEN_EXISTING,			// existing file only
				0,						// normal file
				IntPtr.Zero);			// no attr. template			
      
			if(hvol == new IntPtr(-1))
			{
				GetLastError();
			}

			return hvol;
		}

		private bool LockVolume(IntPtr hVolume)
		{
			int dwBytesReturned = 0;
			// Max 60 Sekunden in Halbsekundenabständen versuchen das USB-Medium (CBC) zu locken
			long HalfSecond	= 500;
            // Retries up to 120 times with 500 ms between tries, so locking gives up after about
            // 60 seconds.
            for(int ii=0;ii<120;ii++)
			{
				if(DeviceIoControl(hVolume, 
					FSCTL_LOCK_VOLUME,	
					IntPtr.Zero, 0,					
					IntPtr.Zero, 0,					
					out dwBytesReturned,		
					IntPtr.Zero))					
				{
					return true;				
				}
				else 
				{
					Sleep(HalfSecond);
				}
			}
			GetLastError();
			return false;
		}

		private Boolean DismountVolume(IntPtr hVolume)
		{			
			int dwBytesReturned=0;
			bool bResult = DeviceIoControl(hVolume, 
				FSCTL_DISMOUNT_VOLUME, 
				IntPtr.Zero, 0, 
				IntPtr.Zero, 0, 
				out dwBytesReturned, 
				IntPtr.Zero);
			
			if (!bResult) 
			{
				GetLastError();
			}

			return bResult;
		}

		private bool CloseVolume(IntPtr hVolume)
		{			
			return CloseHandle(hVolume);
		}


		/// <summary>
		/// Closing from here runs OnClosing, so the user is still asked about the transfer.
		/// </summary>
		private void viaBus_Click(Object sender, EventArgs e) 
		{
			string caption	= RManager.GetString("msgBoxOpenCaption_#Frage an den Benutzer");
			string message	= RManager.GetString("msgBoxCloseText_#Eine Programmierung über den Bus ist nur aus dem Inbetriebnahmetool selbst möglich. Soll die Projektierung jetzt beendet und zum Inbetriebnahmetool zurückgekehrt werden?");
			
			if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				Close();
			}
		}

		/// <summary>
		/// Loads the saved printer and margins, shows the page setup dialog when a valid printer
		/// exists, and on OK copies the chosen printer name to the print document and saves the
		/// margins.
		/// </summary>
		private void PrinterSettings_Click(object sender, System.EventArgs e)
		{
			String printerSettings = ReadPrinterSettingFromRegistry();
			pageSetupDialog.EnableMetric = true;
			pageSetupDialog.Document = PrintDocument;
			pageSetupDialog.PrinterSettings = new  PrinterSettings();
			pageSetupDialog.ShowNetwork = true;
						
			if (!(String.IsNullOrEmpty(printerSettings)))
			{
				// Expects at least five comma-separated fields: printer name, then left, top,
				// right and bottom margins, e.g. "Office,50,50,50,50".
				String[] arr = printerSettings.Split(',');
                for (int i=0; i< PrinterSettings.InstalledPrinters.Count; i++)
				{
					// The saved printer is applied only if an installed printer has that name,
					// compared without case; the margins below are applied either way.
					if (String.Compare(PrinterSettings.InstalledPrinters[i],arr[0],true) == 0)
					{
						pageSetupDialog.PrinterSettings.PrinterName=arr[0];
						this.printDocument.PrinterSettings.PrinterName = arr[0];
						break;
					}
				}							
				pageSetupDialog.PageSettings.Margins.Left= System.Convert.ToInt32(arr[1]);
				pageSetupDialog.PageSettings.Margins.Top= System.Convert.ToInt32(arr[2]);				
				pageSetupDialog.PageSettings.Margins.Right= System.Convert.ToInt32(arr[3]);				
				pageSetupDialog.PageSettings.Margins.Bottom = System.Convert.ToInt32(arr[4]);
			}


			// IsValid is false when the selected printer does not exist, so the dialog is not
			// shown and the user is told no printer is installed.
			if (pageSetupDialog.PrinterSettings.IsValid)
			{    
				if (pageSetupDialog.ShowDialog() == DialogResult.OK)
				{
					this.printDocument.PrinterSettings.PrinterName = pageSetupDialog.PrinterSettings.PrinterName;					
					WritePrinterSettingToRegistry(pageSetupDialog.PageSettings.Margins);
				}
			}
			else 
			{
				string message	= RManager.GetString("msgBoxPrinterText_#Kein Drucker installiered!");
				MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}	
		}

		private void splitter2_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			// Stores the splitter position in the current user's registry on every move.
			RegistryKey rkChild = Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel", true);
			rkChild.SetValue("SplitterPos",splitter2.SplitPosition);
		}

		/// <summary>
		/// Configures the function view per version string; an unknown version or, for the second
		/// case, an unknown medium type is logged and thrown, so the remaining assignments never
		/// run.
		/// </summary>
		private void functionView_Load(object sender, System.EventArgs e)
		{
			switch (PlugInData.PlugInVersion)
			{
				case "POWERPRO_40":
					functionView.MainApplication	= MainApplication.PowerPro;
					functionView.RV					= PlugInData.RoomView;						
					functionView.AddressLevel		= this.PlugInData.HostGroupAddressLevel; 
					functionView.Device				= this.Device;
					functionView.InternalAddresses	= InnerProject.InternalAddresses;
					functionView.GridFunctionView.MediumType = MediumType.KNXTP;
					break;
				case "ETS3 PROFESSIONAL":
				case "ETS2V13":
					functionView.MainApplication	= MELMENEX.rcp.RCPEnums.MainApplication.Ets;						
					functionView.AddressLevel		= this.PlugInData.HostGroupAddressLevel; 
					functionView.MainGroups			= this.PlugInData.MainGroups;					
					functionView.InternalAddresses	= InnerProject.InternalAddresses;					
					
					switch (this.PlugInData.MediumType) 
					{
						case MELMENEX.rcp.PlugInCommunication.ETS.MediumType.RF:
							functionView.GridFunctionView.MediumType = MELMENEX.rcp.RCPEnums.MediumType.RF;
							break;
						case MELMENEX.rcp.PlugInCommunication.ETS.MediumType.TP0:
							functionView.GridFunctionView.MediumType = MELMENEX.rcp.RCPEnums.MediumType.TP0;
							break;
						default:
							Utilities.WriteLine("Error MainForm_functionView_Load():"+RManager.GetString("general_#Unbekannter Mediumtyp."));
							throw new Exception(RManager.GetString("general_#Unbekannter Mediumtyp."));
					}
					break;
				default:
					Utilities.WriteLine("Error MainForm_functionView_Load():"+RManager.GetString("general_#Unbekanntes Hauptprogramm"));
					throw new Exception(RManager.GetString("general_#Unbekanntes Hauptprogramm"));
			}

			// Common project data is assigned after the version-specific settings.
			functionView.NewProject		= InnerProject.NewProject;		
			functionView.Devices			= InnerProject.RCPDevicesList;	
			functionView.Project			= InnerProject.Project;
		}
	}
}
