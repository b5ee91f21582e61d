/*
 * A two-column header strip made of a fixed-width left label, a splitter, and a right label that
 * fills the remaining width. SetBorder switches between this split view and a single label that
 * spans the whole width. The exposed Splitter lets callers hook the divider.
 */
namespace MELMENEX.rcp.Controls
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for HeaderColumns.
	/// </summary>
	public class HeaderColumns : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label columnOne;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.Label columnTwo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HeaderColumns()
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
			this.splitter = new System.Windows.Forms.Splitter();
			this.columnTwo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// columnOne
			// 
			this.columnOne.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.columnOne.Dock = System.Windows.Forms.DockStyle.Left;
			this.columnOne.Location = new System.Drawing.Point(0, 0);
			this.columnOne.Name = "columnOne";
			this.columnOne.Size = new System.Drawing.Size(100, 40);
			this.columnOne.TabIndex = 0;
			this.columnOne.Text = "Spalte 1";
			this.columnOne.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(100, 0);
			this.splitter.MinExtra = 0;
			this.splitter.MinSize = 80;
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(3, 40);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			// 
			// columnTwo
			// 
			this.columnTwo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.columnTwo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.columnTwo.Location = new System.Drawing.Point(103, 0);
			this.columnTwo.Name = "columnTwo";
			this.columnTwo.Size = new System.Drawing.Size(801, 40);
			this.columnTwo.TabIndex = 2;
			this.columnTwo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// HeaderColumns
			// 
			this.Controls.Add(this.columnTwo);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.columnOne);
			this.Name = "HeaderColumns";
			this.Size = new System.Drawing.Size(904, 40);
			this.ResumeLayout(false);
		}
		#endregion

		public string ColumnOneText
		{
			set
			{
				this.columnOne.Text = value;
			}
		}

		public string ColumnTwoText
		{
			set
			{
				this.columnTwo.Text = value;
			}
		}

		/// <summary>
		/// Exposed so callers can subscribe to its move events or set the divider position from
		/// outside.
		/// </summary>
		public Splitter Splitter
		{
			get
			{
				return this.splitter;
			}
		}

		public void SetBorder(bool setBorder)
		{
			if (setBorder)
			{
				// Docking Left with the second label visible restores the split, while docking
				// Fill with it hidden gives the first label the full width.
				this.columnOne.Dock = DockStyle.Left;
				this.columnTwo.Visible = true;
			}
			else
			{
				this.columnOne.Dock = DockStyle.Fill;
				this.columnTwo.Visible = false;
			}
		}
	}
}
