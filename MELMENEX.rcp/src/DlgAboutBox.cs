/*
 * Shows an about dialog with the program name, a release date and version read from the executing
 * assembly file, the current computer, user and operating system, a cache notice driven by
 * configuration, and a button that opens the license dialog. InitializeComponent lays out the
 * controls, and the Load handler then overwrites every visible text with a string from
 * ResourceFactory.RManager. Because of that order, the designer texts are shown only if Load does
 * not run.
 */
namespace MELMENEX.rcp {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Diagnostics;

    /// <summary>
    /// Summary description for DlgAboutBox.
    /// </summary>
    public class DlgAboutBox : System.Windows.Forms.Form {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelDateVersion;
        private System.Windows.Forms.Label labelNameOS;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Button btLicenses;
        /// <summary>
        /// Starts hidden in the designer; the Load handler shows it only when the cache setting is
        /// switched on.
        /// </summary>
        private System.Windows.Forms.Label lbCacheDisabled;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public DlgAboutBox() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // Contained components are released only on explicit disposal, never on the finalizer
            // path.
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
            this.labelName = new System.Windows.Forms.Label();
            this.labelDateVersion = new System.Windows.Forms.Label();
            this.labelNameOS = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.btLicenses = new System.Windows.Forms.Button();
            this.lbCacheDisabled = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(496, 184);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(88, 24);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "button1";
            // 
            // labelName
            // 
            this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labelName.Location = new System.Drawing.Point(8, 16);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(352, 40);
            this.labelName.TabIndex = 2;
            this.labelName.Text = "RCP-Tool";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelDateVersion
            // 
            this.labelDateVersion.Location = new System.Drawing.Point(8, 64);
            this.labelDateVersion.Name = "labelDateVersion";
            this.labelDateVersion.Size = new System.Drawing.Size(352, 32);
            this.labelDateVersion.TabIndex = 3;
            this.labelDateVersion.Text = "Ausgabedatum und Version";
            this.labelDateVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelNameOS
            // 
            this.labelNameOS.Location = new System.Drawing.Point(376, 16);
            this.labelNameOS.Name = "labelNameOS";
            this.labelNameOS.Size = new System.Drawing.Size(208, 40);
            this.labelNameOS.TabIndex = 4;
            this.labelNameOS.Text = "Raum Control Panel Version 1.1 Windows 98/ME - Windows NT/2000/XP";
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(376, 72);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(208, 104);
            this.labelInfo.TabIndex = 5;
            this.labelInfo.Text = "label1";
            // 
            // btLicenses
            // 
            this.btLicenses.Location = new System.Drawing.Point(13, 184);
            this.btLicenses.Name = "btLicenses";
            this.btLicenses.Size = new System.Drawing.Size(115, 24);
            this.btLicenses.TabIndex = 6;
            this.btLicenses.Text = "Lizenzbedingungen";
            this.btLicenses.Click += new System.EventHandler(this.btLicenses_Click);
            // 
            // lbCacheDisabled
            // 
            this.lbCacheDisabled.AutoSize = true;
            this.lbCacheDisabled.Location = new System.Drawing.Point(12, 163);
            this.lbCacheDisabled.Name = "lbCacheDisabled";
            this.lbCacheDisabled.Size = new System.Drawing.Size(90, 13);
            this.lbCacheDisabled.TabIndex = 7;
            this.lbCacheDisabled.Text = "Cache is disabled";
            this.lbCacheDisabled.Visible = false;
            // 
            // DlgAboutBox
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(591, 213);
            this.Controls.Add(this.lbCacheDisabled);
            this.Controls.Add(this.btLicenses);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.labelNameOS);
            this.Controls.Add(this.labelDateVersion);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgAboutBox";
            this.ShowInTaskbar = false;
            this.Text = "AboutBox";
            this.Load += new System.EventHandler(this.DlgAboutBox_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void DlgAboutBox_Load(object sender, System.EventArgs e) {
            // Any non-empty value other than "0" shows the notice: "1" or "true" shows it, "0" or
            // a missing key hides it.
            string ecache = System.Configuration.ConfigurationSettings.AppSettings["ProductFactory:CacheSwitchedOff"];
            // The text is set before the visibility check, so the label is ready whether or not it
            // gets shown.
            this.lbCacheDisabled.Text = ResourceFactory.RManager.GetString("dlgAboutBox_#Der Cache ist ausgeschaltet!");

            if ((!string.IsNullOrEmpty(ecache)) && (ecache != "0")) {
                this.lbCacheDisabled.Visible = true;
            }
            else {
                this.lbCacheDisabled.Visible = false;
            }

            // AcceptButton already points at buttonOK, so Enter also takes this DialogResult and
            // closes the dialog.
            buttonOK.Text = ResourceFactory.RManager.GetString("button_#OK");
            // The designer sets no DialogResult for buttonOK; this makes the button close the
            // modal dialog.
            buttonOK.DialogResult = DialogResult.OK;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = ResourceFactory.RManager.GetString("dlgAboutBox_#Info über ...");
            btLicenses.Text = ResourceFactory.RManager.GetString("dlgAboutBox_#Lizenzbedingungen");

            // The date shown is the last write time of the executing assembly file, formatted in
            // the current culture.
            string executableFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executableFile);
            // Only three parts are shown: a file version a.b.c.d appears as a.b.c, without the
            // revision.
            string fileVersion = versionInfo.FileMajorPart + "." + versionInfo.FileMinorPart + "." + versionInfo.FileBuildPart;
            // GetLastWriteTime returns local time, so the date can differ from a UTC date near
            // midnight.
            System.DateTime pd = System.IO.File.GetLastWriteTime(executableFile);
            // The short date of the current culture is the date alone, without a time or an
            // AM/PM marker.
            string date = pd.Date.ToShortDateString();

            // The parts are joined with single spaces, for example "<Ausgabe vom text> <date>
            // <Version text> 2.3.4". The spaces are added even when a resource string comes back
            // empty.
            this.labelDateVersion.Text
                = ResourceFactory.RManager.GetString("labelDateVersion_#Ausgabe vom")
                + " " + date
                + " " + ResourceFactory.RManager.GetString("labelDateVersion_#Version")
                + " " + fileVersion;

            // The product line shows major and minor only, for example a.b.
            this.labelNameOS.Text
                = ResourceFactory.RManager.GetString("labelNameOS_#Raum Control Panel Version")
                + " " + versionInfo.FileMajorPart + "." + versionInfo.FileMinorPart
                + " " + ResourceFactory.RManager.GetString("labelNameOS_#Windows 98/ME - Windows NT/2000/XP");

            // Environment.OSVersion is added through its string form, which holds both platform
            // and version numbers. Lines break with "\n" only, which the label renders as separate
            // lines.
            labelName.Text = ResourceFactory.RManager.GetString("labelName_#RCP-Tool");

            // Shows computer, user and operating system of the running session, one per line.
            this.labelInfo.Text = ResourceFactory.RManager.GetString("labelInfo_#Computername:")
                + " " + SystemInformation.ComputerName + "\n"
                + ResourceFactory.RManager.GetString("labelInfo_#Benutzername:")
                + " " + SystemInformation.UserName + "\n"
                + ResourceFactory.RManager.GetString("labelInfo_#Betriebssystem:")
                + " " + Environment.OSVersion;
        }

        private void btLicenses_Click(object sender, System.EventArgs e) {
            // The license window is opened modally and without an owner, and the about box stays
            // blocked until it closes.
            License license = new License();
            license.ShowDialog();
        }
    }
}
