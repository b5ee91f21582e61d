/*
 * A modal dialog that lists the language names passed in through Languages and reports the chosen
 * one through Language. OnLoad fills the list and preselects the first entry. OK or a double-click
 * copies the selected entry, sets DialogResult to OK and closes the form. Languages must be set
 * before the form is shown, because OnLoad reads it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MELMENEX.rcp.RCPTypes;
using ResourceFactory;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Summary description for SelectLanguage.
	/// </summary>
	public class SelectLanguage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btOK;
		/// <summary>
		/// A ListBox whose item indexes match the languages array one to one, which GetSelection
		/// relies on.
		/// </summary>
		private System.Windows.Forms.ListBox cbLanguages;
		private System.ComponentModel.Container components = null;

		private string[] languages = null;
		private string language= null;

		#region Designer generated methods
		public SelectLanguage()
		{
			//
			// Required for Windows Form Designer support
			//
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btOK = new System.Windows.Forms.Button();
			this.cbLanguages = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(216, 16);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 20);
			this.btOK.TabIndex = 15;
			this.btOK.Text = "&OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// cbLanguages
			// 
			this.cbLanguages.Location = new System.Drawing.Point(8, 16);
			this.cbLanguages.Name = "cbLanguages";
			this.cbLanguages.Size = new System.Drawing.Size(200, 121);
			this.cbLanguages.TabIndex = 16;
			this.cbLanguages.DoubleClick += new System.EventHandler(this.cbLanguages_DoubleClick);
			// 
			// SelectLanguage
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 150);
			this.ControlBox = false;
			this.Controls.Add(this.cbLanguages);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectLanguage";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SelectLanguage";
			this.ResumeLayout(false);

		}
		#endregion

		#endregion Designer generated methods


		#region API
		public string[] Languages
		{
			set
			{
				languages = value;
			}
		}

		public string Language
		{
			get
			{
				return language;
			}
		}
		#endregion API


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			
			this.btOK.Text = RManager.GetString("general_ButtonOK_#OK");
			this.Text = RManager.GetString("selectLanguage_Title_#Sprachauswahl");

			// Language already holds the first entry before any choice is made. With an empty
			// array it stays null.
			if (languages.Length > 0)
			{
				language = languages[0];
			}

			foreach (string s in languages)
			{
				cbLanguages.Items.Add(s);
			}
			if (cbLanguages.Items.Count > 0)
			{
				cbLanguages.SelectedIndex = 0;
			}
		}


		#region Events
		private void btOK_Click(object sender, System.EventArgs e)
		{
			GetSelection();
		}

		private void cbLanguages_DoubleClick(object sender, System.EventArgs e)
		{
			GetSelection();
		}

		private void GetSelection()
		{
			// With an empty list nothing is chosen, and this method neither sets DialogResult nor
			// closes the form.
			if (cbLanguages.Items.Count == 0)
			{
				return;
			}
			language = languages[cbLanguages.SelectedIndex];
			DialogResult = DialogResult.OK;
			Close();
		}
		#endregion Events
	}
}
