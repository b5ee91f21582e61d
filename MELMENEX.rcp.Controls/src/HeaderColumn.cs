namespace MELMENEX.rcp.Controls
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for HeaderColumn.
	/// </summary>
	public class HeaderColumn : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label columnOne;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HeaderColumn()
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
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.columnOne = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// columnOne
			// 
			this.columnOne.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.columnOne.Dock = System.Windows.Forms.DockStyle.Left;
			this.columnOne.Location = new System.Drawing.Point(0, 0);
			this.columnOne.Name = "columnOne";
			this.columnOne.Size = new System.Drawing.Size(864, 40);
			this.columnOne.TabIndex = 0;
			this.columnOne.Text = "Spalte 1";
			this.columnOne.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// HeaderColumn
			// 
			this.Controls.Add(this.columnOne);
			this.Name = "HeaderColumn";
			this.Size = new System.Drawing.Size(864, 40);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Write-only, so the shown text cannot be read back through this control.
		/// </summary>
		public string ColumnOneText
		{
			set
			{
				this.columnOne.Text = value;
			}
		}

		/// <summary>
		/// Only toggles the label's 3D border; the label stays docked left at its designer width
		/// either way.
		/// </summary>
		public void SetBorder(bool setBorder)
		{
			if (setBorder)
			{
				this.columnOne.BorderStyle = BorderStyle.Fixed3D;
			}
			else
			{
				this.columnOne.BorderStyle = BorderStyle.None;
			}
		}
	}
}
