/*
 * Asks whether a template is imported with or without its group addresses. The caller can preset
 * and enable either radio button before showing the dialog and reads the choice afterwards through
 * the Get methods. On Load the designer placeholder texts are replaced by strings from
 * ResourceFactory, and the form gets a fixed dialog border. OK and Cancel close the dialog through
 * their DialogResult values.
 */
namespace MELMENEX.rcp {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Summary description for DlgImport.
    /// </summary>
    public class DlgImport : System.Windows.Forms.Form {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelInfoText5;
        private System.Windows.Forms.Label labelInfoText4;
        private System.Windows.Forms.Label labelInfoText3;
        private System.Windows.Forms.Label labelInfoText2;
        /// <summary>
        /// Both radio buttons sit directly on the form, so WinForms treats them as one group, and
        /// checking one by the user unchecks the other.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonImportWithoutGA;
        private System.Windows.Forms.RadioButton radioButtonImportWithGA;
        private System.Windows.Forms.Label labelInfoText1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public DlgImport() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) {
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
        private void InitializeComponent() {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelInfoText5 = new System.Windows.Forms.Label();
            this.labelInfoText4 = new System.Windows.Forms.Label();
            this.labelInfoText3 = new System.Windows.Forms.Label();
            this.labelInfoText2 = new System.Windows.Forms.Label();
            this.radioButtonImportWithoutGA = new System.Windows.Forms.RadioButton();
            this.radioButtonImportWithGA = new System.Windows.Forms.RadioButton();
            this.labelInfoText1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(112, 288);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(96, 24);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(224, 288);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(96, 24);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            // 
            // labelInfoText5
            // 
            this.labelInfoText5.Location = new System.Drawing.Point(24, 128);
            this.labelInfoText5.Name = "labelInfoText5";
            this.labelInfoText5.Size = new System.Drawing.Size(392, 48);
            this.labelInfoText5.TabIndex = 7;
            this.labelInfoText5.Text = "labe1";
            // 
            // labelInfoText4
            // 
            this.labelInfoText4.Location = new System.Drawing.Point(24, 96);
            this.labelInfoText4.Name = "labelInfoText4";
            this.labelInfoText4.Size = new System.Drawing.Size(392, 32);
            this.labelInfoText4.TabIndex = 6;
            this.labelInfoText4.Text = "labe1";
            // 
            // labelInfoText3
            // 
            this.labelInfoText3.Location = new System.Drawing.Point(24, 80);
            this.labelInfoText3.Name = "labelInfoText3";
            this.labelInfoText3.Size = new System.Drawing.Size(392, 16);
            this.labelInfoText3.TabIndex = 5;
            this.labelInfoText3.Text = "labe1";
            // 
            // labelInfoText2
            // 
            this.labelInfoText2.Location = new System.Drawing.Point(24, 32);
            this.labelInfoText2.Name = "labelInfoText2";
            this.labelInfoText2.Size = new System.Drawing.Size(392, 32);
            this.labelInfoText2.TabIndex = 4;
            this.labelInfoText2.Text = "labe1";
            // 
            // radioButtonImportWithoutGA
            // 
            this.radioButtonImportWithoutGA.Location = new System.Drawing.Point(24, 192);
            this.radioButtonImportWithoutGA.Name = "radioButtonImportWithoutGA";
            this.radioButtonImportWithoutGA.Size = new System.Drawing.Size(392, 24);
            this.radioButtonImportWithoutGA.TabIndex = 8;
            this.radioButtonImportWithoutGA.Text = "radioButtonImportWithoutGroupAddresses";
            // 
            // radioButtonImportWithGA
            // 
            this.radioButtonImportWithGA.Location = new System.Drawing.Point(24, 224);
            this.radioButtonImportWithGA.Name = "radioButtonImportWithGA";
            this.radioButtonImportWithGA.Size = new System.Drawing.Size(392, 24);
            this.radioButtonImportWithGA.TabIndex = 9;
            this.radioButtonImportWithGA.Text = "radioButtonImportWithGroupAddresses";
            // 
            // labelInfoText1
            // 
            this.labelInfoText1.Location = new System.Drawing.Point(24, 16);
            this.labelInfoText1.Name = "labelInfoText1";
            this.labelInfoText1.Size = new System.Drawing.Size(392, 16);
            this.labelInfoText1.TabIndex = 3;
            this.labelInfoText1.Text = "labe1";
            // 
            // DlgImport
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(432, 318);
            this.Controls.Add(this.labelInfoText5);
            this.Controls.Add(this.labelInfoText4);
            this.Controls.Add(this.labelInfoText3);
            this.Controls.Add(this.labelInfoText2);
            this.Controls.Add(this.radioButtonImportWithoutGA);
            this.Controls.Add(this.radioButtonImportWithGA);
            this.Controls.Add(this.labelInfoText1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.HelpButton = true;
            this.Name = "DlgImport";
            this.Text = "DlgImport";
            this.Load += new System.EventHandler(this.DlgImport_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Replaces every caption at load time. Texts set in the designer, such as "labe1" or the
        /// radio button names, are therefore never shown.
        /// </summary>
        private void DlgImport_Load(object sender, System.EventArgs e) {
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Text = ResourceFactory.RManager.GetString("DlgImportTitle_#Vorlage importieren");
            this.buttonOK.Text = ResourceFactory.RManager.GetString("buttonOK_#&OK");
            this.buttonCancel.Text = ResourceFactory.RManager.GetString("buttonCancel_#Abbre&chen");
            this.radioButtonImportWithoutGA.Text = ResourceFactory.RManager.GetString("radioButtonImportWithoutGroupAddress_#&Import ohne Gruppenadressen");
            this.radioButtonImportWithGA.Text = ResourceFactory.RManager.GetString("radioButtonImportWithGroupAddress_#Import &mit Gruppenadressen");
            this.labelInfoText1.Text = ResourceFactory.RManager.GetString("labelInfoText1_#Importieren ohne Gruppenadressen:");
            this.labelInfoText2.Text = ResourceFactory.RManager.GetString("labelInfoText2_#Die projektierten Daten werden importiert, Gruppenadressen werden nicht berücksichtigt.");
            this.labelInfoText3.Text = ResourceFactory.RManager.GetString("labelInfoText3_#Importieren mit Gruppenadressen:");
            this.labelInfoText4.Text = ResourceFactory.RManager.GetString("labelInfoText4_#Bei dem Import werden aus der Vorlage alle Daten inklusive der verbundenen Gruppenadressen berücksichtigt.");
            this.labelInfoText5.Text = ResourceFactory.RManager.GetString("labelInfoText5_#Beachten sie bitte, dass bei dieser Option ALLE in der Vorlage verbundenen Gruppenadressen im Projekt vorhanden sein müssen, da der Import sonst mit einem Fehler abgebrochen wird.");
        }

        /// <summary>
        /// Returns the live Checked state, so it must be read before the dialog is disposed.
        /// </summary>
        public bool GetImportWithGroupAddressState() {
            return radioButtonImportWithGA.Checked;
        }

        /// <summary>
        /// Passing false only clears this button and checks neither of the two, so after this call
        /// both Get methods can return false.
        /// </summary>
        public void SetImportWithGroupAddressState(bool CheckState) {
            radioButtonImportWithGA.Checked = CheckState;
        }

        /// <summary>
        /// Disables only the input. A button that is already checked stays checked and is still
        /// reported as the choice.
        /// </summary>
        public void EnableImportWithGroupAddress(bool Enable) {
            radioButtonImportWithGA.Enabled = Enable;
        }

        public bool GetImportWithoutGroupAddressState() {
            return radioButtonImportWithoutGA.Checked;
        }

        public void SetImportWithoutGroupAddressState(bool CheckState) {
            radioButtonImportWithoutGA.Checked = CheckState;
        }

        public void EnableImportWithoutGroupAddress(bool Enable) {
            radioButtonImportWithoutGA.Enabled = Enable;
        }
    }
}
