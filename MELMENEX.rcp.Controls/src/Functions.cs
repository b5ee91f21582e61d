/*
 * Shows a header with two column titles above a grid, with a horizontal splitter between them.
 * Lays out the header and grid and sets the titles on load. Restores the header's column splitter
 * position from the registry after a short delay. From that point on, every move of that splitter
 * is saved again and resizes the grid's columns. SetSplitter must be called after load for that
 * persistence and resizing to start.
 */
namespace MELMENEX.rcp.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using Microsoft.Win32;
	using SourceGrid2;
	using MELMENEX.pp.BLogic;
	using MELMENEX.rcp.RCPData;
	using MELMENEX.rcp.PlugInCommunication;
	using PP = MELMENEX.rcp.PlugInCommunication.PP;
	using MELMENEX.rcp.RCPEnums;
	
	/// <summary>
	/// Summary description for Functions.
	/// </summary>
	public class Functions : System.Windows.Forms.UserControl
	{

		#region member
		/// <summary>
		/// Only read by SetTitleText, so changing it does not change the title until SetTitleText
		/// is called.
		/// </summary>
		private bool isSearchMode;

		private HeaderColumns headerColumns;
		private System.Windows.Forms.Splitter splitter1;
		private GridFunctionView gridFunctionView;
		private System.ComponentModel.Container components = null;
		#endregion member

		#region constructor
		public Functions()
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
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.headerColumns = new HeaderColumns();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.gridFunctionView = new MELMENEX.rcp.Controls.GridFunctionView();
			this.SuspendLayout();
			// 
			// headerColumns
			// 
			this.headerColumns.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerColumns.Location = new System.Drawing.Point(0, 0);
			this.headerColumns.Name = "headerColumns";
			this.headerColumns.Size = new System.Drawing.Size(376, 23);
			this.headerColumns.TabIndex = 0;
			// 
			// splitter1
			// 
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 23);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(376, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// gridFunctionView
			// 
			this.gridFunctionView.AddressLevel = 0;
			this.gridFunctionView.AllowDrop = true;
			this.gridFunctionView.AutoSizeMinHeight = 10;
			this.gridFunctionView.AutoSizeMinWidth = 10;
			this.gridFunctionView.AutoStretchColumnsToFitWidth = false;
			this.gridFunctionView.AutoStretchRowsToFitHeight = false;
			this.gridFunctionView.BackColor = System.Drawing.SystemColors.Control;
			this.gridFunctionView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gridFunctionView.ContextMenuStyle = SourceGrid2.ContextMenuStyle.CellContextMenu;
			this.gridFunctionView.CustomSort = false;
			this.gridFunctionView.Device = null;
			this.gridFunctionView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridFunctionView.FocusStyle = SourceGrid2.FocusStyle.None;
			this.gridFunctionView.GetColor = System.Drawing.Color.Empty;
			this.gridFunctionView.GridToolTipActive = true;
			this.gridFunctionView.HeaderColumnSplitter = null;
			this.gridFunctionView.Initialized = false;
			this.gridFunctionView.InternalAddresses = null;
			this.gridFunctionView.IsSearchMode = false;
			this.gridFunctionView.Location = new System.Drawing.Point(0, 26);
			this.gridFunctionView.MainApplication = MELMENEX.rcp.RCPEnums.MainApplication.EAES;
			this.gridFunctionView.MainGroups = null;
			this.gridFunctionView.MaxLevel = 0;
			this.gridFunctionView.Name = "gridFunctionView";
			this.gridFunctionView.NewAssociations = null;
			this.gridFunctionView.NewProject = false;
			this.gridFunctionView.Project = null;
			this.gridFunctionView.RV = default(PP.RoomView);
			this.gridFunctionView.Size = new System.Drawing.Size(376, 366);
			this.gridFunctionView.SpecialKeys = ((SourceGrid2.GridSpecialKeys)((((((((SourceGrid2.GridSpecialKeys.Ctrl_C | SourceGrid2.GridSpecialKeys.Ctrl_V) 
				| SourceGrid2.GridSpecialKeys.Ctrl_X) 
				| SourceGrid2.GridSpecialKeys.Delete) 
				| SourceGrid2.GridSpecialKeys.Arrows) 
				| SourceGrid2.GridSpecialKeys.Tab) 
				| SourceGrid2.GridSpecialKeys.PageDownUp) 
				| SourceGrid2.GridSpecialKeys.Enter) 
				| SourceGrid2.GridSpecialKeys.Escape));
			this.gridFunctionView.TabIndex = 2;
			// 
			// Functions
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.gridFunctionView);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.headerColumns);
			this.Name = "Functions";
			this.Size = new System.Drawing.Size(376, 392);
			this.SizeChanged += new System.EventHandler(this.Functions_SizeChanged);
			this.gridFunctionView.ResumeLayout(false);

			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code

		#region properties
		/// <summary>
		/// Exposes the inner grid so the parent control can configure it directly.
		/// </summary>
		public GridFunctionView GridFunctionView
		{
			get { return gridFunctionView; }
		}
		#endregion properties

		#region overrides
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// disable splitter while loading
			splitter1.Enabled = false;

			// setup title
			headerColumns.ColumnOneText = ResourceFactory.RManager.GetString("functions_Title_#Funktionsansicht");
			// Column titles come from the resource manager, so their text depends on the current
			// resources.
			headerColumns.ColumnTwoText = ResourceFactory.RManager.GetString("functions_Title_#Applikation");

			// assign headerColumns Splitter to GridFunctionView
			// for initializing splitter at first start
			gridFunctionView.HeaderColumnSplitter = this.headerColumns.Splitter;
		}
		#endregion overrides

		#region properties
		public bool IsSearchMode
		{
			get { return isSearchMode; }
			set { isSearchMode = value; }
		}
		#endregion properties

		/// <summary>
		/// Picks the search-mode or normal title for the first column; the second column title is
		/// left unchanged.
		/// </summary>
		public void SetTitleText()
		{
			if(IsSearchMode)
			{
				headerColumns.ColumnOneText = ResourceFactory.RManager.GetString("functions_Title_#Funktionsansicht_Suchmodus");
			}else
			{
				headerColumns.ColumnOneText = ResourceFactory.RManager.GetString("functions_Title_#Funktionsansicht");
			}
		}

		#region members
		public void Close()
		{
			gridFunctionView.Close();
		}
		#endregion
		/// <summary>
		/// Set true once a saved position has been restored and never reset, so after that, later
		/// moves no longer mark the grid as initialized.
		/// </summary>
		private bool doNotResetInitialized;

		/// <summary>
		/// Saves e.X under its own value name, then resizes the grid's columns to follow the header
		/// splitter.
		/// </summary>
		private void Splitter_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			if(!doNotResetInitialized)
				gridFunctionView.Initialized = true;
			RegistryKey key 
				= Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel", true);
			if(key != null)
			{
				key.SetValue("SplitterPosFunctionColumnHeader", e.X);
				key.Close();
			}
			gridFunctionView.ResizeColumn(headerColumns.Splitter);
		}

		/// <summary>
		/// Keeps the grid the same size as this whole control on every resize.
		/// </summary>
		private void Functions_SizeChanged(object sender, System.EventArgs e)
		{
			gridFunctionView.Size = this.Size;
		}

		/// <summary>
		/// Runs once, because the timer stops itself on the first tick. The handler is attached
		/// before the saved position is applied, so moves from then on are persisted and resize the
		/// columns.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Timer timer = ((System.Windows.Forms.Timer)sender);  
			timer.Stop();
			headerColumns.Splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.Splitter_SplitterMoved);

			RegistryKey key 
				= Registry.CurrentUser.OpenSubKey(@"Software\BelveRix Elektro\Raum Control Panel");

			if(key != null)
			{
				doNotResetInitialized = true;
				// A key without the value (the splitter never moved) keeps the current position.
				int iPos = ((int)key.GetValue("SplitterPosFunctionColumnHeader", headerColumns.Splitter.SplitPosition));
				key.Close();
				headerColumns.Splitter.SplitPosition = iPos;
			}
		}

		/// <summary>
		/// Defers the restore by 300 ms instead of doing it immediately. Each call creates and
		/// starts a separate timer.
		/// </summary>
		public void SetSplitter()
		{
			System.Windows.Forms.Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += new EventHandler(timer_Tick);
			timer.Start();
		}
	}
}
