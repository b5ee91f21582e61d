/*
 * Shows the auto-save settings dialog. On load it fills its captions through RManager, reads
 * AutoSave and AutoSaveTime from the current user's registry key and clamps the interval to 1..60.
 * The check box enables the interval field. OK writes both values back, creating the key if
 * needed, and Cancel closes without writing.
 */
namespace MELMENEX.rcp {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// Auto-save on or off and its interval in minutes, kept in the registry values AutoSave and
    /// AutoSaveTime that MainForm_Load creates.
    /// </summary>
    public class DlgSettings : System.Windows.Forms.Form {
        private const string RegistryKeyName = @"Software\BelveRix Elektro\Raum Control Panel";
        private System.Windows.Forms.CheckBox cbAutoSave;
        private System.Windows.Forms.Label lbAutoSaveTime;
        private System.Windows.Forms.NumericUpDown nudAutoSaveTime;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;

        public DlgSettings() {
            InitializeComponent();
        }

        public bool AutoSave {
            get { return cbAutoSave.Checked; }
        }

        /// <summary>
        /// Minutes between two automatic saves.
        /// </summary>
        public decimal AutoSaveTime {
            get { return nudAutoSaveTime.Value; }
        }

        private void InitializeComponent() {
            this.cbAutoSave = new System.Windows.Forms.CheckBox();
            this.lbAutoSaveTime = new System.Windows.Forms.Label();
            this.nudAutoSaveTime = new System.Windows.Forms.NumericUpDown();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.cbAutoSave.Location = new System.Drawing.Point(12, 12);
            this.cbAutoSave.Size = new System.Drawing.Size(260, 24);
            this.cbAutoSave.CheckedChanged += new System.EventHandler(this.cbAutoSave_CheckedChanged);
            this.lbAutoSaveTime.Location = new System.Drawing.Point(28, 44);
            this.lbAutoSaveTime.Size = new System.Drawing.Size(160, 20);
            this.nudAutoSaveTime.Location = new System.Drawing.Point(192, 42);
            this.nudAutoSaveTime.Size = new System.Drawing.Size(60, 20);
            this.nudAutoSaveTime.Minimum = 1;
            this.nudAutoSaveTime.Maximum = 60;
            this.btOK.Location = new System.Drawing.Point(96, 80);
            this.btOK.Size = new System.Drawing.Size(80, 24);
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(184, 80);
            this.btCancel.Size = new System.Drawing.Size(80, 24);
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(280, 116);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.cbAutoSave, this.lbAutoSaveTime, this.nudAutoSaveTime, this.btOK, this.btCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.DlgSettings_Load);
        }

        private void DlgSettings_Load(object sender, System.EventArgs e) {
            this.Text = ResourceFactory.RManager.GetString("dlgSettings_Title_#Einstellungen");
            this.cbAutoSave.Text = ResourceFactory.RManager.GetString("dlgSettings_AutoSave_#Projekt automatisch sichern");
            this.lbAutoSaveTime.Text = ResourceFactory.RManager.GetString("dlgSettings_AutoSaveTime_#Intervall in Minuten:");
            this.btOK.Text = ResourceFactory.RManager.GetString("buttonOK_#&OK");
            this.btCancel.Text = ResourceFactory.RManager.GetString("buttonCancel_#Abbre&chen");

            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyName);
            if (key != null) {
                cbAutoSave.Checked = (int)key.GetValue("AutoSave", 1) != 0;
                // NumericUpDown rejects a Value outside Minimum..Maximum, so a stored 90 becomes
                // 60 and a stored 0 becomes 1.
                nudAutoSaveTime.Value = Math.Max(nudAutoSaveTime.Minimum, Math.Min(nudAutoSaveTime.Maximum, (int)key.GetValue("AutoSaveTime", 1)));
                key.Close();
            }
            // When Checked stays false, CheckedChanged never fires, so this line puts the field in
            // step for that case too.
            nudAutoSaveTime.Enabled = cbAutoSave.Checked;
        }

        private void cbAutoSave_CheckedChanged(object sender, System.EventArgs e) {
            nudAutoSaveTime.Enabled = cbAutoSave.Checked;
        }

        private void btOK_Click(object sender, System.EventArgs e) {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyName);
            key.SetValue("AutoSave", AutoSave ? 1 : 0);
            // Storing an int keeps the value readable by the (int) cast in DlgSettings_Load.
            key.SetValue("AutoSaveTime", (int)AutoSaveTime);
            key.Close();
            // btOK has no DialogResult of its own, so the dialog closes only here, after both
            // values are written.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
