using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	public class ParameterViewStandard : System.Windows.Forms.UserControl
	{
		public GridParameterStandard Grid { get { return grid;} }
		private GridParameterStandard grid;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ParameterViewStandard()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null)
					components.Dispose();

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.grid = new GridParameterStandard();
			this.SuspendLayout();

			this.grid.AutoSizeMinHeight = 10;
			this.grid.AutoSizeMinWidth = 10;
			this.grid.AutoStretchColumnsToFitWidth = false;
			this.grid.BackColor = System.Drawing.Color.White;
			this.grid.CustomScrollArea = new System.Drawing.Size(0, 0);
			this.grid.CustomScrollPosition = new System.Drawing.Point(0, 0);
			this.grid.Device = null;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.Selection.EnableMultiSelection = true;
			this.grid.FixedColumns = 0;
			this.grid.FixedRows = 0;
			this.grid.ContextMenu = null;
			this.grid.GridScrollPosition = new System.Drawing.Point(0, 0);
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.Name = "grid";
			this.grid.Redraw = true;
			this.grid.Size = new System.Drawing.Size(656, 464);
			this.grid.TabIndex = 0;
			this.grid.GridToolTipActive = true;
			// 
			// ParameterViewStandard
			// 
			this.Controls.Add(this.grid);
			this.Name = "ParameterViewStandard";
			this.Size = new System.Drawing.Size(656, 464);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Each assignment loads the parameters again. The handlers are removed before they are
		/// added, so the grid is attached to the database once however often this is set.
		/// </summary>
		public IDevice Device
		{
			set 
			{
				// The value must be Data underneath, or the cast throws InvalidCastException.
				this.grid.InsertParameters(value.Parameters);
				((Data)value).Database.OnClientCancel -= new ClientCancelDelegate(grid.ParametersChangedHandler);
				((Data)value).Database.OnFinished -= new ParametersChangedFinishedDelegate(grid.ParametersChangedFinishedHandler);
				((Data)value).Database.OnClientCancel += new ClientCancelDelegate(grid.ParametersChangedHandler);
				((Data)value).Database.OnFinished += new ParametersChangedFinishedDelegate(grid.ParametersChangedFinishedHandler);
			}
		}

		/// <summary>
		/// Same wiring as Device, so assigning both still attaches the handlers once.
		/// </summary>
		public IApplication Application
		{
			set 
			{
				this.grid.InsertParameters(value.Parameters);
				((Data)value).Database.OnClientCancel -= new ClientCancelDelegate(grid.ParametersChangedHandler);
				((Data)value).Database.OnFinished -= new ParametersChangedFinishedDelegate(grid.ParametersChangedFinishedHandler);
				((Data)value).Database.OnClientCancel += new ClientCancelDelegate(grid.ParametersChangedHandler);
				((Data)value).Database.OnFinished += new ParametersChangedFinishedDelegate(grid.ParametersChangedFinishedHandler);
			}
		}
	}
}
