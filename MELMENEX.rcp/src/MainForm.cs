using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPData;
using Action = MELMENEX.pp.BLogic.Action;
using Utilities = MELMENEX.pp.Utilities.Utilities;

namespace MELMENEX.rcp
{
	/// <summary>
	/// The main window's fields, its construction, the project it edits and the state the other
	/// parts of MainForm share.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region Designer fields
		private System.ComponentModel.Container components;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem mainMenuFile;
		private System.Windows.Forms.MenuItem mainMenuOpen;
		private System.Windows.Forms.MenuItem mainMenuSave;
		private System.Windows.Forms.MenuItem mainMenuSaveAs;
		private System.Windows.Forms.MenuItem mainMenuSeperator1;
		private System.Windows.Forms.MenuItem mainMenuRecover;
		private System.Windows.Forms.MenuItem mainMenuSeperator2;
		private System.Windows.Forms.MenuItem mainMenuPrint;
		private System.Windows.Forms.MenuItem mainMenuPrinterSettings;
		private System.Windows.Forms.MenuItem mainMenuSeperator3;
		private System.Windows.Forms.MenuItem mainMenuSettings;
		private System.Windows.Forms.MenuItem mainMenuReset;
		private System.Windows.Forms.MenuItem mainMenuSeperator4;
		private System.Windows.Forms.MenuItem mainMenuClose;
		private System.Windows.Forms.MenuItem mainMenuEdit;
		private System.Windows.Forms.MenuItem mainMenuExpand;
		private System.Windows.Forms.MenuItem mainMenuCollapse;
		private System.Windows.Forms.MenuItem mainMenuShowPreview;
		private System.Windows.Forms.MenuItem mainMenuChangeAddress;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mainMenu_Symbol_import;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mainMenu_Picture_import;
		private System.Windows.Forms.MenuItem mainMenuCommissioning;
		private System.Windows.Forms.MenuItem mainMenuDownload;
		private System.Windows.Forms.MenuItem mainMenuViaCard;
		private System.Windows.Forms.MenuItem mainMenuViaBus;
		private System.Windows.Forms.MenuItem mainMenuFunctionView;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mainMenuHelp;
		private System.Windows.Forms.MenuItem mainMenuTopics;
		private System.Windows.Forms.MenuItem mainMenuAbout;
		private System.Windows.Forms.ToolBar toolBarTop;
		private System.Windows.Forms.ToolBarButton toolBarTopClose;
		private System.Windows.Forms.ToolBarButton toolBarTopSave;
		private System.Windows.Forms.ToolBarButton toolBarTopPrint;
		private System.Windows.Forms.ToolBarButton toolBarTopExpand;
		private System.Windows.Forms.ToolBarButton toolBarTopCollapse;
		private System.Windows.Forms.ToolBarButton toolBarTopPreview;
		private System.Windows.Forms.ToolBarButton toolBarTopAddAction;
		private System.Windows.Forms.ToolBarButton toolBarTopAddMainGroup;
		private System.Windows.Forms.ToolBarButton toolBarTopAddMiddleGroup;
		private System.Windows.Forms.ToolBarButton toolBarTopAddSubGroup;
		private System.Windows.Forms.ToolBarButton toolBarTopAddInternalAction;
		private System.Windows.Forms.ToolBarButton toolBarTopAddInternalGroupAddress;
		private System.Windows.Forms.ImageList imageListToolBarTop;
		private System.Windows.Forms.PageSetupDialog pageSetupDialog;
		private System.Windows.Forms.ToolBar toolBarBottom;
		private System.Windows.Forms.ImageList imageListToolBarBottom;
		private System.Windows.Forms.ContextMenu contextMenuToolBarBottom;
		private System.Windows.Forms.Timer timerAutoSave;
		private MELMENEX.rcp.Controls.Addresses addressCtrl;
		private System.Windows.Forms.Splitter splitter2;
		private MELMENEX.rcp.Controls.FunctionView functionView;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Button buttonAddAction;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button buttonAddMainGroup;
		private System.Windows.Forms.Button buttonAddMiddleGroup;
		private System.Windows.Forms.Button buttonAddSubGroup;
		private System.Windows.Forms.Button buttonAddInternalGroupAddress;
		private System.Windows.Forms.Button buttonAddInternalAction;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonPrint;
		private System.Windows.Forms.Button buttonExpandAll;
		private System.Windows.Forms.Button buttonCollapseAll;
		private System.Windows.Forms.Button buttonPreview;
		private System.Windows.Forms.Button button13;
		private System.Windows.Forms.TextBox tbFreeChararcters;
		private System.Windows.Forms.Timer timer;
		private System.Messaging.MessageQueue messageQueue1;
		private System.Windows.Forms.HelpProvider helpProvider;
		#endregion

		#region State
		/// <summary>
		/// The hidden about box that Main shows modally as the owner of the message loop.
		/// </summary>
		public static DlgAboutBox dlgAbBox;

		private PlugInData plugInData;
		private InnerProject innerProject;
		private Hashtable newAssociations = new Hashtable();
		private Hashtable tempNewAssociations = new Hashtable();
		private Hashtable addedAssociations = new Hashtable();
		private EventHandler projectChangedHandler;

		private long fileNumber;
		private bool projectChanged;
		private bool sizeChanged;
		private string saveFileName = "";
		private IDevice buttonDevice;
		private IntPtr hVolume;
		private System.Windows.Forms.Timer timerDelay;

		private int CountBmp;
		private Font PrintFont;
		private int LinesCount;
		private int PageNumber;
		private float PageNumbers;
		private StreamReader StreamReader;
		private PrintDocument printDocument;
		#endregion

		public MainForm()
		{
			InitializeComponent();

			// Both trees work on the one table of links made in this session.
			addressCtrl.SetFunctionView(functionView);
			addressCtrl.NewAssociations = NewAssociations;
			functionView.NewAssociations = NewAssociations;
			functionView.GridFunctionView.SelectionChanged += new EventHandler(this.MainForm_SelectionChanged);
		}

		#region Properties
		public PlugInData PlugInData
		{
			get { return plugInData; }
			set { plugInData = value; }
		}

		/// <summary>
		/// The project the window edits. The first read builds it from what the host sent: the
		/// host's addresses and links go to InnerProject for the update of the saved actions, then
		/// the saved blob is read (a new project when there is none) and checked against the
		/// host's addresses.
		/// </summary>
		public InnerProject InnerProject
		{
			get
			{
				if (innerProject == null)
				{
					InnerProject.SetActualProjectData(PlugInData.SubIndexMap, PlugInData.SubNameMap,
						PlugInData.AssMap, PlugInData.AssSendMap, PlugInData.AssAcknowledgeMap);
					InnerProject.SetPPDevice(PlugInData.SubTypeMap, PlugInData.Device);
					InnerProject.ForceUpdate = true;
					innerProject = InnerProject.GetProjectData(PlugInData.PlugInVersion, PlugInData.BlobData, GetCode());
					InnerProject.ForceUpdate = false;
					// The address tree is filled later in MainForm_Load, with these same groups.
					addressCtrl.MainGroups = PlugInData.MainGroups;
					CompareAddresses(innerProject);
				}
				return innerProject;
			}
			set { innerProject = value; }
		}

		/// <summary>
		/// The host's device, in action mode.
		/// </summary>
		public IDevice Device
		{
			get { return (IDevice)PlugInData.Device; }
		}

		/// <summary>
		/// The links made in this session, by ItemID; shared with the address tree and the
		/// function view.
		/// </summary>
		public Hashtable NewAssociations
		{
			get { return newAssociations; }
		}

		public Hashtable TempNewAssociations
		{
			get { return tempNewAssociations; }
			set { tempNewAssociations = value; }
		}

		/// <summary>
		/// The sub groups linked during one transfer to the host, by their id.
		/// </summary>
		public Hashtable AddedAssociations
		{
			get { return addedAssociations; }
		}

		private PrintDocument PrintDocument
		{
			get { return printDocument; }
			set { printDocument = value; }
		}
		#endregion

		public int GetCode()
		{
			return PlugInData.GetCode();
		}

		public SubGroup GetSubGroupForAction(IAction action)
		{
			return addressCtrl.GetSubGroupForAction(action);
		}

		#region Open a template
		/// <summary>
		/// Opens a saved project (.rcp) as a template for the current device. Without group
		/// addresses, the links of the template to external addresses are dropped; with them,
		/// every linked address must exist in the project, otherwise the import stops.
		/// </summary>
		private void mainMenuOpen_Click(object sender, System.EventArgs e)
		{
			openFileDialog.Filter = ResourceFactory.RManager.GetString("fileSaveDialogFilter1_#Projekt-Datei") + "(*.rcp)|*.rcp|" +
				ResourceFactory.RManager.GetString("fileSaveDialogFilter1_#Alle Dateien") + "(*.*)|*.*";
			if (openFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			DlgImport dlgImport = new DlgImport();
			if (dlgImport.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			AddHandlerToRCPFont(false);
			InnerProject template;
			using (Stream stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
			{
				// A file that is no project of this program is refused with its message.
				try
				{
					template = (InnerProject)new BinaryFormatter { Binder = new ProjectBinder() }.Deserialize(stream);
				}
				catch (Exception ex)
				{
					AddHandlerToRCPFont(true);
					MessageBox.Show(ex.Message);
					return;
				}
			}
			if (!this.Compatible(template, this.InnerProject))
			{
				AddHandlerToRCPFont(true);
				return;
			}
			IActions actions = template.Project.Domains[0].Rooms[0].Actions;
			if (dlgImport.GetImportWithGroupAddressState())
			{
				foreach (IAction action in actions)
				{
					if (!((Action)action).InternalAddress && action.Associations.Count > 0 && !HasExternalAddress(action))
					{
						AddHandlerToRCPFont(true);
						string text = string.Format(ResourceFactory.RManager.GetString("msgBoxImportAddressMissing_#Die Gruppenadresse {0} der Vorlage ist im Projekt nicht vorhanden. Der Import wird abgebrochen."), ConvertGroupadressToString(action.GroupAddress, PlugInData.HostGroupAddressLevel));
						MessageBox.Show(text, ResourceFactory.RManager.GetString("general_#Hinweis"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return;
					}
				}
			}
			else
			{
				foreach (IDevice device in template.RCPDevicesList)
				{
					foreach (IChannel channel in device.Channels)
					{
						RemoveExternalAssociations(channel);
					}
				}
			}

			((MELMENEX.pp.BLogic.Data)InnerProject.Project).Database.DetachCollections();
			((MELMENEX.pp.BLogic.Data)InnerProject.Project).Database.DetachEvents();
			this.ResetDevices();
			InnerProject = template;
			InnerProject.InitStaticProperties();
			AddHandlerToRCPFont(true);
			((MELMENEX.pp.BLogic.Data)InnerProject.Project).Database.AttachEvents();
			this.InitRCPControls();
			foreach (IAction action in InnerProject.Project.Domains[0].Rooms[0].Actions)
			{
				foreach (IAssociation association in action.Associations)
				{
					if (!NewAssociations.Contains(association.ItemID))
					{
						NewAssociations.Add(association.ItemID, association);
					}
				}
			}
			projectChanged = true;
			this.ShowFreeCharacters();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// True when the host has the action's group address: a sub group in group address mode,
		/// an action of the device's domain in action mode.
		/// </summary>
		private bool HasExternalAddress(IAction action)
		{
			if (PlugInData.PlugInVersion == "POWERPRO_40")
			{
				return GetActionFromPP40(action.GroupAddress) != null;
			}
			return GetSubGroupForAction(action) != null;
		}

		private void RemoveExternalAssociations(IChannel channel)
		{
			foreach (IChannel subChannel in ((Channel)channel).Channels)
			{
				RemoveExternalAssociations(subChannel);
			}
			foreach (ICommunicationObject communicationObject in channel.Application.CommunicationObjects)
			{
				for (int i = communicationObject.Associations.Count - 1; i >= 0; i--)
				{
					IAssociation association = communicationObject.Associations.Item(i);
					if (!((Action)association.Action).InternalAddress)
					{
						communicationObject.Associations.Delete(association);
					}
				}
			}
		}
		#endregion

		#region Transfer to the host
		/// <summary>
		/// Action mode, closing with Yes: each link made in this session to an external action
		/// is made in the host too, from the first object of the host device whose size fits the
		/// action, unless the host already links that action.
		/// </summary>
		private void AddAssociationsPP40()
		{
			Utilities.WriteLine("Info MainForm_AddAssociationsPP40() NewAssociations.Values=" + NewAssociations.Values.Count.ToString());
			foreach (IAssociation association in NewAssociations.Values)
			{
				if (((Action)association.Action).InternalAddress)
				{
					continue;
				}
				IAction hostAction = GetActionFromPP40(association.Action.GroupAddress);
				if (hostAction == null || hostAction.Associations.Count > 0 || AddedAssociations.ContainsKey(hostAction.ItemID))
				{
					continue;
				}
				foreach (ICommunicationObject communicationObject in Device.Channels.Item(0).Application.CommunicationObjects)
				{
					if (communicationObject.Size == ((Action)association.Action).ObjectSize)
					{
						IAssociation hostAssociation;
						int index;
						communicationObject.Associations.AddNew(out hostAssociation, out index);
						hostAssociation.Action = hostAction;
						hostAssociation.CommunicationObject = communicationObject;
						hostAssociation.Send = association.Send;
						hostAssociation.GroupSpeaker = association.GroupSpeaker;
						communicationObject.Associations.Update(hostAssociation);
						AddedAssociations.Add(hostAction.ItemID, hostAssociation);
						break;
					}
				}
			}
			AddedAssociations.Clear();
		}

		/// <summary>
		/// Action mode, closing with No: the actions made in the host's rooms in this session are
		/// taken out again.
		/// </summary>
		private void RemoveActionenFromPP40()
		{
			Utilities.WriteLine("Info MainForm_RemoveActionenFromPP40() NewActions=" + addressCtrl.NewActions.Count.ToString());
			foreach (IAction action in new ArrayList(addressCtrl.NewActions.Values))
			{
				action.Room.Actions.Delete(action);
			}
			addressCtrl.NewActions.Clear();
		}

		/// <summary>
		/// Action mode, closing with No: the links removed in this session are removed from the
		/// host device as well, where no link to that address is left in the project.
		/// </summary>
		private void UpdateAssociationsFromPP40()
		{
			Hashtable removedAssociations = functionView.GridFunctionView.RemovedAssociations;
			Utilities.WriteLine("Info MainForm_UpdateAssociationsFromPP40() RemovedAssociations.Values=" + removedAssociations.Values.Count.ToString());
			foreach (IAssociation association in removedAssociations.Values)
			{
				if (((Action)association.Action).InternalAddress || association.Action.Associations.Count > 0)
				{
					continue;
				}
				foreach (ICommunicationObject communicationObject in Device.Channels.Item(0).Application.CommunicationObjects)
				{
					foreach (IAssociation hostAssociation in communicationObject.Associations)
					{
						if (hostAssociation.Action.GroupAddress == association.Action.GroupAddress)
						{
							communicationObject.Associations.Delete(hostAssociation);
							break;
						}
					}
				}
			}
			removedAssociations.Clear();
		}

		/// <summary>
		/// Group address mode, closing with Yes: the acknowledge flag of each link the host
		/// already has is set to what the project says, set where a link of the group's action is
		/// a group speaker, cleared otherwise. New links get theirs in AddAssociationsETS.
		/// </summary>
		private void ResetAssociationFlagsETS()
		{
			Utilities.WriteLine("Info MainForm_ResetAssociationFlagsETS()");
			PlugInEvents plugInEvents = new PlugInEvents(PlugInData.HostDispatch, PlugInData.PlugInVersion);
			IActions actions = InnerProject.Project.Domains[0].Rooms[0].Actions;
			for (int i = 0; i < PlugInData.Associations.Count; i++)
			{
				PlugInCommunication.ETS.Association hostAssociation = (PlugInCommunication.ETS.Association)PlugInData.Associations[i];
				bool groupSpeaker = false;
				foreach (IAction action in actions)
				{
					SubGroup subGroup = GetSubGroupForAction(action);
					if (subGroup != null && subGroup.id != null && subGroup.id.Equals(hostAssociation.lSubGroupId))
					{
						foreach (IAssociation association in action.Associations)
						{
							groupSpeaker |= association.GroupSpeaker;
						}
					}
				}
				if (groupSpeaker != hostAssociation.bAcknowledge)
				{
					plugInEvents.SetAcknowledgeFlag(hostAssociation.lDeviceCommObjectId, hostAssociation.lSubGroupId, groupSpeaker ? 1 : 0);
					hostAssociation.bAcknowledge = groupSpeaker;
				}
			}
		}
		#endregion

		#region Print
		/// <summary>
		/// The value of a parameter as the report prints it. A picture value is written to
		/// image&lt;n&gt;.bmp beside the program and given as "&lt;text&gt;_#File:&lt;path&gt;", which
		/// the page printer draws as the picture.
		/// </summary>
		private string GetParameterValueAsString(IParameter parameter)
		{
			Image image = null;
			switch (parameter.Type)
			{
				case ParamType.OPTION:
				case ParamType.LIST:
					IVariable_Enum enumeration = parameter.Variable as IVariable_Enum;
					if (enumeration != null)
					{
						for (int i = 0; i < enumeration.Option.Count; i++)
						{
							if (enumeration.Option[i].Key == parameter.Value)
							{
								return Convert.ToString(enumeration.Option[i].Value);
							}
						}
					}
					return parameter.Value.ToString();
				case ParamType.FLOAT:
					return parameter.FloatValue.ToString();
				case ParamType.STRING:
				case ParamType.TEXT010:
				case ParamType.TEXT020:
				case ParamType.TEXT200:
					return parameter.StringValue;
				case ParamType.TIME:
					// Times and timers read as the parameter grid shows them.
					ParameterTimeCell timeCell = new ParameterTimeCell();
					timeCell.Tag = parameter;
					timeCell.SetInternalValue(parameter.Value);
					return Convert.ToString(timeCell.Value);
				case ParamType.TIMER4:
				case ParamType.TIMER5:
				case ParamType.TIMER9:
					ParameterTimerCell timerCell = new ParameterTimerCell();
					timerCell.Tag = parameter;
					timerCell.SetInternalValue(parameter.Value);
					return Convert.ToString(timerCell.Value);
				case ParamType.BITMAP:
					Variable_Bitmap bitmaps = (Variable_Bitmap)parameter.Variable;
					int internalIndex = bitmaps.GetInternalIndex((int)parameter.Value);
					if (internalIndex >= 0)
					{
						image = (Image)bitmaps.ImageList[internalIndex];
					}
					break;
				case ParamType.USER_BITMAP:
					image = InnerProject.RCPUserBitmaps[(ushort)parameter.Value].PreviewImage;
					break;
				default:
					return parameter.Value.ToString();
			}
			if (image == null)
			{
				return parameter.Value.ToString();
			}
			string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			CountBmp++;
			string fileName = Path.Combine(appDir, "image" + CountBmp + ".bmp");
			using (Bitmap bitmap = new Bitmap(image))
			{
				bitmap.Save(fileName, ImageFormat.Bmp);
			}
			return parameter.Value + "_#File:" + fileName;
		}
		#endregion

		#region Win32
		private const uint GENERIC_READ = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;
		private const uint FILE_SHARE_READ = 0x00000001;
		private const uint FILE_SHARE_WRITE = 0x00000002;
		private const uint OPEN_EXISTING = 3;
		private const uint FSCTL_LOCK_VOLUME = 0x00090018;
		private const uint FSCTL_DISMOUNT_VOLUME = 0x00090020;

		[DllImport("user32.dll")]
		private static extern int LoadCursorFromFile(string fileName);
		[DllImport("user32.dll")]
		private static extern int SetCursor(int hCursor);
		[DllImport("kernel32.dll")]
		private static extern int GetDriveType(string rootPathName);
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, int inBufferSize, IntPtr outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);
		[DllImport("kernel32.dll")]
		private static extern bool CloseHandle(IntPtr handle);
		[DllImport("kernel32.dll")]
		private static extern int GetLastError();
		[DllImport("kernel32.dll")]
		private static extern void Sleep(long milliseconds);
		#endregion
	}
}
