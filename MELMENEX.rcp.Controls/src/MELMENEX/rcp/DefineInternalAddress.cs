/*
 * Dialog that creates or edits an internal address by editing its number and name. On load it
 * fills the text boxes from Address, then attaches validation and Escape handling to the number
 * box. Validation writes the typed text into Address, rejects numbers already present in
 * InternalAddresses, and remembers the last accepted number so Escape can restore it. The OK
 * button is enabled only while both fields look usable, and clicking it copies both fields into
 * Address. Callers set InternalAddresses (and usually Address and NewAddress) before showing the
 * dialog and read Address afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MELMENEX.rcp.RCPData;
using MELMENEX.pp.Utilities;
using MELMENEX.rcp.Controls;

namespace MELMENEX.rcp
{
	public class DefineInternalAddress : Controls.FormBase
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label stPhrase;
		private System.Windows.Forms.Label stAddress;
		private System.Windows.Forms.Label stName;
		private System.Windows.Forms.Label stInt;
		private System.Windows.Forms.TextBox tbAddress;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.ErrorProvider errorProvider;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// Chooses the dialog title in OnLoad: the create title when true, the edit title
		/// otherwise.
		/// </summary>
		private bool newAddress;
		/// <summary>
		/// Existing addresses searched for duplicates during validation; must be set before the
		/// number box validates, otherwise the foreach throws and the error text is shown.
		/// </summary>
		private rcp.RCPData.InternalAddresses ia;
		/// <summary>
		/// Last address number that passed validation, or the loaded one; Escape in the number box
		/// puts it back.
		/// </summary>
		private uint lastValidNumber = 0;
		/// <summary>
		/// Backing field for Address, created on first read when the caller supplied none.
		/// </summary>
		private rcp.RCPData.InternalAddress address = null;

		public DefineInternalAddress()
		{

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

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.stInt = new System.Windows.Forms.Label();
            this.stName = new System.Windows.Forms.Label();
            this.stAddress = new System.Windows.Forms.Label();
            this.stPhrase = new System.Windows.Forms.Label();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbName);
            this.groupBox1.Controls.Add(this.tbAddress);
            this.groupBox1.Controls.Add(this.stInt);
            this.groupBox1.Controls.Add(this.stName);
            this.groupBox1.Controls.Add(this.stAddress);
            this.groupBox1.Controls.Add(this.stPhrase);
            this.groupBox1.Location = new System.Drawing.Point(13, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(360, 111);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(153, 76);
            this.tbName.MaxLength = 255;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(194, 20);
            this.tbName.TabIndex = 5;
            this.tbName.Text = "";
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // tbAddress
            // 
            this.tbAddress.Location = new System.Drawing.Point(187, 49);
            this.tbAddress.MaxLength = 5;
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(83, 20);
            this.tbAddress.TabIndex = 4;
            this.tbAddress.Text = "";
            this.tbAddress.TextChanged += new System.EventHandler(this.tbAddress_TextChanged);
            // 
            // stInt
            // 
            this.stInt.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.stInt.Location = new System.Drawing.Point(153, 49);
            this.stInt.Name = "stInt";
            this.stInt.Size = new System.Drawing.Size(34, 19);
            this.stInt.TabIndex = 3;
            this.stInt.Text = "int/";
            // 
            // stName
            // 
            this.stName.Location = new System.Drawing.Point(13, 76);
            this.stName.Name = "stName";
            this.stName.Size = new System.Drawing.Size(84, 20);
            this.stName.TabIndex = 2;
            this.stName.Text = "&Name";
            // 
            // stAddress
            // 
            this.stAddress.Location = new System.Drawing.Point(13, 49);
            this.stAddress.Name = "stAddress";
            this.stAddress.Size = new System.Drawing.Size(120, 19);
            this.stAddress.TabIndex = 1;
            this.stAddress.Text = "&Addresse";
            // 
            // stPhrase
            // 
            this.stPhrase.Location = new System.Drawing.Point(13, 21);
            this.stPhrase.Name = "stPhrase";
            this.stPhrase.Size = new System.Drawing.Size(334, 20);
            this.stPhrase.TabIndex = 0;
            this.stPhrase.Text = "Bitte neue interne Verbindung eingeben.";
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(304, 139);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(72, 20);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "&OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(224, 139);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(72, 20);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Abbre&chen";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // DefineInternalAddress
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(393, 167);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefineInternalAddress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Interne Gruppe erstellen";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		
		public bool NewAddress
		{
			get { return newAddress;}
			set { newAddress = value;}
		}

		public rcp.RCPData.InternalAddresses InternalAddresses
		{
			get { return ia;}
			set { ia = value;}
		}


		private uint LastValidNumber
		{
			get { return lastValidNumber;}
			set { lastValidNumber = value;}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Seed the fallback number from the incoming address so Escape before any valid edit
			// restores the original value.
			LastValidNumber = this.Address.Address;
			tbAddress.Text = LastValidNumber.ToString();
			// OK starts disabled, but assigning the name below raises TextChanged when it differs
			// from the current text, which re-runs EnableOK and can enable it again.
			btOK.Enabled = false;
			tbName.Text = this.Address.Name;
			tbAddress.KeyUp += new System.Windows.Forms.KeyEventHandler(tbAddress_KeyUp);
			// Validation handlers are attached here rather than in InitializeComponent, so they
			// are only active once the form has loaded.
			tbAddress.Validating += new System.ComponentModel.CancelEventHandler(tbNumber_Validating);
			tbAddress.Validated += new EventHandler(tbNumber_Validated);

			if(NewAddress)
			{
				this.Text =  ResourceFactory.RManager.GetString("defineInternalAddress_DialogTitleNewInternalAddress_#Interne Gruppe erstellen");
			}
			else
			{
				this.Text = ResourceFactory.RManager.GetString("defineInternalAddress_TitleChangeAction_#Interne Gruppe bearbeiten");

			}
			stPhrase.Text = ResourceFactory.RManager.GetString("defineInternalAddress_Phrase_#Bitte neue interne Verbindung eingeben");
			stAddress.Text = ResourceFactory.RManager.GetString("defineInternalAddress_Address_#Adresse");
			stName.Text = ResourceFactory.RManager.GetString("defineInternalAddress_Name_#Name");
			btOK.Text = ResourceFactory.RManager.GetString("general_ButtonOK_#OK");
			btCancel.Text = ResourceFactory.RManager.GetString("general_ButtonCancel_#Abbruch");

		}
		/// <summary>
		/// Handler to validate the address after changing the content of the textfields
		/// </summary>
		private void tbNumber_Validating(object sender, CancelEventArgs e)
		{
			// check whether the cancel button is targeted
			try
			{

                // Leaving the box toward the Cancel button skips validation, so the user can
                // abandon the dialog with an invalid number.
                if (FocusOnCancelButton())
                {
                    return;
                }

				// Address is updated before the duplicate check, so after a rejected number
				// Address holds the rejected value while LastValidNumber keeps the old one.
				Address.AddressText = tbAddress.Text;

				// check whether the address already exists
				foreach(InternalAddress each in this.InternalAddresses)
				{
					if(each.Address == Address.Address)
					{
						throw new Exception(ResourceFactory.RManager.GetString("defineInternalAddress_#Die Adresse existiert bereits."));
					}
				}
				// Only reached when no existing entry has the same number; e.g. typing 7 with
				// existing 3 and 5 stores 7 here.
				LastValidNumber = Address.Address;
			}
			catch(Exception ex)
			{
				// Any exception, from the assignment above or the duplicate check, keeps focus in
				// the box, selects all its text for retyping and shows the message beside it.
				e.Cancel = true;
				tbAddress.Select(0, tbAddress.Text.Length);
				errorProvider.SetError(this.tbAddress, ex.Message);
			}
		}

		private void tbNumber_Validated(object sender, System.EventArgs e)
		{
			// clear the error message
			errorProvider.SetError(this.tbAddress, "");
		}


		private void EnableOK()
		{
			// Enabled only when the address contains at least one digit and the name is 1 to 255
			// characters long, the same limit as the name box's MaxLength.
			if(tbAddress.Text.Length > 0 && tbName.Text.Length > 0 && Regex.IsMatch(tbAddress.Text, "[0-9]+") && tbName.Text.Length <= 255)
			{
				btOK.Enabled = true;
			}
			else
			{
				btOK.Enabled = false;
			}
		}


		private void tbName_TextChanged(object sender, System.EventArgs e)
		{
			EnableOK();
		}

		private void tbAddress_TextChanged(object sender, System.EventArgs e)
		{
			EnableOK();

		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Both values are written again here because the name is otherwise never copied; the
			// button's OK DialogResult then closes the dialog.
			Address.AddressText = this.tbAddress.Text;
			Address.Name = this.tbName.Text;

		}


		public rcp.RCPData.InternalAddress Address
		{
			get
			{
				// Lazy creation means OnLoad can read Address.Address and Name even when the
				// caller never assigned an address.
				if(address == null)
				{
					address = new rcp.RCPData.InternalAddress();
				}
				return address;
			}
			set { address = value; }
		}

		private void tbAddress_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.Escape:
					// Escape discards the typed text, restores the last accepted number and clears
					// any error icon.
					tbAddress.Text = LastValidNumber.ToString();
					errorProvider.SetError(this.tbAddress, "");
					break;
				default:
					break;
			}			
		}

		/// <summary>
		/// Escape is reported as an input key so it reaches controls as normal input rather than
		/// being handled only as a dialog key.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch(keyData)
			{
				case Keys.Escape:
					return true;
				default:
					return base.IsInputKey (keyData);
			}
		}


	}
}
