/*
 * Joins a function tree on the left and a parameter panel on the right, separated by a splitter
 * whose position is kept per user in the registry. Nearly all setters only forward their value to
 * the grid inside the left column, so callers configure that grid through this control. OnLoad
 * wires the grid's events to this control and hands it its references, but only when Devices was
 * set beforehand. Grid selections then drive what the parameter panel shows, and the grid's
 * CreateDevice and ProjectChanged events are re-raised to the host.
 */
namespace MELMENEX.rcp.Controls
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using MELMENEX.pp.BLogic;
	using MELMENEX.rcp.RCPData;
	using MELMENEX.rcp.RCPEnums;
	using MELMENEX.rcp.PlugInCommunication;
	using PP = MELMENEX.rcp.PlugInCommunication.PP;
	using Microsoft.Win32;
	
	/// <summary>
	/// Summary description for FunctionView.
	/// </summary>
	public class FunctionView : System.Windows.Forms.UserControl
	{

		#region member
		/// <summary>
		/// Left column; its GridFunctionView receives most of the settings passed to this control.
		/// </summary>
		private MELMENEX.rcp.Controls.Functions fctView;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// Right column; it shows the parameters of whatever the grid selects.
		/// </summary>
		private MELMENEX.rcp.Controls.Parameters parameterView;
		private Hashtable newAssociations;
		private System.ComponentModel.Container components = null;
		#endregion member

		/// <summary>
		/// The setter keeps its own copy and also hands the same table to the grid, so both refer
		/// to the same Hashtable.
		/// </summary>
		public Hashtable NewAssociations
		{
			get { return newAssociations; }
			set  
			{ 
				newAssociations = value; 
				fctView.GridFunctionView.NewAssociations = value;
			}
		}
	
		public bool NewProject
		{
			set
			{
				fctView.GridFunctionView.NewProject = value;
			}
		}

		public GridFunctionView GridFunctionView
		{
			get
			{
				return fctView.GridFunctionView;
			}
		}
		#region constructor
		public FunctionView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion constructor

		#region dispose
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion dispose

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.fctView = new MELMENEX.rcp.Controls.Functions();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.parameterView = new MELMENEX.rcp.Controls.Parameters();
			this.SuspendLayout();
			// 
			// fctView
			// 
			this.fctView.BackColor = System.Drawing.SystemColors.Control;
			this.fctView.Dock = System.Windows.Forms.DockStyle.Left;
			this.fctView.DockPadding.All = 3;
			this.fctView.IsSearchMode = false;
			this.fctView.Location = new System.Drawing.Point(0, 0);
			this.fctView.Name = "fctView";
			this.fctView.Size = new System.Drawing.Size(328, 272);
			this.fctView.TabIndex = 0;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitter1.Location = new System.Drawing.Point(328, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(7, 272);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);

			// 
			// parameterView
			// 
			this.parameterView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.parameterView.DockPadding.All = 3;
			this.parameterView.Location = new System.Drawing.Point(335, 0);
			this.parameterView.Name = "parameterView";
			this.parameterView.Size = new System.Drawing.Size(241, 272);
			this.parameterView.TabIndex = 2;
			// 
			// FunctionView
			// 
			this.Controls.Add(this.parameterView);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.fctView);
			this.Name = "FunctionView";
			this.Size = new System.Drawing.Size(576, 272);
			this.ResumeLayout(false);

		}
		#endregion Component Designer generated code

		/// <summary>
		/// Set only by OnLoad, and only when devices was non-null at load time; it decides whether
		/// the Devices setter forwards its value.
		/// </summary>
		private bool loaded = false;
		private IDevicesList devices;

		#region event stuff

		#region public events
		public event EventHandler CreateDevice;
		#endregion public events

		#region occur
		/// <summary>
		/// Raises CreateDevice with the device itself as the sender rather than this control.
		/// </summary>
		internal void OnCreateDevice(IDevice device, EventArgs e)
		{
			if(CreateDevice != null)
				CreateDevice(device, e);
		}
		#endregion occur

		#region public events
		public event EventHandler ProjectChanged;
		#endregion public events

		#region occur
		/// <summary>
		/// Always passes EventArgs.Empty, whatever e was received.
		/// </summary>
		internal void OnProjectChanged(Object sender, EventArgs e)
		{
			if(ProjectChanged != null)
				ProjectChanged(sender, EventArgs.Empty);
		}
		#endregion occur
		#endregion

		/// <summary>
		/// Saves the new split position at once; OnLoad reads it back on the next start.
		/// </summary>
		private void splitter1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{

			RegistryKey key 
				= Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel", true);
			// OpenSubKey does not create the key, so when the key is absent the position is not
			// stored.
			if(key != null)
			{
				key.SetValue("SplitterPosFunction", splitter1.SplitPosition);
				key.Close();
			}
		}

		#region properties

		#region private properties
		private bool Loaded
		{
			get{ return loaded; }
			set{ loaded = value; }
		}
		#endregion private properties

		#region public properties
		public IDevicesList Devices 
		{
			set
			{
				devices = value;

				// Before load the value is only stored, and OnLoad passes it to the grid. After
				// load the parameter panel's subscriptions are reset first, then the grid gets the
				// new list. If devices was null at load, Loaded stays false, and later assignments
				// are only stored.
				if(Loaded) 
				{
					parameterView.ResetEventSubscription();

					// pass device reference to column one
					fctView.GridFunctionView.Devices = value;
				}
			}
		}

		private MainApplication mainApplication;
		public MainApplication MainApplication
		{
			get { return mainApplication; }
			set    { mainApplication = value; }
		}

		public int AddressLevel
		{
			set { fctView.GridFunctionView.AddressLevel = value; }
		}

		public PP.RoomView RV
		{
			set { fctView.GridFunctionView.RV = value; }
		}

		public IDevice Device
		{
			set { fctView.GridFunctionView.Device = value; }
		}

		public IProject Project
		{
			set { fctView.GridFunctionView.Project = value; }
		}

		public ArrayList MainGroups
		{
			set { fctView.GridFunctionView.MainGroups = value; }
		}

		public InternalAddresses InternalAddresses
		{
			set { fctView.GridFunctionView.InternalAddresses = value; }
		}

		public bool BlockParameterChangedEvent
		{
			set 
			{ 
				parameterView.BlockParameterChangedEvent(value); 	
			}
		}

		// block event during loading process
		public bool FunctionViewsBlockParameterChangedEvent
		{
			set 
			{ 
				fctView.GridFunctionView.BlockParameterChangedEvent = value; 	
			}
		}
		#endregion public properties
		#endregion properties

		#region overrides
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if(!this.DesignMode) 
			{
				// Event wiring and reference passing happen only here, so a control loaded without
				// devices never forwards grid selections.
				if(devices != null) 
				{
					// subscribe event for View 1
					fctView.GridFunctionView.SelectionChanged +=new EventHandler(fctView_SelectionChanged);
					fctView.GridFunctionView.CreateDevice +=new EventHandler(fctView_CreateDevice);
					fctView.GridFunctionView.ProjectChanged +=new EventHandler(fctView_ProjectChanged);

					// pass property from Parent to column 1
					fctView.GridFunctionView.MainApplication = this.MainApplication;

					// pass reference of this object to column 1
					fctView.GridFunctionView.FunctionView = this;

					// pass reference of this object to column 2
					parameterView.FunctionView = this;

					// pass reference to device object
					fctView.GridFunctionView.Devices = devices;

					// pass system background color
					fctView.GridFunctionView.GetColor = this.fctView.GridFunctionView.BackColor;

					// From now on, setting Devices forwards the list straight to the grid.
					this.Loaded = true;
				}
			}

			RegistryKey key 
				= Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel");

			if(key != null) 
			{			
				// The value was written by SetValue from an int, so it comes back as a boxed int.
				// A key without the value (the splitter never moved) keeps the current position.
				splitter1.SplitPosition = (int) key.GetValue("SplitterPosFunction", splitter1.SplitPosition);
				key.Close();
			}

			// Each child's splitter is restored after a delay, unlike this control's own splitter,
			// which is set directly above.
			fctView.SetSplitter();

			parameterView.SetSplitter();
		}
		#endregion overrides

		#region events passed by column 1
		/// <summary>
		/// The sender is the selected object, not the grid. For null, Device is cleared and then
		/// Reset is called by the null branch below. An ApplicationCell changes nothing. A device
		/// is shown directly, and a channel shows its Application.
		/// </summary>
		private void fctView_SelectionChanged(object sender, EventArgs e)
		{
			if(sender == null)
			{
				parameterView.Device = null;
			}

			if (sender is ApplicationCell)
			{
				return;
			}

			if(sender is IDevice) 
			{
				parameterView.Device = (IDevice)sender;
			}
			else if(sender is IChannel) 
			{
				IChannel ch = (IChannel)sender;
				parameterView.Application = ch.Application;

			}
			else if(sender == null)
				parameterView.Reset();
			else
			{
				// Any other sender type is rejected with an exception.
				throw new ArgumentException("Unerwarteter Objekttyp", "sender");
			}
		}

		private void fctView_CreateDevice(object sender, EventArgs e)
		{
			// The grid must send an IDevice as the sender; any other object makes this cast throw.
			OnCreateDevice((IDevice)sender, e);
		}

		private void fctView_ProjectChanged(object sender, EventArgs e)
		{
			OnProjectChanged(sender, EventArgs.Empty);
		}
		#endregion events passed by column 1

		#region interface
		public void ExpandAll() { fctView.GridFunctionView.ExpandAll(); }
		public void CollapseAll() { fctView.GridFunctionView.CollapseAll(); }

		// Rückgabe der Funktionsansicht
		public Functions Functions
		{
			get
			{
				return fctView;
			}
		}
		#endregion interface

		#region members
		/// <summary>
		/// Closes the left column before the parameter panel.
		/// </summary>
		public void Close()
		{
			fctView.Close();
			parameterView.Close();
		}
		#endregion
	}
}
