/*
 * Hosts a parameter view made of a column header, a standard parameter grid and a matrix grid
 * separated by splitters, and chooses which grids to show from the device or application assigned.
 * Assigning a device subscribes the grids once to the device's project database events; Close
 * removes those handlers and ResetEventSubscription allows a fresh subscription. The header
 * splitter position is kept in the current user's registry: SetSplitter starts a one-shot timer
 * that restores it and begins listening for moves, and each move writes the new position back.
 * Resizing the control or moving the lower splitter nudges the matrix grid's second column to
 * refresh its layout.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.Utilities;
using MELMENEX.pp.PDBEnums;
using System.Text;
using SourceGrid2;
using Microsoft.Win32;

namespace MELMENEX.rcp.Controls
{
	public class Parameters : System.Windows.Forms.UserControl
	{
		private MELMENEX.rcp.Controls.GridMatrix gridMatrix;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Splitter splitter2;
		private GridParameterStandard gridParameterStandard;
		private MELMENEX.rcp.Controls.HeaderColumns headerColumns;

		private System.ComponentModel.Container components;
		/// <summary>
		/// Set after the first non-null device subscribes to database events, so later device
		/// assignments do not add the same handlers again.
		/// </summary>
		private bool eventSubscription = false;
		/// <summary>
		/// Database whose events were subscribed; kept so Close can unsubscribe from the same
		/// instance.
		/// </summary>
		private PrjDatabase database = null;

		// hack: designer rebuild sets initialized to false after every resize
		// because of the Splitter Moved event 
		private bool doNotResetInitialized = false; 

		/// <summary>
		/// Blocks the parameter changed event while device browsing
		/// </summary>
		/// <param name="block"></param>
		public void BlockParameterChangedEvent(bool block)
		{
			// Forwarded to both grids so neither raises parameter-changed events while browsing.
			gridParameterStandard.BlockParameterChangedEvent = block;
			gridMatrix.BlockParameterChangedEvent = block;
		}

		public Parameters()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		public FunctionView FunctionView
		{
			set
			{
				gridMatrix.FunctionView = value;
                gridParameterStandard.FunctionView = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components!=null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.headerColumns = new MELMENEX.rcp.Controls.HeaderColumns();
            this.gridMatrix = new MELMENEX.rcp.Controls.GridMatrix();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.gridParameterStandard = new MELMENEX.rcp.Controls.GridParameterStandard();
            this.SuspendLayout();
            // 
            // headerColumns
            // 
            this.headerColumns.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerColumns.Location = new System.Drawing.Point(0, 0);
            this.headerColumns.Name = "headerColumns";
            this.headerColumns.Size = new System.Drawing.Size(272, 23);
            this.headerColumns.TabIndex = 0;
            // 
            // gridMatrix
            // 
            this.gridMatrix.AutoSizeMinHeight = 10;
            this.gridMatrix.AutoSizeMinWidth = 10;
            this.gridMatrix.AutoStretchColumnsToFitWidth = false;
            this.gridMatrix.AutoStretchRowsToFitHeight = false;
            this.gridMatrix.BackColor = System.Drawing.SystemColors.Control;
            this.gridMatrix.BlockParameterChangedEvent = false;
            this.gridMatrix.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridMatrix.ContextMenuStyle = ((SourceGrid2.ContextMenuStyle)((SourceGrid2.ContextMenuStyle.RowOnly | SourceGrid2.ContextMenuStyle.CrossOnly)));
            this.gridMatrix.CustomSort = false;
            this.gridMatrix.Device = null;
            this.gridMatrix.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gridMatrix.FocusStyle = SourceGrid2.FocusStyle.None;
            this.gridMatrix.FunctionView = null;
            this.gridMatrix.GridToolTipActive = true;
            this.gridMatrix.HeaderColumnSplitter = null;
            this.gridMatrix.Initialized = false;
            this.gridMatrix.Location = new System.Drawing.Point(0, 88);
            this.gridMatrix.MaxLevel = 0;
            this.gridMatrix.Name = "gridMatrix";
            this.gridMatrix.ParentOfActualList = null;
            this.gridMatrix.Size = new System.Drawing.Size(272, 200);
            this.gridMatrix.SpecialKeys = ((SourceGrid2.GridSpecialKeys)((((((((SourceGrid2.GridSpecialKeys.Default | SourceGrid2.GridSpecialKeys.Arrows) 
            | SourceGrid2.GridSpecialKeys.Tab) 
            | SourceGrid2.GridSpecialKeys.PageDownUp) 
            | SourceGrid2.GridSpecialKeys.Enter) 
            | SourceGrid2.GridSpecialKeys.Escape) 
            | SourceGrid2.GridSpecialKeys.Control) 
            | SourceGrid2.GridSpecialKeys.ShiftArrows)));
            this.gridMatrix.TabIndex = 1;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 23);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(272, 3);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // splitter2
            // 
            this.splitter2.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 85);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(272, 3);
            this.splitter2.TabIndex = 3;
            this.splitter2.TabStop = false;
            this.splitter2.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter2_SplitterMoved);
            // 
            // gridParameterStandard
            // 
            this.gridParameterStandard.AutoSizeMinHeight = 10;
            this.gridParameterStandard.AutoSizeMinWidth = 10;
            this.gridParameterStandard.AutoStretchColumnsToFitWidth = false;
            this.gridParameterStandard.AutoStretchRowsToFitHeight = false;
            this.gridParameterStandard.BackColor = System.Drawing.SystemColors.Control;
            this.gridParameterStandard.BlockParameterChangedEvent = false;
            this.gridParameterStandard.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridParameterStandard.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
            this.gridParameterStandard.CustomSort = false;
            this.gridParameterStandard.Device = null;
            this.gridParameterStandard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridParameterStandard.FocusStyle = SourceGrid2.FocusStyle.None;
            this.gridParameterStandard.FunctionView = null;
            this.gridParameterStandard.GridToolTipActive = true;
            this.gridParameterStandard.HeaderColumnSplitter = null;
            this.gridParameterStandard.Initialized = false;
            this.gridParameterStandard.Location = new System.Drawing.Point(0, 26);
            this.gridParameterStandard.MaxLevel = 0;
            this.gridParameterStandard.Name = "gridParameterStandard";
            this.gridParameterStandard.ParentOfActualList = null;
            this.gridParameterStandard.Size = new System.Drawing.Size(272, 59);
            this.gridParameterStandard.SpecialKeys = ((SourceGrid2.GridSpecialKeys)((((((((SourceGrid2.GridSpecialKeys.Default | SourceGrid2.GridSpecialKeys.Arrows) 
            | SourceGrid2.GridSpecialKeys.Tab) 
            | SourceGrid2.GridSpecialKeys.PageDownUp) 
            | SourceGrid2.GridSpecialKeys.Enter) 
            | SourceGrid2.GridSpecialKeys.Escape) 
            | SourceGrid2.GridSpecialKeys.Control) 
            | SourceGrid2.GridSpecialKeys.ShiftArrows)));
            this.gridParameterStandard.TabIndex = 4;
            // 
            // Parameters
            // 
            this.Controls.Add(this.gridParameterStandard);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.gridMatrix);
            this.Controls.Add(this.headerColumns);
            this.Name = "Parameters";
            this.Size = new System.Drawing.Size(272, 288);
            this.Resize += new System.EventHandler(this.Parameters_Resize);
            this.ResumeLayout(false);

        }
		#endregion

		public void ResetEventSubscription()
		{
			// The next non-null device will subscribe again, possibly to a different database;
			// handlers on the old database stay until Close runs.
			eventSubscription = false;
		}

		/// <summary>
		/// New device added
		/// </summary>
		public IDevice Device
		{
			set
			{
				// The device must be a Data whose Database is a PrjDatabase, otherwise the casts
				// below throw InvalidCastException.
				if(!eventSubscription && value != null)
				{
					database = (PrjDatabase)((Data)value).Database;
					database.OnClientCancel += new ClientCancelDelegate(gridParameterStandard.ParametersChangedHandler);
					database.OnFinished += new ParametersChangedFinishedDelegate(gridParameterStandard.ParametersChangedFinishedHandler);
					database.OnFinished += new ParametersChangedFinishedDelegate(gridMatrix.ParametersChangedFinishedHandler);
					eventSubscription = true;
				}
				// Devices always use the standard grid alone; the matrix and its splitter are
				// hidden.
				gridParameterStandard.Visible = true;
				splitter2.Visible = false;
				gridMatrix.Visible = false;
				// A null device clears the standard grid to zero rows and columns and leaves the
				// header untouched.
				if (value == null) 
				{    // browser disconnected
					gridParameterStandard.Redim(0, 0);
					return;
				}
				gridParameterStandard.InsertParameters(value.Parameters);
				headerColumns.Splitter.Visible = true;
				headerColumns.SetBorder(true);
			}
		}

		/// <summary>
		/// New application added
		/// </summary>
		public IApplication Application
		{
			set 
			{
				// value must not be null; its Type picks the layout below.
				AppType appType = value.Type;
				switch (appType)
				{
					// Matrix only: the matrix fills the control and the header loses its splitter
					// and border.
					case AppType.LIGHT2:
						gridParameterStandard.Visible = false;
						splitter2.Visible = false;
						gridMatrix.Visible = true;
						gridMatrix.Dock = DockStyle.Fill;
						gridMatrix.InsertParameters(value.Parameters);
						headerColumns.Splitter.Visible = false;
						headerColumns.SetBorder(false);
						break;
					// Both grids: the matrix docks at the bottom under the visible lower splitter
					// and gets the same parameters as the standard grid.
					case AppType.SCENE16:
						gridParameterStandard.Visible = true;
						splitter2.Visible = true;
						gridMatrix.Visible = true;
						gridMatrix.Dock = DockStyle.Bottom;
						gridParameterStandard.InsertParameters(value.Parameters);
						gridMatrix.InsertParameters(value.Parameters);
						headerColumns.Splitter.Visible = true;
						headerColumns.SetBorder(true);
						break;
					// Any other application type shows only the standard grid.
					default:
						splitter2.Visible = false;
						gridMatrix.Visible = false;
						gridParameterStandard.Visible = true;
						headerColumns.Splitter.Visible = true;
						headerColumns.SetBorder(true);
						gridParameterStandard.InsertParameters(value.Parameters);
						break;
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// at the moment the splitter inside the column header is disabled
			splitter1.Enabled = false;
			
			// link the header columns with the grid
			headerColumns.ColumnOneText = ResourceFactory.RManager.GetString("parameters_Title_#Parameteransicht");
			headerColumns.ColumnTwoText = "";
			RegistryKey myKey = Registry.CurrentUser.OpenSubKey ("Software\\BelveRix Elektro\\Raum Control Panel");
			if (myKey != null) myKey.Close();
			// The header splitter drives column resizing in the standard grid; MinExtra 0 lets it
			// move to the far edge.
			Splitter splitter = headerColumns.Splitter;
			splitter.MinExtra = 0;
			gridParameterStandard.HeaderColumnSplitter = splitter;

			// Start in device layout: standard grid only.
			gridParameterStandard.Visible = true;
			splitter2.Visible = false;
			gridMatrix.Visible = false;
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{
			// The timer runs only once: it stops and disposes itself on its first tick.
			Timer myTimer = (Timer)sender; 
			myTimer.Stop(); 
			myTimer.Dispose();
			myTimer = null;
			// Subscribing here rather than in OnLoad means splitter moves before the first tick
			// are not saved or forwarded to the grid.
			headerColumns.Splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.Splitter_SplitterMoved);

			RegistryKey myKey = Registry.CurrentUser.OpenSubKey ("Software\\BelveRix Elektro\\Raum Control Panel");
			if (myKey != null)
			{
				// set the initialized flag to eliminate the reset of the resizing column header to default width
				doNotResetInitialized = true;
				object storedPosition = myKey.GetValue("SplitterPosParameterColumnHeader");
				// Only an integer value is applied; a missing or differently typed value leaves
				// the current position.
				if (storedPosition is int)
				{
					int position = (int)storedPosition;
					Splitter splitter = headerColumns.Splitter;
					splitter.SplitPosition = position;
				}
				myKey.Close();
			}
		}

		private void Splitter_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			if (doNotResetInitialized== false)
			{
				gridParameterStandard.Initialized = true;
			}
			// The standard grid resizes its columns on every move, regardless of the flag.
			gridParameterStandard.ResizeColumn(headerColumns.Splitter);
			// Opened writable so the new position, e.g. e.X of 150, is stored and restored by
			// timer_Tick next time; nothing is written when the key does not exist.
			RegistryKey myKey = Registry.CurrentUser.OpenSubKey ("Software\\BelveRix Elektro\\Raum Control Panel", true);
			if (myKey != null)
			{
				myKey.SetValue("SplitterPosParameterColumnHeader", e.X);
				myKey.Close();
			}
		}

		public void SetSplitter()
		{
			// set Splitter position only on first initialization
			Timer myTimer = new Timer();
			// Delay of 300 ms before the stored position is restored and move tracking begins.
			myTimer.Interval = 300; 
			myTimer.Tick += new EventHandler(timer_Tick); 
			myTimer.Start();
		}

		public void Reset()
		{
			// Both grids are emptied to zero rows and columns; visibility and event subscriptions
			// are kept.
			gridMatrix.Redim(0, 0);
			gridParameterStandard.Redim(0, 0);
		}

		public void Close()
		{
			// Removes the handlers added in the Device setter; nothing to do when no device was
			// ever subscribed.
			if(database != null)
			{
				database.OnClientCancel -= new ClientCancelDelegate(gridParameterStandard.ParametersChangedHandler);
				database.OnFinished -= new ParametersChangedFinishedDelegate(gridParameterStandard.ParametersChangedFinishedHandler);
				database.OnFinished -= new ParametersChangedFinishedDelegate(gridMatrix.ParametersChangedFinishedHandler);
			}
		}

		#region resize matrix
		private void Parameters_Resize(object sender, System.EventArgs e)
		{
			ActualizeMatrix();
		}

		private bool IsMatrixOnly()
		{
			if(splitter2.Visible == false) return true;
			return false;
		}

		private void splitter2_SplitterMoved(object sender, SplitterEventArgs e)
		{
			ActualizeMatrix();
		}

		/// <summary>
		/// Matrix heigth depends on visibility for all buttons in second row.
		/// Because of the problem eliminate the space caused by the scrollbar the matrix grid is only initialized
		/// with enough columns to fill out the visible width, i.e. one additional column is necessary to eliminate the scroll area.
		/// </summary>
		private void ActualizeMatrix()
		{
			// Requires a visible matrix with at least two columns; otherwise nothing happens.
			if(gridMatrix != null && gridMatrix.Visible == true && gridMatrix.Columns.Count > 1)
			{
				ColumnInfo ci = gridMatrix.Columns[1];
				// The net width is unchanged, e.g. 80 becomes 81 and then 80 again; the two
				// assignments exist only to make the grid handle a width change.
				int newWidth = ci.Width + 1;
				ci.Width = newWidth;
				ci.Width = newWidth - 1; 
			}
		}

		#endregion resize matrix
	}
}
