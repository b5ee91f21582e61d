/*
 * Builds the bottom toolbar of the main form and handles its clicks, plus the settings, about and
 * save menu commands, device reset, a compatibility check for projects to open, and a text export
 * of group addresses. Each device gets a push button and a separator, so the toolbar holds two
 * entries per device. Complex devices get a drop-down button whose menu of channels and
 * sub-channels is rebuilt each time it opens. The ButtonDevice property is shared state: it is set
 * when a complex device is added or a drop-down opens, and the channel click handlers read it.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Timers;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.RCPData;
using ResourceFactory;
using System.Resources;
using MELMENEX.rcp.Targeting;
using System.IO;
using System.Text;

namespace MELMENEX.rcp
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The sender must be an IDevice. Every device adds two entries (button plus separator), so
		/// once the toolbar already holds two per listed device it is treated as a rebuild and
		/// cleared first; e.g. with 3 devices and 6 entries, the toolbar is emptied before this
		/// device's button is added.
		/// </summary>
		private void functionView_CreateDevice(object sender, EventArgs e)
		{
			IDevicesList deviceList = this.InnerProject.RCPDevicesList;
			int number = deviceList.Count;
			if(toolBarBottom.Buttons.Count >= 2 * number)
			{
				toolBarBottom.Buttons.Clear();
			}
				IDevice device = (IDevice)sender;
				ToolBarButton toolBarButton = new ToolBarButton();
				this.toolBarBottom.Buttons.Add(toolBarButton);
				toolBarButton.Text = device.TextItem;
				toolBarButton.Tag = device;
				toolBarButton.Style = ToolBarButtonStyle.PushButton;
				toolBarButton.ImageIndex = 0;

				this.toolBarBottom.Wrappable = true;
				// Bit test on the product type flags; only complex devices become drop-down
				// buttons sharing the one context menu.
				if((device.Product.Type & ProductType.ComplexDevice) != 0)
				{
					toolBarButton.Style = ToolBarButtonStyle.DropDownButton;
					toolBarButton.DropDownMenu = this.contextMenuToolBarBottom;
					this.toolBarBottom.ButtonDropDown += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBottom_ButtonDropDown);
					// The drop-down and channel click handlers all read ButtonDevice, which holds
					// the complex device added most recently until a drop-down takes its button's.
					this.ButtonDevice = device;
				}
				// The separator added after every button is what makes the count in the clear
				// check two per device.
				ToolBarButton separator = new ToolBarButton();
				this.toolBarBottom.Buttons.Add(separator);
				separator.Style = ToolBarButtonStyle.Separator;
		}

		/// <summary>
		/// Adds sub-channel entries only when the channel's application has the ConfigurationSet
		/// flag; a "-" separator comes first. The cast to Channel needs the concrete type to reach
		/// its Channels list. Each entry is a ChannelMenuItem carrying its sub-channel, so its
		/// click handler needs no lookup by text.
		/// </summary>
		private void AddSubChannels(MenuItem menuItem, IChannel channel)
		{
			if((channel.Application.Type & ApplicationType.ConfigurationSet) != 0)
			{
				menuItem.MenuItems.Add("-");
				EventHandler eventHandlerSubChannel = new EventHandler(this.menuItem_ClickSubChannel);
				Channel ch = (Channel)channel;
				foreach(IChannel subChannel in ch.Channels)
				{
					string text = subChannel.Name;
					// Line breaks in names become spaces so each entry shows on one line; e.g.
					// "Kanal\nA" becomes "Kanal A".
					string itemText = text.Replace("\n", " ");

					ChannelMenuItem subChannelMenuItem = new ChannelMenuItem(subChannel, itemText, eventHandlerSubChannel);
					menuItem.MenuItems.Add(subChannelMenuItem);
				}
			}
		}

		/// <summary>
		/// Eventhandling for the toolbar-executor
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolBarBottom_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// The clicked button's Tag holds its device; buttons with a null Tag select nothing.
			IDevice device = (IDevice)toolBarBottom.Buttons[toolBarBottom.Buttons.IndexOf(e.Button)].Tag;
			if(device != null)
				functionView.GridFunctionView.SelectObject(device);
		}
		private IDevice ButtonDevice
			{
			get{return this.buttonDevice;}
			set{this.buttonDevice = value;}
			}

		private void toolBarBottom_ButtonDropDown(object sender, ToolBarButtonClickEventArgs e)
		{
			// The menu is rebuilt from scratch on each drop-down, so it always reflects the
			// current channels of the opened button's device.
			this.ButtonDevice = (IDevice)e.Button.Tag;
			this.contextMenuToolBarBottom.MenuItems.Clear();
			
			EventHandler eventHandler = null;
			foreach(IChannel channel in this.ButtonDevice.Channels)
			{
				if(channel.Name != null)
				{
					string text = channel.Name;
					string itemText = text.Replace("\n", " ");
					// Each named channel becomes a parent item whose first child repeats the
					// channel name and selects the channel when clicked; sub-channels follow below
					// it.
					MenuItem item = this.contextMenuToolBarBottom.MenuItems.Add(itemText);
					item.MenuItems.Clear();
					// SubChannels aufsetzen
					eventHandler = new EventHandler(this.menuItem_ClickChannel);
					item.MenuItems.Add(itemText, eventHandler);

					// Untergeordnete Channels einfügen
					AddSubChannels(item, channel);

				}
			}
		}
		/// <summary>
		/// Finds the channel by comparing the clicked item's text with each channel name after the
		/// same newline replacement used to build the menu. The first match wins, so channels with
		/// equal display text always select the first of them.
		/// </summary>
		private void menuItem_ClickChannel(object sender, EventArgs e)
		{
			MenuItem item = sender as MenuItem;
			foreach (IChannel channel in this.ButtonDevice.Channels)
			{
				if(channel.Name != null)
				{
					string text = channel.Name;
					string itemText = text.Replace("\n", " ");
					if(itemText == item.Text)
					{
						functionView.GridFunctionView.SelectObject(channel);
						break;
					}
				}
			}

		}
		/// <summary>
		/// The sub-channel comes straight from the ChannelMenuItem, with no search by name.
		/// </summary>
		private	void menuItem_ClickSubChannel(object sender, EventArgs e)
		{
			ChannelMenuItem item = sender as ChannelMenuItem;
			functionView.GridFunctionView.SelectObject(item.Channel);
		}
		private void mainMenuSettings_Click(object sender, System.EventArgs e)
		{
			DlgSettings dlgSettings = new DlgSettings();
			if(dlgSettings.ShowDialog() == DialogResult.OK){
				if(dlgSettings.AutoSave){
					// AutoSaveTime is in minutes and Interval in milliseconds; e.g. 5 gives 5 * 60
					// * 1000 = 300000. Removing the handler before adding it keeps exactly one
					// subscription however often the dialog is confirmed.
					timerAutoSave.Interval = (int)dlgSettings.AutoSaveTime * 60 * 1000;
					timerAutoSave.Start();
					timerAutoSave.Tick -= new EventHandler(this.timerAutoSave_Tick);
					timerAutoSave.Tick += new EventHandler(this.timerAutoSave_Tick);
				}else{
					timerAutoSave.Stop();
					timerAutoSave.Tick -= new EventHandler(this.timerAutoSave_Tick);				
				}
			}
		}
		/// <summary>
		/// Each timer tick runs one autosave.
		/// </summary>
		private void timerAutoSave_Tick(object sender, System.EventArgs e)
		{
			ExecuteAutoSave();
		}
		private void mainMenuAbout_Click(object sender, System.EventArgs e)
		{
			DlgAboutBox dlg = new DlgAboutBox();
			dlg.ShowDialog();
		}
		private void mainMenuSave_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// TempNewAssociations is cleared and then takes a copy of NewAssociations, so clearing
			// it on the next save leaves the links of this session in NewAssociations.
			this.TempNewAssociations.Clear();
			this.TempNewAssociations = (System.Collections.Hashtable)this.NewAssociations.Clone();
			// With no file name yet, saving goes through Save As.
			if(SaveFileName == ""){
				mainMenuSaveAs_Click(sender, e);
			}else{
				SaveProjectFile(SaveFileName);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Objekte auf Standardeinstellungen zurücksetzen.
		/// </summary>
		private void ResetDevices()
		{
			// Each device in the project's device list is reset through the function grid.
			IDevicesList list = InnerProject.RCPDevicesList;
			foreach (IDevice device in list)
			{
				functionView.GridFunctionView.ResetDevice(device);
			}
		}

		private string GetDBName(string fullName)
		{
			// Drops the last four characters of the file name, i.e. a dot and a three-letter
			// extension; e.g. "PDB_6136_30M.abc" gives "PDB_6136_30M". A name shorter than four
			// characters throws.
			FileInfo fi = new FileInfo(fullName);
			return fi.Name.Substring(0,fi.Name.Length - 4);
		}

		/// <summary>
		/// Check ob das InnerProject zum aktuell eingestellten Gerät passt
		/// </summary>
		/// <param name="ipToOpen"></param>
		/// <returns></returns>
		private bool Compatible(InnerProject ipToOpen, InnerProject ipCurrent)
		{
			// Checks run in order: language first, then product. A language mismatch shows its own
			// message and stops before any product check.
			if(ipToOpen.Project.LanguageID != ipCurrent.Project.LanguageID)
			{
				string text = "Die Sprache stimmen nicht überein.{n}Die Vorlagendatei kann daher nicht eingelesen werden.";
				text = ResourceFactory.RManager.GetString("msgBoxProjectsLanguageNotCompatible_#" + text);
				string caption = ResourceFactory.RManager.GetString("general_#Hinweis");
				MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 				
				return false;
			}

			// A code of 0 makes the check fall back to comparing product database file names.
			if(ipToOpen.GetCode() == 0)
			{
				string fileFormatDBName = GetDBName(ipToOpen.Project.ProductDatabaseCompletePath);
				string currentDBName = GetDBName(ipCurrent.Project.ProductDatabaseCompletePath);
				if(fileFormatDBName.Equals(currentDBName))
					return true;
				ShowInCompatibleMessageBox(GetProductName(currentDBName), GetProductName(fileFormatDBName));
				return false;
			}

			if(ipToOpen.GetCode() == ipCurrent.GetCode())
			{
				return true;
			}

			// GetProductName throws NotSupportedException for a code it does not know, so such a
			// code raises an exception instead of showing the message box.
			ShowInCompatibleMessageBox(GetProductName(ipCurrent.GetCode()), GetProductName(ipToOpen.GetCode()));
			return false;
		}

		private void ShowInCompatibleMessageBox(string currentProduct, string productToOpen)
		{
			string text = "Die Gerätetypen stimmen nicht überein.{n}Aktives Gerät:{0}, Gerät in der Datei: {1}.{n}Die Vorlagendatei kann daher nicht eingelesen werden.";
			// The lookup key is the resource name joined with the German default text; {0} and {1}
			// are then filled with the current product and the product in the file.
			text = ResourceFactory.RManager.GetString("msgBoxProjectsNotCompatible_#" + text);
			text = string.Format(text,currentProduct, productToOpen);
			string caption = ResourceFactory.RManager.GetString("general_#Hinweis");
			MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 			
		}

		/// <summary>
		/// Converts Product Database Name to Product Name
		/// </summary>
		/// <param name="dbName"></param>
		/// <returns></returns>
		private string GetProductName(string dbName)
		{
			// Maps a product database name to its display name; any name not listed throws
			// NotSupportedException.
			switch (dbName)
			{
				case "PDB_6136_30M":
					return "6136/30M";
				case "PDB_6136_100M":
					return "6136/100M";
				case "PDB_6136_100C":
					return "6136/100C";
				case "PDB_6936_30M":
					return "6936/30M";
				case "PDB_6936_100M":
					return "6936/100M";
				case "PDB_6936_100C":
					return "6936/100C";
				case "PDB_6136_30M_101":
					return "6136/30M-101";
				case "PDB_6136_100M_101":
					return "6136/100M-101";
				case "PDB_6136_100C_101":
					return "6136/100C-101";
				case "PDB_6936_30M_101":
					return "6936/30M-101";
				case "PDB_6936_100M_101":
					return "6936/100M-101";
				case "PDB_6936_100C_101":
					return "6936/100C-101";
				case "PDB_6136_30M_102":
					return "6136/30M-102";
				case "PDB_6136_100M_102":
					return "6136/100M-102";
				case "PDB_6136_100C_102":
					return "6136/100C-102";
				case "PDB_6936_30M_102":
					return "6936/30M-102";
				case "PDB_6936_100M_102":
					return "6936/100M-102";
				case "PDB_6936_100C_102":
					return "6936/100C-102";
				default:
					throw new NotSupportedException(string.Format("Unbekannte Produktdatenbank {0}", dbName));
			}
		}
		private string GetProductName(int code)
		{
			// Same mapping keyed by the numeric product code cast from ProductTypeAndSubType.
			switch (code)
			{
				case (int)ProductTypeAndSubType.P6136_30M: 
					return "6136/30M";
				case (int)ProductTypeAndSubType.P6136_100M: 
					return "6136/100M";
				case (int)ProductTypeAndSubType.P6136_100C: 
					return "6136/100C";
				case (int)ProductTypeAndSubType.P6936_30M: 
					return "6936/30M";
				case (int)ProductTypeAndSubType.P6936_100M: 
					return "6936/100M";
				case (int)ProductTypeAndSubType.P6936_100C:
					return "6936/100C";
				case (int)ProductTypeAndSubType.P6136_30M_101:
					return "6136/30M-101";
				case (int)ProductTypeAndSubType.P6136_100M_101:
					return "6136/100M-101";
				case (int)ProductTypeAndSubType.P6136_100C_101:
					return "6136/100C-101";
				case (int)ProductTypeAndSubType.P6936_30M_101:
					return "6936/30M-101";
				case (int)ProductTypeAndSubType.P6936_100M_101:
					return "6936/100M-101";
				case (int)ProductTypeAndSubType.P6936_100C_101:
					return "6936/100C-101";
				case (int)ProductTypeAndSubType.P6136_30M_102:
					return "6136/30M-102";
				case (int)ProductTypeAndSubType.P6136_100M_102:
					return "6136/100M-102";
				case (int)ProductTypeAndSubType.P6136_100C_102:
					return "6136/100C-102";
				case (int)ProductTypeAndSubType.P6936_30M_102:
					return "6936/30M-102";
				case (int)ProductTypeAndSubType.P6936_100M_102:
					return "6936/100M-102";
				case (int)ProductTypeAndSubType.P6936_100C_102:
					return "6936/100C-102";
				default:
					throw new NotSupportedException(string.Format("Unbekannter Geräte-Code {0}", code));
			}
		}

		/// <summary>
		/// Gruppenadressenliste in einer lokalen Textdatei ablegen.
		/// </summary>
		public void OutputGroupadress(InnerProject inPrj)
		{
			// Only the actions of the first device's room are exported; nothing is written when
			// that room has none.
			IDevicesList devices = inPrj.RCPDevicesList;
			IActions groupAdresses = (devices.Item(0).Room as IRoom).Actions;
			if(groupAdresses.Count == 0)
				return;

			string filename = Assembly.GetExecutingAssembly().Location;
			// The file goes into the directory of the executing assembly, and FileMode.Create
			// overwrites any earlier export.
			filename = filename.Substring(0, filename.LastIndexOf(Path.DirectorySeparatorChar) + 1) + "GroupAdress.txt";
			FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
			StreamWriter streamWriter = new StreamWriter(fileStream, System.Text.Encoding.Default);

			for(int i=0; i<groupAdresses.Count; i++)
			{
				IAction action = groupAdresses.Item(i);
				// One tab-separated line per action, e.g.
				// "0\tName=Licht\tAdress=1/2/3\tAssociations=2)"; a null association list counts
				// as 0.
				streamWriter.WriteLine(string.Format("{0}\tName={1}\tAdress={2}\tAssociations={3})",
					i, action.Name, ConvertGroupadressToString(action.GroupAddress, 3), (action.Associations != null) ? action.Associations.Count : 0));
			}

			streamWriter.Close();
			fileStream.Close();
		}

		/// <summary>
		/// Splits a packed group address. The shift binds tighter than the mask, so main is (Number
		/// &gt;&gt; 11) masked by MaxMainAddress. Level 3 takes middle from bits 8 to 10 and the
		/// rest from the low 8 bits; level 2 takes the low 11 bits. E.g. 0x0A03 gives "1/2/3" at
		/// level 3 and "1/515" at level 2. Any other level throws NotSupportedException.
		/// </summary>
		public string ConvertGroupadressToString(int Number, int Level)
		{
			int main = 0;
			int middle = 0;
			int subMiddle = 0;
			switch (Level)
			{
				case 2:
					subMiddle = Number & 0x7FF;
					main = Number >> 11 & GroupAddress.MaxMainAddress;
					return string.Format("{0}/{1}", main, subMiddle);
				case 3:
					subMiddle = Number & 0xFF;
					middle = Number >> 8 & 0x7;
					main = Number >> 11 & GroupAddress.MaxMainAddress;
					return string.Format("{0}/{1}/{2}", main, middle, subMiddle);
				default:
					throw new NotSupportedException("Ungültiger Address-Level. Die Einteilung für die Adresse muss zwei oder dreistufig sein.");
			}
		}


	}
}
