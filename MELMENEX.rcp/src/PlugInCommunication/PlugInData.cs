/*
 * Acts as the COM object through which a host pushes project and device data into the main dialog,
 * and through which it opens and closes that dialog. The host calls the IPlugInData setters in
 * turn: version, window handle, language, addresses, group tree, communication objects, parameters
 * and blobs. These fill instance fields, lazily created lists and lookup maps keyed by lowercased
 * ids. Show starts an STA thread running MainFormThread, which reads the static Instance to build
 * MainForm, and waits for it when the dialog is modal. Image bytes come on demand from CreateImage
 * or GetChangedProjectImage, using the stored addresses and a code from GetCode. Close, Exit and
 * CreateNewIRCPEvents answer the host by posting window messages to the stored handle.
 */
using System;
using System.IO;
using System.Data.SqlTypes;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using Microsoft.Win32;
using System.Diagnostics;


using MELMENEX.pp.BLogic;
using MELMENEX.pp.Utilities;
using Utilities = MELMENEX.pp.Utilities;
using Association = MELMENEX.rcp.PlugInCommunication.ETS.Association;
using Application = System.Windows.Forms.Application;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.PlugInCommunication.PP;
using MELMENEX.rcp.RCPEnums;

using MELMENEX.rcp.RCPData.RCPImage;


namespace MELMENEX.rcp.PlugInCommunication
{
	/// <summary>
	/// The PlugIn object.
	/// Must have public class modifier if Marshal.GetIDispatchForObject is to be called
	/// </summary>
	[Guid("80CCA60B-0080-4b41-B85F-350A13683BB4")]
	[ProgId("Rcp.PlugInData")]
	[ClassInterface(ClassInterfaceType.None)]
	public class PlugInData : IPlugInData, IClassFactory
	{
		/// <summary>
		/// Static form shared between the dialog thread that creates it and COM calls such as
		/// ApplicationHandle that read it; it is null before Show and after a cancelled close.
		/// </summary>
		public static MainForm rcp;
		/// <summary>
		/// Window message ids posted to ptrHwnd: the first by CreateNewIRCPEvents to ask the host
		/// for a new dispatch object, the second by Close.
		/// </summary>
		private const int	 RCP_REQUEST	= 32880;
		private const int	 RCP_CLOSED		= 32896;

		/// <summary>
		/// First ';'-separated part of the string given to SetPlugInVersion; it is also passed to
		/// image creation and compared in SetHostWndHandle.
		/// </summary>
		private string plugInVersion;

		/// <summary>
		/// Host dispatch object from SetHost; CreateNewIRCPEvents nulls it for a while and the
		/// HostDispatch getter waits for it to be set again.
		/// </summary>
		private object hostDispatch;
		/// <summary>
		/// Host window handle that Close and CreateNewIRCPEvents post to, set by SetHostWndHandle.
		/// </summary>
		private IntPtr ptrHwnd;

		private string artNumber;
		private string roomName;
		private string deviceAddress;
		private int physAddress;

		private string projectName;
		private int m_lGroupAddressLevel;
		private int languageID;

		/// <summary>
		/// True until SetNotModal runs; Show joins the dialog thread only while this is true.
		/// </summary>
		private bool bModalDialog = true;
		private string ets2CurrentPath;

		private int domainAddress;

		/// <summary>
		/// Lazily created lists: each getter below makes an empty list on first read, so callers
		/// never get null.
		/// </summary>
		private ArrayList mainGroups;
		private ArrayList middleGroups;
		private ArrayList subGroups;
		private ArrayList deviceObjects;
		private ArrayList associations;
		private ArrayList deviceParameters;

		private MediumType mediumType;
		/// <summary>
		/// Staging lists for the host's bottom-up tree calls. SetSubGroups fills tempSubGroups,
		/// SetMiddleGroup moves those into a new middle group and fills tempMiddleGroups, and
		/// SetMainGroup moves those in. SetGuids fills tempGuids for the next SetRooms or
		/// SetFunctions.
		/// </summary>
		protected internal ArrayList tempMiddleGroups = new ArrayList();
		protected internal ArrayList tempSubGroups = new ArrayList();
		protected internal ArrayList tempGuids = new ArrayList ();

		/// <summary>
		/// Lookup maps keyed by lowercased id strings; Release sets all of them to null and the
		/// getters below recreate empty ones.
		/// </summary>
		private Hashtable subIndexMap;
		private Hashtable subNameMap;
		private Hashtable assMap;
		private Hashtable assSendMap;
		private Hashtable assAcknowledgeMap;
		private Hashtable subTypeMap;

		/// <summary>
		/// Filled by SetDeviceBlobData or SetDeviceBlobBytes; outerDeviceBlob is the source that
		/// SetOuterDeviceBlob deserializes into ppDevice.
		/// </summary>
		private SqlBinary deviceBlobData;
		private SqlBinary outerDeviceBlob;
		public string installationPlace;
		/// <summary>
		/// Order-number to code table, filled on first read of MappingToCode.
		/// </summary>
		Hashtable _mappingToCode = new Hashtable();
		private RoomView roomView;

        private ArrayList actions;
        private ArrayList rooms;
        private ArrayList functions;

        private object ppDevice;

        /// <summary>
        /// Last image built by CreateImage or GetChangedProjectImage; imageBufferSize follows its
        /// length after each successful build.
        /// </summary>
        protected internal byte[] imageBuffer;
		protected internal int imageBufferSize;

        /// <summary>
        /// Project object handed in by GetChangedProjectImage and passed on to image creation.
        /// </summary>
        public object oInnerProject;




		/// <summary>
		/// Set by every constructor call, so Instance refers to the most recently built object;
		/// Exit and the cancel path of MainFormThread set it back to null.
		/// </summary>
		private static PlugInData plugInInstance = null;
		private static Guid PlugInGuid = new Guid("80CCA60B-0080-4b41-B85F-350A13683BB4");

		public PlugInData()
		{
			plugInInstance = this;
		}

		public static PlugInData Instance
		{
			get { return plugInInstance; }
		}

		public string PlugInVersion
		{
			get { return plugInVersion; }
		}

		public object HostDispatch
		{
			// Polls once a second, up to 60 times, while the field is null, blocking the calling
			// thread for up to about a minute; it returns null if the host has still not called
			// SetHost by then.
			get 
            {
				// Wait up to 60 seconds for ETS to return the instance!
				for (int i = 0; hostDispatch == null && i < 60; i++)
				{
					Thread.Sleep(1000);
					Utilities.Utilities.WriteLine(String.Format("Create new Interface again: Waiting... ({0}sec)", i));
				}

				return this.hostDispatch;
			}
		}

		public string ArtNumber
		{
			get { return artNumber; }
		}

		public string RoomName
		{
			get { return roomName; }
		}

		public string DeviceAddress
		{
			get { return deviceAddress; }
		}

		public int PhysAddress
		{
			get { return physAddress; }
			set { physAddress = value; }
		}


		public string ProjectName
		{
			get { return projectName; }
		}

		public int HostGroupAddressLevel
		{
			get { return m_lGroupAddressLevel; }
		}

		public int LanguageID
		{
			get { return languageID; }
		}

		public string Ets2CurrentPath
		{
			get { return ets2CurrentPath; }
		}

		public int DomainAddress
		{
			get { return domainAddress; }
		}

		public ArrayList MainGroups
		{
			get
			{
				if (mainGroups == null)
				{
					mainGroups = new ArrayList();
				}
				return mainGroups; 
			}
		}

		public ArrayList MiddleGroups
		{
			get
			{
				if (middleGroups == null)
				{
					middleGroups = new ArrayList();
				}
				return middleGroups; 
			}
		}


		public ArrayList SubGroups
		{
			get 
			{
				if (subGroups == null)
				{
					subGroups = new ArrayList();
				}
				return subGroups; 
			}
		}

		public ArrayList DeviceObjects
		{
			get 
			{ 
				if (deviceObjects == null)
				{
					deviceObjects = new ArrayList();
				}
				return deviceObjects; 
			}
		}

		public ArrayList Associations
		{
			get 
			{
				if (associations == null)
				{
					associations = new ArrayList();
				}
				return associations;
			}
		}

		public ArrayList DeviceParameters
		{
			get
			{ 
				if (deviceParameters == null)
				{
					deviceParameters = new ArrayList();
				}
				return deviceParameters;
			}
		}

		public RoomView RoomView
		{
			get { return roomView; }
		}

        public ArrayList Actions
        {
            get
            {
                if (actions == null)
                {
                    actions = new ArrayList();
                }
                return actions;
            }
        }
        public ArrayList Rooms
        {
            get
            {
                if (rooms == null)
                {
                    rooms = new ArrayList();
                }
                return rooms;
            }
        }
        public ArrayList Functions
        {
            get
            {
                if (functions == null)
                {
                    functions = new ArrayList();
                }
                return functions;
            }
        }


		public SqlBinary BlobData
		{
			get { return deviceBlobData; }
			set { deviceBlobData = value; }
		}

		public SqlBinary OuterDeviceBlob
		{
			get { return outerDeviceBlob; }
			set { outerDeviceBlob = value; }
		}

		public object Device
		{
			get { return ppDevice; }
		}

		public MediumType MediumType
		{
			get { return mediumType; }
		}

		/// <summary>
		/// The setters also create these maps directly; the getters cover reads made before any
		/// setter ran or after Release.
		/// </summary>
		public Hashtable SubIndexMap
		{
			get
			{
				if (subIndexMap == null)
				{
					subIndexMap = new Hashtable();
				}
				return subIndexMap; 
			}
		}

		public Hashtable SubNameMap
		{
			get
			{
				if (subNameMap == null) 
				{
					subNameMap = new Hashtable();
				}
				return subNameMap;
			}
		}

		public Hashtable AssMap
		{
			get
			{
				if (assMap == null)
				{
					assMap = new Hashtable();
				}
				return assMap;
			}
		}

		public Hashtable AssSendMap
		{
			get
			{
				if (assSendMap == null)
				{
					assSendMap = new Hashtable();
				}
				return assSendMap;
			}
		}

		public Hashtable AssAcknowledgeMap
		{
			get
			{
				if (assAcknowledgeMap == null)
				{
					assAcknowledgeMap = new Hashtable();
				}
				return assAcknowledgeMap;
			}	
		}

		public Hashtable SubTypeMap
		{
			get
			{
				if(subTypeMap == null)
				{
					subTypeMap = new Hashtable();
				}
				return subTypeMap;
			}
		}

		public byte[] ImageBuffer
		{
			get 
			{
				// Each read rebuilds the whole image through CreateImage and throws away the info
				// object it produces, so repeated reads repeat the full build.
				object dummy;
				CreateImage(out dummy);
				return imageBuffer;
			}
		}

		#region IClassFactory Members

		/// <summary>
		/// Implementation of IClassFactory.CreateInstance.  This is an undocumented
		/// object so is not made public.  Returns an IDispatch pointer to the new
		/// object.
		/// </summary>
		/// <param name="pUnkOuter"></param>
		/// <param name="riid"></param>
		/// <returns></returns>
		IntPtr IClassFactory.CreateInstance(System.IntPtr pUnkOuter, ref Guid riid)
		{
			// Both creation methods ignore the outer unknown and the requested interface id and
			// return an IDispatch pointer for this same object, not for a new instance.
			return Marshal.GetIDispatchForObject(this);
		}

		/// <summary>
		/// Implementation of IClassFactory.RemoteCreateInstance.
		/// </summary>
		/// <param name="riid"></param>
		/// <returns></returns>
		IntPtr IClassFactory.RemoteCreateInstance(ref Guid riid)
		{
			return Marshal.GetIDispatchForObject(this);
		}

		/// <summary>
		/// Locks the server into memory - does nothing
		/// </summary>
		/// <param name="fLock"></param>
		void IClassFactory.LockServer([MarshalAs(UnmanagedType.Bool)] bool fLock)
		{
		}

		/// <summary>
		/// Locks the server into memory - does nothing
		/// </summary>
		/// <param name="fLock"></param>
		void IClassFactory.RemoteLockServer([MarshalAs(UnmanagedType.Bool)] bool fLock)
		{
		}

		#endregion

		#region COM Registration Functions
		/// <summary>
		/// Needs write access to HKEY_LOCAL_MACHINE. The CLSID key is named from PlugInGuid, which
		/// matches the class's Guid attribute. It gets an AppID value equal to that CLSID and a
		/// LocalServer32 subkey whose default value is this assembly's path.
		/// </summary>
		[ComRegisterFunction]
		public static void COMRegister(Type t)
		{
			// Get server location of server
			string sPath = Assembly.GetExecutingAssembly().Location;
			// Guid.ToString gives lowercase digits without braces, so the key name becomes
			// "{80cca60b-0080-4b41-b85f-350a13683bb4}".
			string guid = "{" + PlugInGuid.ToString()
				+ "}";
			// Open HKEY_CLASSES_ROOT\CLSID
			using (Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes", true))
			using (Microsoft.Win32.RegistryKey ckey = root.CreateSubKey(@"CLSID\" + guid))
			{
				ckey.SetValue("AppID", guid);
				using (Microsoft.Win32.RegistryKey skey = ckey.CreateSubKey("LocalServer32"))
				{
					skey.SetValue("", sPath);             
				}
				root.Close();
			}
		}

		#endregion

		/// <summary>
		/// Body of the dialog thread started by Show. It reads everything from the static instance,
		/// so the host's setters must have run before Show. It sets the culture, builds the title
		/// and hides the host window before the modal dialog runs. If any step throws, the form is
		/// disposed and the same sequence runs once more; an exception in that retry leaves the
		/// thread.
		/// </summary>
		public static void MainFormThread()
		{
            DialogResult result = DialogResult.None;
            try
            {

                // CultureInfo takes a locale id here; after SetLanguageId it is 1031 or 1033. The
                // thread's UI culture selects which localized resources the form loads.
                CultureInfo ci = new CultureInfo(plugInInstance.LanguageID);
                System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

                rcp = new MainForm();
                // Example: "6136/30M", "" and "1.1.5" give "6136/30M//1.1.5", which Replace turns
                // into "6136/30M/1.1.5".
                rcp.Text = (plugInInstance.ArtNumber + "/" + plugInInstance.RoomName + "/" + plugInInstance.DeviceAddress).Replace("//", "/");
                rcp.PlugInData = plugInInstance;

                PlugInEvents _plugInEvents = new PlugInEvents(plugInInstance.HostDispatch, plugInInstance.PlugInVersion);
                _plugInEvents.HideHostWindow();

                // Blocks this thread until the dialog closes; the result decides below whether the
                // plug-in is torn down.
                result = rcp.ShowDialog();

                // Sanduhr setzen
                String strWindowsDir;
                int iCursor;
                // Keeps the prefix up to the second backslash: "C:\Windows\System32" has
                // backslashes at 2 and 10, so the prefix is "C:\Windows\" and the cursor file is
                // looked up in its Cursors folder.
                strWindowsDir = Environment.SystemDirectory.ToString();
                int j = strWindowsDir.IndexOf("\\", 0);
                j = strWindowsDir.IndexOf("\\", j + 1);
                strWindowsDir = strWindowsDir.Substring(0, j + 1);
                // set waiting cursor
                iCursor = LoadCursorFromFile(strWindowsDir + "Cursors\\hourgla3.ani");
                // LoadCursorFromFile returns 0 when the file can't be loaded, so the standard wait
                // cursor is used instead.
                if (iCursor != 0)
                    SetCursor(iCursor);
                else
                    Cursor.Current = Cursors.WaitCursor;

            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);

                // Drops the failed form before building a fresh one with the same steps as the try
                // block.
                if (rcp != null)
                    rcp.Dispose();
                rcp = new MainForm();
                rcp.Text = (plugInInstance.ArtNumber + "/" + plugInInstance.RoomName + "/" + plugInInstance.DeviceAddress).Replace("//", "/");
                rcp.PlugInData = plugInInstance;

                PlugInEvents _plugInEvents = new PlugInEvents(plugInInstance.HostDispatch, plugInInstance.PlugInVersion);
                _plugInEvents.HideHostWindow();

                result = rcp.ShowDialog();

                // Sanduhr setzen
                String strWindowsDir;
                int iCursor;
                strWindowsDir = Environment.SystemDirectory.ToString();
                int j = strWindowsDir.IndexOf("\\", 0);
                j = strWindowsDir.IndexOf("\\", j + 1);
                strWindowsDir = strWindowsDir.Substring(0, j + 1);
                // set waiting cursor
                iCursor = LoadCursorFromFile(strWindowsDir + "Cursors\\hourgla3.ani");
                if (iCursor != 0)
                    SetCursor(iCursor);
                else
                    Cursor.Current = Cursors.WaitCursor;
            }

			// Beim normalen Close und nicht beim CloseAndSave  
			if (result == DialogResult.Cancel) 
			{
				// Any other dialog result skips this block and leaves the static form, instance
				// and thread fields set.
				Utilities.Utilities.WriteLine("Info PlugInData_Close(): Exit RCP Application]");
				// Close posts to ptrHwnd, so it must run before the instance reference is dropped.
				// Release only clears the lookup maps.
				// After the host's Exit the instance is gone, and Exit has already done both.
				if (plugInInstance != null)
				{
					plugInInstance.Release();
					plugInInstance.Close();
				}
				plugInInstance = null;

				rcp.Dispose();
				rcp = null;
                // The about box lives in a static field of MainForm, so disposing the form does
                // not close it; it is closed here separately.
                if (MainForm.dlgAbBox != null)
                {
                    MainForm.dlgAbBox.Close();
                }
 
                // Clears the static thread reference that Show set, as Exit also does.
                mainFormThread = null;
			}
		}

		/// <summary>
		/// Finds the database code in three steps. First the uppercased article number is looked up
		/// in MappingToCode. Failing that, the first device parameter named "rcpdatabase", in any
		/// letter case, supplies the value. Otherwise 4 is returned. Example: article
		/// "6136/100m-500" uppercases to "6136/100M-500" and yields 2.
		/// </summary>
		public int GetCode()
		{
			if (MappingToCode.ContainsKey(ArtNumber.ToUpper()))
			{
				Utilities.Utilities.WriteLine("Info: Mapping DatabaseCode from OrderNumber");
				int nr = (int)MappingToCode[ArtNumber.ToUpper()];
				Utilities.Utilities.WriteLine(String.Format("Info OrderNumber '{0}' ==> DatabaseCode: {1}", ArtNumber.ToUpper(), nr));
				return nr;
			}
			else
			{
				foreach (Parameter param in DeviceParameters)
				{
					if(param.Name.ToLower().Equals("rcpdatabase"))
					{
						// Convert.ToInt16 takes the stored value, which is a string, double or int
						// from the parameter setters: "12" and 12.0 both give 12 and null gives 0.
						// A value that is not numeric or lies outside the short range throws.
						int paramValue = Convert.ToInt16(param.Value);
						Utilities.Utilities.WriteLine(String.Format("Info PlugInData_GetCode from parameter: {0}", paramValue)); 
						return paramValue;
					}
				}
			}
			Utilities.Utilities.WriteLine("Warning PlugInData_GetCode(): the rcpdatabase was not found");
			return 4;
		}

		/// <summary>
		/// Builds a full image. A fresh image object gets the host version and the communication
		/// data: fixed values plus the physical address, the domain address and GetCode. The
		/// builder then returns the bytes, and the info object comes back through the out
		/// parameter. The short casts keep the low 16 bits, so 4353 passes unchanged while 65535
		/// becomes -1.
		/// </summary>
		private void CreateImage(out object rcpImageinfo)
		{
			RCPData.RCPImage.RCPImage FImage = new RCPData.RCPImage.RCPImage();

			FImage.SetHost(this.PlugInVersion);
			FImage.SetImagCommData(7,0,6064,0,(short)this.physAddress,(short)this.DomainAddress,0,
				this.GetCode());
			

            // ETS-specific call in case of RCPImage ETS ... supplying also the device configuration
            this.imageBuffer = FImage.CreateImageETS(this.PlugInVersion, this.oInnerProject, out  rcpImageinfo);
			this.imageBufferSize = imageBuffer.Length;
		}

		/// <summary>
		/// Stores the project object, then rebuilds the whole image when iDevice is -1 or no image
		/// exists yet. Otherwise it passes the existing buffer and iDevice to the incremental
		/// builder overload and replaces the buffer with its result.
		/// </summary>
		public byte[] GetChangedProjectImage(object innerProject, int iDevice, out object rcpImageinfo)
		{
            this.oInnerProject = innerProject;

            Utilities.Utilities.WriteLine(String.Format("Info PlugInData_GetChangedProjectImage(): iDevice={0}", iDevice.ToString()));
			if (iDevice == -1 || imageBuffer == null)
			{
				CreateImage(out rcpImageinfo);
				return imageBuffer;
			}

			RCPData.RCPImage.RCPImage FImage = new RCPData.RCPImage.RCPImage();

			FImage.SetHost(plugInVersion);
			FImage.SetImagCommData(7,0,6064,0,(short)this.physAddress,(short)this.DomainAddress,0,
				this.GetCode());

            // ETS-specific call in case of RCPImage ETS ... supplying also the device configuration
            rcpImageinfo = null;
            imageBuffer = FImage.CreateImageETS(this.PlugInVersion, this.oInnerProject,  iDevice, imageBuffer, ref rcpImageinfo);

			// A null result also leaves imageBuffer null, so the next call takes the full-rebuild
			// path; imageBufferSize keeps its earlier value here.
			if(imageBuffer == null)
			{
				return null;
			}
			imageBufferSize = imageBuffer.Length;
			return imageBuffer;
		}

		/// <summary>
		/// Drops only the six lookup maps; the lists of groups, objects, associations, parameters,
		/// rooms and functions keep their contents.
		/// </summary>
		public void Release()
		{
			subIndexMap = null;
			subNameMap = null;
			assMap = null;
			assSendMap = null;
			assAcknowledgeMap = null;
			subTypeMap = null;
		}

		public void CreateNewIRCPEvents()
		{
			// The field is cleared before the message is posted, so HostDispatch waits for the
			// host to call SetHost again. If the post fails the host's dispatch is kept.
			object oldHostDispatch = hostDispatch;
			hostDispatch = null;
			// PostMessage returns false when the message can't be queued, for example for a handle
			// that is not a valid window.
			bool postmessage = PostMessage(ptrHwnd,RCP_REQUEST,IntPtr.Zero,IntPtr.Zero);
			if(!postmessage)
			{
				hostDispatch = oldHostDispatch;
				Utilities.Utilities.WriteLine("PostMessage to Plugin Error: maybe old plugin version(vdx or rcppp)");
				return;
			}
			Utilities.Utilities.WriteLine("IRcpEvents will be created again!");
		}

		/// <summary>
		/// PostMessage queues the message and returns without waiting for the host to handle it;
		/// its result is not checked here.
		/// </summary>
		public void Close()
		{
			PostMessage(ptrHwnd,RCP_CLOSED,IntPtr.Zero,IntPtr.Zero);
		}

		[DllImport("user32.dll")]
		public static extern int SetCursor(int hCursor);
		[DllImport("user32.dll")]
		public static extern int LoadCursorFromFile(string file);

		[DllImport("user32.dll",CharSet = CharSet.Auto)]
		public static extern Boolean PostMessage(IntPtr hwnd,int wMsg,IntPtr wParam,IntPtr lParam);

		[DllImport("user32.dll",CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd,  int Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll",CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string sClassName,string sWindowName);

		/// <summary>
		/// Thread created by Show to run MainFormThread; Exit and the cancel path clear it.
		/// </summary>
		public static Thread mainFormThread;

		/// <summary>
		/// Kept off the COM interface by ComVisible(false). Filling only while the table is empty
		/// stops Hashtable.Add from throwing on repeated reads. Keys are uppercase order numbers,
		/// and a "-500" suffix shares the code of the base number: "6136/30M-500" and "6136/30M"
		/// both give 1.
		/// </summary>
		[ComVisible(false)]
		public Hashtable MappingToCode
		{
			get
			{
			if(_mappingToCode.Count == 0)
			{
				_mappingToCode.Add("6136/30M",1);
				_mappingToCode.Add("6136/100M",2);
				_mappingToCode.Add("6136/100C",3);
				_mappingToCode.Add("6136/30M-500",1);
				_mappingToCode.Add("6136/100M-500",2);
				_mappingToCode.Add("6136/100C-500",3);
				//ME-Katalog
				_mappingToCode.Add("GJB000 6136 A0123",3); //Touch
				_mappingToCode.Add("GJB000 6136 A0121",3); //Touch
				_mappingToCode.Add("GJB000 6136 A0119",3); //Touch
		
				_mappingToCode.Add("6936/30M",4);
				_mappingToCode.Add("6936/100M",5);
				_mappingToCode.Add("6936/100C",6);
				_mappingToCode.Add("6136/30M-101",7);
				_mappingToCode.Add("6136/100M-101",8);
				_mappingToCode.Add("6136/100C-101",9);
				_mappingToCode.Add("6936/30M-101",10);
				_mappingToCode.Add("6936/100M-101",11);
				_mappingToCode.Add("6936/100C-101",12);
				_mappingToCode.Add("6136/30M-101-500",7);
				_mappingToCode.Add("6136/100M-101-500",8);
				_mappingToCode.Add("6136/100C-101-500",9);
				//ME-Katalog
				_mappingToCode.Add("GJB000 6136 A0132",7); //Touch
				_mappingToCode.Add("GJB000 6136 A0134",8); //Touch
				_mappingToCode.Add("GJB000 6136 A0136",9); //Touch
			}
				return _mappingToCode;
			}
		}

		#region IPlugInData Members
		/// <summary>
		/// Splits on ';'. "X;0/31" stores "X" and sets the static extend flag on GroupAddress,
		/// while a string without ';' is stored whole and leaves the flag alone. The log file named
		/// after Utilities.ProjectName in the assembly's folder is then deleted. The OS, the
		/// location and the file version as major.minor.build are logged.
		/// </summary>
		void IPlugInData.SetPlugInVersion(string version)
		{
			String plug = version;
			String[] _parts = plug.Split(';');

			plugInVersion = _parts[0];
			if(_parts.Length > 1 && _parts[1].Equals("0/31"))
			{
				MELMENEX.rcp.Controls.GroupAddress.ETS4MainExtend = true;
			}
			//Delete the last log-file
			string rcploacation = Assembly.GetExecutingAssembly().Location;
			// Example: location "C:\App\rcp.exe" gives "C:\App\" plus the project name and ".log".
			string logPath = rcploacation.Substring(0, rcploacation.LastIndexOf(System.IO.Path.DirectorySeparatorChar)) + "\\" + Utilities.Utilities.ProjectName + ".log";
			if (File.Exists(logPath))
				try
				{
					// Any delete failure is swallowed so the rest of the setup still runs.
					File.Delete(logPath);
				}
				catch{}

			Utilities.Utilities.WriteLine(String.Format("[OperatingSystem Version: {0}]", System.Environment.OSVersion.ToString() ));
			Utilities.Utilities.WriteLine(String.Format("[RCP Location: {0}]", rcploacation));
			
			FileVersionInfo info = FileVersionInfo.GetVersionInfo(rcploacation);
			string rcpVersion = info.FileMajorPart.ToString()+"."+
								info.FileMinorPart.ToString()+"."+
								info.FileBuildPart.ToString();
			Utilities.Utilities.WriteLine(String.Format("[RCP Version ({0})]: {1}", version, rcpVersion));
		}

		/// <summary>
		/// This is also how a CreateNewIRCPEvents request is answered: the HostDispatch getter
		/// stops waiting once this sets the field.
		/// </summary>
		void IPlugInData.SetHost(object host)
		{
			this.hostDispatch = host;
		}

		void IPlugInData.SetArtNumber(string number)
		{
			this.artNumber = number;
		}

		void IPlugInData.SetRoomName(string name)
		{
			this.roomName = name;
		}

		void IPlugInData.SetDeviceAddress(string physicalAddress)
		{
			this.deviceAddress = physicalAddress;
		}

		/// <summary>
		/// Runs MainFormThread on a new single-threaded apartment thread, which Windows Forms
		/// dialogs need. In the default modal mode the host's call blocks until the dialog thread
		/// ends; after SetNotModal it returns at once. Thread state and interrupt errors are shown
		/// in a message box and logged.
		/// </summary>
		void IPlugInData.Show()
		{
            mainFormThread = new System.Threading.Thread(new System.Threading.ThreadStart(PlugInData.MainFormThread));
			
			try
			{
				mainFormThread.SetApartmentState(ApartmentState.STA);
				mainFormThread.Start();
				if (this.bModalDialog)
				{
					mainFormThread.Join();
				}
			}
			catch (System.Threading.ThreadStateException eX)
			{
				MessageBox.Show(eX.Message.ToString());
				Utilities.Utilities.WriteLine("Error PlugInData_Show():" + eX.Message);
			}
			catch (System.Threading.ThreadInterruptedException eX)
			{
				MessageBox.Show(eX.Message.ToString());
				Utilities.Utilities.WriteLine("Error PlugInData_Show():" + eX.Message);
			}
		}

		int IPlugInData.ApplicationHandle
		{
			get 
            {
                // Returns 0 before the form exists and after the cancel path has cleared it.
                if (rcp == null) { return 0; }
				return rcp.Handle.ToInt32(); 
			}
		}

		void IPlugInData.SetProjectName(string name)
		{
			this.projectName = name;
		}

		void IPlugInData.SetGroupAddressLevel(int addressLevel)
		{
			this.m_lGroupAddressLevel = addressLevel;
			Utilities.Utilities.WriteLine(String.Format("Info PlugInData_SetGroupAddressLevel(): GroupAddressLevel={0}", addressLevel));
		}

		void IPlugInData.SetDatabasePath(string database)
		{
		}

		/// <summary>
		/// 1031 and 1033 are kept. Every other id becomes 1033, including 1032, which falls through
		/// into default. Example: 1036 gives 1033.
		/// </summary>
		void IPlugInData.SetLanguageId(int languageId)
		{
			switch(languageId)
			{
				case 1031:  //German
					this.languageID = languageId;
					break;
				case 1032:  //Greek
				default:
					this.languageID = 1033;//English
					break;
				case 1033:  //English
					this.languageID = languageId;
					break;
			}
			Utilities.Utilities.WriteLine(String.Format("Info PlugInData_SetLanguageId(): LanguageID={0}]", languageID));
		}

		/// <summary>
		/// Also writable later through the PhysAddress property; CreateImage uses this value as the
		/// physical address.
		/// </summary>
		void IPlugInData.SetPhysAddress(int deviceAddress)
		{
			this.physAddress = deviceAddress;
			Utilities.Utilities.WriteLine(String.Format("Info PlugInData_SetPhysAddress(): {0}]", physAddress));
		}

		void IPlugInData.SetDomainAddress(int domainaddress)
		{
			domainAddress = domainaddress;
		}

		/// <summary>
		/// Tears down from the host side: clears the maps, drops the static instance, posts the
		/// close message, clears the thread field and ends the message loops with Application.Exit.
		/// Close still works after the instance is nulled because it runs on this object.
		/// </summary>
		void IPlugInData.Exit()
		{
			Utilities.Utilities.WriteLine("Info PlugInData_Exit()");

			Release();

			plugInInstance = null;

			Close();

			mainFormThread = null;

			Application.Exit();
		}

		/// <summary>
		/// Must follow SetPlugInVersion, since the stored version is compared here and CompareTo
		/// can't be called on null. For one version string, the given handle is replaced by a
		/// window looked up by class and title. FindWindow returns IntPtr.Zero when no such window
		/// exists.
		/// </summary>
		void IPlugInData.SetHostWndHandle(int wHwnd)
		{
			this.ptrHwnd = new IntPtr(wHwnd);
            if (PlugInVersion.CompareTo("ETS2V13") == 0)
			{
				ptrHwnd = FindWindow("RCPCommunication","WithETS2V13");
			}
			Utilities.Utilities.WriteLine(("Info PlugInData_SetHostWndHandle("
				+wHwnd.ToString()
				+")"
				));
		}

		/// <summary>
		/// Makes Show return right after starting the dialog thread instead of joining it.
		/// </summary>
		void IPlugInData.SetNotModal()
		{
			bModalDialog = false;
			Utilities.Utilities.WriteLine("Info PlugInData_SetNotModal()");
		}

		/// <summary>
		/// Closes one main group: it takes every middle group staged since the last SetMainGroup,
		/// then empties the staging list. So the host sends a main group's middle groups first. For
		/// example, two SetMiddleGroup calls followed by SetMainGroup put both middle groups into
		/// that main group.
		/// </summary>
		void IPlugInData.SetMainGroup(int id, short groupAddress, string mainGroupName, string mainGroupDescription, bool passThrough)
		{
			MainGroup mainGroup = new MainGroup();
			mainGroup.id = id;
			mainGroup.address = groupAddress;
			mainGroup.name = (mainGroupName == null) ? "" : mainGroupName;
			mainGroup.description = mainGroupDescription;
			mainGroup.passThrough = passThrough;
			mainGroup.middleGroups = new ArrayList();
			foreach (MiddleGroup mdg in tempMiddleGroups)
			{
				mainGroup.middleGroups.Add(mdg);
			}
			this.MainGroups.Add(mainGroup);
			tempMiddleGroups.Clear();
		}

		/// <summary>
		/// Takes every subgroup staged by SetSubGroups or SetSubGroups3 since the last
		/// SetMiddleGroup, and stages the new middle group for the next SetMainGroup. A null name
		/// becomes an empty string here and in the other setters.
		/// </summary>
		void IPlugInData.SetMiddleGroup(int mainGroupId, int id, short groupAddress, string middleGroupName, string middleGroupDescription,  bool passThrough)
		{
			MiddleGroup middleGroup = new MiddleGroup();
			middleGroup.id = id;
			middleGroup.mainGroupId = mainGroupId;
			middleGroup.address = groupAddress;
			middleGroup.name = (middleGroupName == null) ? "" : middleGroupName;
			middleGroup.description = middleGroupDescription;
			middleGroup.passThrough = passThrough;
			middleGroup.subGroups = new ArrayList();
			foreach (SubGroup sbg in tempSubGroups)
			{
				middleGroup.subGroups.Add(sbg);
			}
			tempMiddleGroups.Add(middleGroup);
			tempSubGroups.Clear();
		}

		/// <summary>
		/// Fills the flat MiddleGroups list, not the staging list, so these groups are not attached
		/// to any main group. All arrays are indexed up to the length of mainGroupId and must be at
		/// least that long.
		/// </summary>
		void IPlugInData.SetMiddleGroups(int[] mainGroupId, int[] id, int[] address, string[] name, string[] description, bool[] passThrough)
		{
			for (int i = 0; i < mainGroupId.Length; i++)
			{
				MiddleGroup mdGroup = new MiddleGroup();
				mdGroup.id = id[i];
				mdGroup.mainGroupId = mainGroupId[i];
				mdGroup.address = address[i];
				mdGroup.name = (name[i] == null) ? "" : name[i];
				mdGroup.description = description[i];
				mdGroup.passThrough = passThrough[i];
				MiddleGroups.Add(mdGroup);
			}
		}

		/// <summary>
		/// Each subgroup is staged for the next SetMiddleGroup and indexed by its id as lowercase
		/// text: subIndexMap gets the group address and subNameMap the name. HasAssociations is
		/// false only for type -1, and the type also serves as the object size. Hashtable.Add
		/// throws on a key already present, so a repeated id stops the loop and keeps the earlier
		/// entries.
		/// </summary>
		void IPlugInData.SetSubGroups(int[] middleGroupId, int[] id, int[] address, string[] name, string[] description, short[] type, bool[] passThrough, bool[] central, int[] groupaddress, bool[] linkToExternal)
		{
			if (subIndexMap == null)
			{
				subIndexMap = new Hashtable();
			}
			if (subNameMap == null)
			{
				subNameMap = new Hashtable();
			}
			Utilities.Utilities.WriteLine("Info PlugInData_SetSubGroup():");

			for(int i = 0; i < middleGroupId.Length; i++)
			{
				SubGroup subGroup = new SubGroup();
				subGroup.id = id[i];
				subGroup.middleGroupId = middleGroupId[i];
				subGroup.address = address[i];
				subGroup.name = (name[i] == null) ? "" : name[i];
				subGroup.description = description[i];
				subGroup.type = type[i];
				subGroup.HasAssociations = (subGroup.type != -1);
				subGroup.passThrough = passThrough[i];
				subGroup.central = central[i];
				subGroup.groupAddress = groupaddress[i];
				subGroup.objectSize = type[i];
				subGroup.linkToExternalObject = linkToExternal[i];
				
				//only to hold the type of the clild subgroup
				tempSubGroups.Add(subGroup);

				subIndexMap.Add(((int)subGroup.id).ToString().ToLower(), 
					subGroup.groupAddress);
				subNameMap.Add(((int)subGroup.id).ToString().ToLower(), 
					subGroup.name);
				Utilities.Utilities.WriteLine(
					String.Format("subGroup.id={0}; subGroup.address={1}; type={2}.", 
					((int)subGroup.id).ToString(),
					subGroup.groupAddress.ToString(),
					subGroup.type.ToString()));
			}
		}

		/// <summary>
		/// Same as SetSubGroups but with text ids. Keys are lowercased, so "AbC" and "abc" collide,
		/// and an integer id 42 from SetSubGroups shares the key "42" with a text id "42".
		/// </summary>
		void IPlugInData.SetSubGroups3(int[] middleGroupId, string[] id, int[] address, string[] name, string[] description, short[] type, bool[] passThrough, bool[] central, int[] groupaddress, bool[] linkToExternal)
		{
			if (subIndexMap == null)
			{
				subIndexMap = new Hashtable();
			}
			if (subNameMap == null)
			{
				subNameMap = new Hashtable();
			}
			Utilities.Utilities.WriteLine("Info PlugInData_SetSubGroup():");

			for(int i = 0; i < middleGroupId.Length; i++)
			{
				SubGroup subGroup = new SubGroup();
				subGroup.id = id[i];
				subGroup.middleGroupId = middleGroupId[i];
				subGroup.address = address[i];
				subGroup.name = (name[i] == null) ? "" : name[i];
				subGroup.description = description[i];
				subGroup.type = type[i];
				subGroup.HasAssociations = (subGroup.type != -1);
				subGroup.passThrough = passThrough[i];
				subGroup.central = central[i];
				subGroup.groupAddress = groupaddress[i];
				subGroup.objectSize = type[i];
				subGroup.linkToExternalObject = linkToExternal[i];
				
				//only to hold the type of the clild subgroup
				tempSubGroups.Add(subGroup);

				subIndexMap.Add(((string)subGroup.id).ToString().ToLower(), 
					subGroup.groupAddress);
				subNameMap.Add(((string)subGroup.id).ToString().ToLower(), 
					subGroup.name);
				Utilities.Utilities.WriteLine(
					String.Format("subGroup.id={0}; subGroup.address={1}; Type={2}.", 
					((string)subGroup.id).ToString(),
					subGroup.groupAddress.ToString(),
					subGroup.type.ToString()));
			}
		}
		//subGroupId muss mit der deviceCommObjectId/lDeviceCommObjectId verknüpft werden
		void IPlugInData.SetAssociations(int[] subGroupId, int[] deviceCommObjectId, bool[] send, bool[] acknowledge)
		{

			// Each association takes its object size from the first DeviceObjects entry with the
			// same communication object id, so SetDeviceCommObjects must run first; with no match
			// the size keeps its default. The three maps are keyed by lowercased subgroup id, so
			// each subgroup id may appear once. A repeat makes Hashtable.Add throw after the
			// association is already in the list.
			if (assMap == null)
			{
				assMap = new Hashtable();
			}
			if (assSendMap == null)
			{
				assSendMap = new Hashtable();
			}
			if (assAcknowledgeMap == null)
			{
				assAcknowledgeMap = new Hashtable();
			}
			Utilities.Utilities.WriteLine("Info PlugInData_SetAssociations():");

			for (int i = 0; i < subGroupId.Length; i++)
			{
				Association association = new Association();
				association.lSubGroupId = subGroupId[i];
				association.bSend = send[i];
				association.bAcknowledge = acknowledge[i];
				association.lDeviceCommObjectId = deviceCommObjectId[i];
				foreach (DeviceCommObject dco in DeviceObjects)
				{
					if (dco.lDeviceCommObjectId == deviceCommObjectId[i])
					{
						association.objectSize = dco.sObjectType;
						break;
					}
				}
							
				Associations.Add(association);

				assMap.Add(((int)association.lSubGroupId).ToString().ToLower(), 
					association.objectSize);
				assSendMap.Add(((int)association.lSubGroupId).ToString().ToLower(), 
					association.bSend);
				assAcknowledgeMap.Add(((int)association.lSubGroupId).ToString().ToLower(),
					association.bAcknowledge);
				Utilities.Utilities.WriteLine(
					String.Format("Association({0}): subGroupId={1}; lDeviceCommObjectId={2}",
					i,
					((int)association.lSubGroupId).ToString(),
					association.lDeviceCommObjectId.ToString()));
			}
		}
		//der Type ist hier als string id,der nun mit der deviceObjecationId(lDeviceObjectId)

		void IPlugInData.SetAssociations3(string[] subGroupId, int[] deviceCommObjectId, bool[] send, bool[] acknowledge)
		{

			// Same as SetAssociations with text subgroup ids; the lowercase keys share the maps
			// with integer ids and with SetAssociationsPP action ids.
			if (assMap == null)
			{
				assMap = new Hashtable();
			}
			if (assSendMap == null)
			{
				assSendMap = new Hashtable();
			}
			if (assAcknowledgeMap == null)
			{
				assAcknowledgeMap = new Hashtable();
			}
			Utilities.Utilities.WriteLine("Info PlugInData_SetAssociations():");

			for (int i = 0; i < subGroupId.Length; i++)
			{
				Association association = new Association();
				association.lSubGroupId = subGroupId[i];
				association.bSend = send[i];
				association.bAcknowledge = acknowledge[i];
				association.lDeviceCommObjectId = deviceCommObjectId[i];
				foreach (DeviceCommObject dco in DeviceObjects)
				{
					if (dco.lDeviceCommObjectId == deviceCommObjectId[i])
					{
						association.objectSize = dco.sObjectType;
						break;
					}
				}
							
				Associations.Add(association);

				assMap.Add(((string)association.lSubGroupId).ToString().ToLower(), 
					association.objectSize);
				assSendMap.Add(((string)association.lSubGroupId).ToString().ToLower(), 
					association.bSend);
				assAcknowledgeMap.Add(((string)association.lSubGroupId).ToString().ToLower(),
					association.bAcknowledge);
				Utilities.Utilities.WriteLine(
					String.Format("Association({0}): subGroupId={1}; lDeviceCommObjectId={2}",
					i,
					((string)association.lSubGroupId).ToString(),
					association.lDeviceCommObjectId.ToString()));
			}
		}

		void IPlugInData.SetExtraAssociations2(int[] associationId)
		{
			// Adds ids to existing associations by position, so the array must follow the order in
			// which SetAssociations added them; a length mismatch makes the whole call do nothing.
			// Writing each entry back at the same index keeps the change even if the element is a
			// value type whose cast is a copy.
			if (Associations.Count == associationId.Length)
			{
				for(int i = 0; i < associationId.Length; i++)
				{
					Association association = (Association)Associations[i];
					association.lSubGroupToObjectId = associationId[i];
					Associations.RemoveAt(i);
					Associations.Insert(i, association);
				}
			}
		}

		void IPlugInData.SetDeviceCommObjects(int[] deviceCommObjectId, string[] objectName, string[] commObjectFunction, string[] objectDescription, bool[] visible, short[] objectPriority, bool[] objectReadEnabled, bool[] objectWriteEnabled, bool[] communicationEnabled, bool[] transmmisionEnabled, bool[] objectUpdateEnabled, short[] objectType, short[] commObjectNumber)
		{
			// Appends one object per entry, driven by the length of objectName;
			// SetExtraDeviceCommObjects2 and 3 and SetAssociations later match against this list.
			for (int i = 0; i < objectName.Length; i++)
			{
				DeviceCommObject deviceCommObject = new DeviceCommObject();
				deviceCommObject.lDeviceCommObjectId = deviceCommObjectId[i];
				deviceCommObject.strObjectName = (objectName[i] == null) ? "" : objectName[i];
				deviceCommObject.strCommObjectFunction = commObjectFunction[i];
				deviceCommObject.strObjectDescription = objectDescription[i];
				deviceCommObject.bVisible = visible[i];
				deviceCommObject.sObjectPriority = objectPriority[i];
				deviceCommObject.bObjectReadEnabled = objectReadEnabled[i];
				deviceCommObject.bObjectWriteEnabled = objectWriteEnabled[i];
				deviceCommObject.bCommunicationEnabled = communicationEnabled[i];
				deviceCommObject.bTransmmisionEnabled = transmmisionEnabled[i];
				deviceCommObject.bObjectUpdateEnabled = objectUpdateEnabled[i];
				deviceCommObject.sObjectType = objectType[i];
				deviceCommObject.sCommObjectNumber = commObjectNumber[i];

				DeviceObjects.Add(deviceCommObject);
			}
		}

		void IPlugInData.SetExtraDeviceCommObjects2(int[] objectDisplayOrder, int[] parentParameterValue, short[] eibDataTypeCode, short[] eibDataSubTypeCode, string[] objectSubgroupText, string[] objectSubgroupText2)
		{
			// Extends the objects by position, in the order SetDeviceCommObjects added them; it
			// runs only when the counts match and otherwise changes nothing.
			if (DeviceObjects.Count == objectDisplayOrder.Length)
			{
				for(int i = 0; i < objectDisplayOrder.Length; i++)
				{
					DeviceCommObject deviceCommObject = (DeviceCommObject)DeviceObjects[i];
					deviceCommObject.lObjectDisplayOrder = objectDisplayOrder[i];
					deviceCommObject.lParentParameterValue = parentParameterValue[i];
					deviceCommObject.sEibDataTypeCode = eibDataTypeCode[i];
					deviceCommObject.sEibDataSubTypeCode = eibDataSubTypeCode[i];
					deviceCommObject.strObjectSubgroupText = objectSubgroupText[i];
					deviceCommObject.strObjectSubgroupText2 = objectSubgroupText2[i];
					DeviceObjects.RemoveAt(i);
					DeviceObjects.Insert(i, deviceCommObject);
				}
			}
		}

		void IPlugInData.SetExtraDeviceCommObjects3(short[] eibDataId, short[] eibDataType, short[] eibDataLengthInBit, short[] eibDataSubTypeId, bool[] allowedForCommObjects)
		{
			// Same positional pattern as SetExtraDeviceCommObjects2, here for the data type
			// fields.
			if (DeviceObjects.Count == eibDataId.Length)
			{
				for(int i = 0; i < eibDataId.Length; i++)
				{
					DeviceCommObject deviceCommObject = (DeviceCommObject)DeviceObjects[i];
					deviceCommObject.sEibDataId = eibDataId[i];
					deviceCommObject.sEibDataType = eibDataType[i];
					deviceCommObject.sEibDataLengthInBit = eibDataLengthInBit[i];
					deviceCommObject.sEibDataSubTypeId = eibDataSubTypeId[i];
					deviceCommObject.bAllowedForCommObjects = allowedForCommObjects[i];
					DeviceObjects.RemoveAt(i);
					DeviceObjects.Insert(i, deviceCommObject);
				}
			}
		}

		void IPlugInData.SetDeviceParameters(int[] deviceParameterId, bool[] parameterVisible)
		{
		}

		void IPlugInData.SetExtraDeviceParameters2(int[] parameterValueLong, double[] parameterValueDouble, string[] parameterValueString, int[] parameterId, short[] deviceParameterNumber, short[] programType)
		{
			// The value is chosen per index: a non-empty string first, then a double of at least
			// 0, then an int of at least 0, else null. Example: "", -1.0 and 5 store the int 5,
			// while "", 0.0 and 5 store the double 0.0. String entries must not be null, because
			// their Length is read.
			for (int i = 0; i < parameterId.Length; i++)
			{
				Parameter parameter = new Parameter();
				if (parameterValueString[i].Length > 0)
				{
					parameter.Value = parameterValueString[i];
				}
				else if (parameterValueDouble[i] >= 0.0)
				{
					parameter.Value = parameterValueDouble[i];
				}
				else if (parameterValueLong[i] >= 0)
				{
					parameter.Value = parameterValueLong[i];
				}
				else 
				{
					parameter.Value = null;
				}
				DeviceParameters.Add(parameter);
			}
		}

		//Diese Method in Interface is neu in RCP V1.1.17
		void IPlugInData.SetExtraDeviceParameters3(object[] oValue, bool[] valueIsValid)
		{
			// Stores each value as given; the parameter has no name until SetParameterInfos runs.
			for (int i = 0; i < oValue.Length; i++)
			{
				Parameter parameter = new Parameter();
				parameter.Value = oValue[i];
				DeviceParameters.Add(parameter);
			}
		}

		void IPlugInData.SetParameterInfos(int[] displayOrder, short[] accessRightsHigh, string[] name, string[] description)
		{
			// Names the parameters by position when the counts match; GetCode later finds the
			// "rcpdatabase" entry through these names. Only the name array is read.
			if (DeviceParameters.Count == name.Length)
			{
				for (int i = 0; i < name.Length; i++)
				{
					Parameter param = (Parameter)deviceParameters[i];
					param.Name = (name[i] == null) ? "" : name[i];
					DeviceParameters.RemoveAt(i);
					DeviceParameters.Insert(i, param);
				}
			}
		}
		void IPlugInData.SetExtraParameterInfos2(int[] parameterDefaultLong, double[] parameterDefaultDouble, string[] parameterDefaultString, int[] parentParmValue, short[] parameterSize, string[] parameterFunction, int[] parameterAddress, short[] parameterBitOffset, string[] parameterLabel, int[] contextId, short[] patchAlways, short[] addressSpace, short[] eibObjectRef, int[] eibPropertyId)
		{
		}
		void IPlugInData.SetExtraParameterInfos3(object[] oDefaultValue, short[] baseType, bool[] isReadOnly, string[] uIHint, short[] sizeInBits, int[] minValue, int[] maxValue)
		{
		}

		void IPlugInData.SetDeviceBlobData(object oBlobData)
		{
			// The host passes a byte array boxed as object; the length is logged only when it is
			// not null.
			byte[] temp = (byte[])oBlobData;
			deviceBlobData = new SqlBinary(temp);
			if(oBlobData != null)
			{
				Utilities.Utilities.WriteLine(String.Format("Info PlugInData_SetDeviceBlobData(): BlobLength={0}bytes", deviceBlobData.Length.ToString()));
			}
		}

		void IPlugInData.SetDeviceBlobBytes(string tempFile, int bytesLength)
		{
            // Reads up to bytesLength bytes from the start of the file. BinaryReader.ReadBytes
            // returns fewer if the file ends first, and the blob then takes the actual count.
            FileStream fileStream = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			BinaryReader binReader = new BinaryReader(fileStream);
			byte[] blobData = binReader.ReadBytes(bytesLength);
			binReader.Close();
			fileStream.Close();
			deviceBlobData = new SqlBinary(blobData);
			Utilities.Utilities.WriteLine(String.Format("Info PlugInData_SetDeviceBlobData(): BlobLength={0}bytes", deviceBlobData.Length.ToString()));
		}

		void IPlugInData.SetHostDirectory(string currentDirectory)
		{
			ets2CurrentPath = currentDirectory;
		}

		void IPlugInData.SetMediumType(int mediumtype)
		{
			// Also copies the medium type to the static GroupAddress.MediumType, so controls see
			// it without this instance. The int is cast unchecked, so a value with no enum member
			// is stored as it is.
			mediumType = (MediumType) mediumtype;
			MELMENEX.rcp.Controls.GroupAddress.MediumType = this.mediumType;
		}

		void IPlugInData.SetRoomView(int roomView)
		{
			this.roomView = (RoomView)roomView;
		}

		void IPlugInData.SetGuids(string[] guids)
		{
			// Stages ids for the next SetRooms or SetFunctions, which takes all staged ids and
			// clears the list.
			for (int i= 0; i < guids.Length; i ++)
			{	
				tempGuids.Add (guids[i]);
			}
		}

        void IPlugInData.SetActions(string[] id, string[] roomId, string[] functionId, string[] name, int[] groupAddress, int[] displayOrder, int[] objectType, bool[] central)
        {
            // Works like SetSubGroups for text ids: each action goes to Actions, and its
            // lowercased id keys the address, name and object type maps. A repeated id, or one a
            // subgroup already used, makes Hashtable.Add throw.
            if (subIndexMap == null)
            {
                subIndexMap = new Hashtable();
            }
            if (subNameMap == null)
            {
                subNameMap = new Hashtable();
            }
            if (subTypeMap == null)
            {
                subTypeMap = new Hashtable();
            }

            for (int i = 0; i < id.Length; i++)
            {
                PP.Action action = new PP.Action();
                action.id = id[i];
                action.roomId = roomId[i];
                action.functionId = functionId[i];
                action.name = (name[i] == null) ? "" : name[i];
                action.groupAddress = groupAddress[i];
                action.displayOrder = displayOrder[i];
                action.objectType = objectType[i];
                action.central = central[i];

                Actions.Add(action);

                subIndexMap.Add(action.id.ToLower(), action.groupAddress);
                subNameMap.Add(action.id.ToLower(), action.name);
                subTypeMap.Add(action.id.ToLower(), action.objectType);


                Utilities.Utilities.WriteLine(String.Format("Action({0}): actionId={1}; actionAddress={2}; Type={3}", i, action.id.ToString(), action.groupAddress.ToString(), action.objectType.ToString()));

            }
        }

        void IPlugInData.SetRooms(string id, string name, int number, int displayOrder)
        {
            // The room takes every id staged by SetGuids since the last SetRooms or SetFunctions
            // as its function ids. Example: SetGuids(["a","b"]) followed by SetRooms gives the
            // room both ids and leaves none for the next call.
            Room newRoom = new Room();
            newRoom.id = id;
            newRoom.name = (name == null) ? "" : name;
            newRoom.number = number;
            newRoom.displayOrder = displayOrder;
              
            newRoom.functionIds = new ArrayList();
            foreach (string str in tempGuids)
            {
                newRoom.functionIds.Add(str);
            }
                
            Rooms.Add(newRoom);
            tempGuids.Clear();
        }

        void IPlugInData.SetFunctions(string id, string name, int number, int displayOrder, bool central)
        {
            // Mirror of SetRooms: the staged ids become the function's room ids and the staging
            // list is emptied.
            Function newFunction = new Function();
            newFunction.id = id;
            newFunction.name = (name == null) ? "" : name;
            newFunction.number = number;
            newFunction.displayOrder = displayOrder;
            newFunction.central = central;

            newFunction.roomIds = new ArrayList();
            foreach (string str in tempGuids)
            {
                newFunction.roomIds.Add(str);
            }

            Functions.Add(newFunction);
            tempGuids.Clear();
        }

        void IPlugInData.SetAssociationsPP(string[] actionId, string[] communicationObjectId, bool[] groupSpeaker, bool[] send, int[] displayOrder)
        {
            // Unlike SetAssociations, a repeated action id is skipped, so the first entry wins.
            // Here assMap holds the communication object id and assAcknowledgeMap holds the
            // groupSpeaker flag.
            if (assMap == null)
            {
                assMap = new Hashtable();
            }
            if (assSendMap == null)
            {
                assSendMap = new Hashtable();
            }
            if (assAcknowledgeMap == null)
            {
                assAcknowledgeMap = new Hashtable();
            }
            
            for (int i = 0; i < actionId.Length; i++)
            {
                if (!assMap.ContainsKey(actionId[i].ToString().ToLower()))
                {
                    assMap.Add(actionId[i].ToString().ToLower(), communicationObjectId[i]);
                    assSendMap.Add(actionId[i].ToString().ToLower(), send[i]);
                    assAcknowledgeMap.Add(actionId[i].ToString().ToLower(), groupSpeaker[i]);

                    Utilities.Utilities.WriteLine(String.Format("Association({0}): actionId={1}; communicationObjectId={2}", i, actionId[i].ToString(), communicationObjectId[i].ToString()));
                }
            }
        }

        void IPlugInData.SetCommunicationObjectsPP(string[] id, string[] name, int[] displayOrder, string[] channelId, bool[] singleAssociations, bool[] canSend, bool[] canReceive, int[] type, bool[] visible, int[] position, int[] size, int[] ramptr)
        {
        }

        void IPlugInData.SetPrjDatabase(object prjDatabase)
        {
        }

        /// <summary>
        /// SetOuterDeviceBlob later replaces this value with its deserialized device.
        /// </summary>
        void IPlugInData.SetDevice(object device)
        {
            //PP specific
            ppDevice = device;               
        }

        void IPlugInData.SetOuterDeviceBlob(object outerDeviceBlobData)
        {
            // Wraps the bytes, deserializes a device from them and, if that works, calls
            // SetDBConnection on it. Device then returns the result, which is null after a failed
            // deserialization; either way it replaces anything SetDevice stored.
            Utilities.Utilities.WriteLine(String.Format("Info PlugInData_SetOuterDeviceBlob()"));
            byte[] temp = (byte[])outerDeviceBlobData;
            outerDeviceBlob = new SqlBinary(temp);
            MELMENEX.pp.BLogic.Device ppdevi = (MELMENEX.pp.BLogic.Device)MELMENEX.pp.BLogic.Device.DeserializeDevice(OuterDeviceBlob);
            if (ppdevi != null)
                ppdevi.SetDBConnection();
            ppDevice = ppdevi;
            if (ppdevi == null)
            {
                Utilities.Utilities.WriteLine(String.Format("Erorr PlugInData_SetOuterDeviceBlob(): Failed to deserialize the device"));
            }
        }

        void IPlugInData.SetInstallationPlace(string instPlace)
        {
            this.installationPlace = instPlace;
        }

        void IPlugInData.RcpProductPath(out string rcpproductpath)
        {
            // Example: assembly at "C:\App\rcp.exe" gives "C:\App\Products\".
            string rcploacation = Assembly.GetExecutingAssembly().Location;
            rcploacation = rcploacation.Substring(0, rcploacation.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            rcpproductpath = rcploacation + "\\Products\\";
        }

        void IPlugInData.RcpPath(out string rcppath)
        {
            // Same base folder with a trailing backslash, for example "C:\App\".
            string rcploacation = Assembly.GetExecutingAssembly().Location;
            rcploacation = rcploacation.Substring(0, rcploacation.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            rcppath = rcploacation + "\\";
        }

        public void DeleteAssociation(int communicationObjectId, object subGroupId)
        {
            // Finds the first association with the given communication object id whose subgroup id
            // is the same reference or Equals it, so a boxed 7 matches another boxed 7.
            // ArrayList.Remove then drops the first element equal to it. The lookup maps keep
            // their entries.
            bool hasFound = false;
            Association delAssocition = new Association();
            foreach (Association assoc in Associations)
            {
                if (assoc.lDeviceCommObjectId == communicationObjectId)
                {
                    if (assoc.lSubGroupId == subGroupId || (subGroupId != null && subGroupId.Equals(assoc.lSubGroupId)))
                    {
                        delAssocition = assoc;
                        hasFound = true;
                        break;
                    }
                }
            }

            if (hasFound)
            {
                Associations.Remove(delAssocition);
            }

        }
        #endregion
    }
}
