/*
 * Shows a device's room, installation place and physical address, and on OK writes the changed
 * address and installation place back through the plug-in events and into the device data. OnLoad
 * reads the current values from PlugInData. When the address box loses focus, tbAddress_Validating
 * checks the format, then asks the host whether the address can be set; IsUnique then sets the
 * stored address again. The physicalAddress field keeps the address shown at load until OK
 * replaces it with the accepted text, and Address exposes it to the caller.
 */
namespace MELMENEX.rcp {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using MELMENEX.rcp.Controls;
    using MELMENEX.rcp.PlugInCommunication;
    using MELMENEX.pp.Utilities;
    using MELMENEX.pp.BLogic;
    using I = MELMENEX.rcp.RCPData.InnerProject;

    /// <summary>
    /// Summary description for DlgDeviceSettings.
    /// </summary>
    public class DlgDeviceSettings : FormBase {
        private System.Windows.Forms.GroupBox groupBoxDeviceSettings;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.TextBox tbAddress;
        private System.Windows.Forms.TextBox tbLocation;
        private System.Windows.Forms.TextBox tbRoom;
        private System.Windows.Forms.Label lbAddress;
        private System.Windows.Forms.Label lbLocation;
        private System.Windows.Forms.Label lbRoom;
        private System.Windows.Forms.Label lbAddressRange;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Must be assigned before the dialog is shown, because OnLoad, IsUnique and btOK_Click all
        /// read it without a null check.
        /// </summary>
        public PlugInData PlugInData;
        /// <summary>
        /// Holds the address as text; it is the value IsUnique sets again after each test, and it
        /// changes only in btOK_Click.
        /// </summary>
        string physicalAddress;

        public DlgDeviceSettings() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.groupBoxDeviceSettings = new System.Windows.Forms.GroupBox();
            this.lbAddressRange = new System.Windows.Forms.Label();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.tbLocation = new System.Windows.Forms.TextBox();
            this.tbRoom = new System.Windows.Forms.TextBox();
            this.lbAddress = new System.Windows.Forms.Label();
            this.lbLocation = new System.Windows.Forms.Label();
            this.lbRoom = new System.Windows.Forms.Label();
            this.groupBoxDeviceSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(160, 136);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(88, 24);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(256, 136);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Abbrechen";
            // 
            // groupBoxDeviceSettings
            // 
            this.groupBoxDeviceSettings.Controls.Add(this.lbAddressRange);
            this.groupBoxDeviceSettings.Controls.Add(this.tbAddress);
            this.groupBoxDeviceSettings.Controls.Add(this.tbLocation);
            this.groupBoxDeviceSettings.Controls.Add(this.tbRoom);
            this.groupBoxDeviceSettings.Controls.Add(this.lbAddress);
            this.groupBoxDeviceSettings.Controls.Add(this.lbLocation);
            this.groupBoxDeviceSettings.Controls.Add(this.lbRoom);
            this.groupBoxDeviceSettings.Location = new System.Drawing.Point(8, 8);
            this.groupBoxDeviceSettings.Name = "groupBoxDeviceSettings";
            this.groupBoxDeviceSettings.Size = new System.Drawing.Size(328, 120);
            this.groupBoxDeviceSettings.TabIndex = 2;
            this.groupBoxDeviceSettings.TabStop = false;
            this.groupBoxDeviceSettings.Text = "groupBoxDeviceSettings";
            // 
            // lbAddressRange
            // 
            this.lbAddressRange.Location = new System.Drawing.Point(216, 88);
            this.lbAddressRange.Name = "lbAddressRange";
            this.lbAddressRange.Size = new System.Drawing.Size(96, 24);
            this.lbAddressRange.TabIndex = 6;
            this.lbAddressRange.Text = "[1.1.0 - 7.15.254]";
            // 
            // tbAddress
            // 
            this.tbAddress.Location = new System.Drawing.Point(128, 90);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(72, 20);
            this.tbAddress.TabIndex = 5;
            this.tbAddress.Text = "";
            this.tbAddress.Validating += new System.ComponentModel.CancelEventHandler(this.tbAddress_Validating);
            // 
            // tbLocation
            // 
            this.tbLocation.Location = new System.Drawing.Point(128, 58);
            this.tbLocation.Name = "tbLocation";
            this.tbLocation.Size = new System.Drawing.Size(184, 20);
            this.tbLocation.TabIndex = 4;
            this.tbLocation.Text = "";
            // 
            // tbRoom
            // 
            this.tbRoom.Enabled = false;
            this.tbRoom.Location = new System.Drawing.Point(128, 26);
            this.tbRoom.Name = "tbRoom";
            this.tbRoom.ReadOnly = true;
            this.tbRoom.Size = new System.Drawing.Size(184, 20);
            this.tbRoom.TabIndex = 3;
            this.tbRoom.Text = "";
            // 
            // lbAddress
            // 
            this.lbAddress.Location = new System.Drawing.Point(16, 88);
            this.lbAddress.Name = "lbAddress";
            this.lbAddress.Size = new System.Drawing.Size(104, 24);
            this.lbAddress.TabIndex = 2;
            this.lbAddress.Text = "Adresse";
            // 
            // lbLocation
            // 
            this.lbLocation.Location = new System.Drawing.Point(16, 56);
            this.lbLocation.Name = "lbLocation";
            this.lbLocation.Size = new System.Drawing.Size(104, 24);
            this.lbLocation.TabIndex = 1;
            this.lbLocation.Text = "Einbauort";
            // 
            // lbRoom
            // 
            this.lbRoom.Location = new System.Drawing.Point(16, 24);
            this.lbRoom.Name = "lbRoom";
            this.lbRoom.Size = new System.Drawing.Size(104, 24);
            this.lbRoom.TabIndex = 0;
            this.lbRoom.Text = "Raum";
            // 
            // DlgDeviceSettings
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(346, 174);
            this.Controls.Add(this.groupBoxDeviceSettings);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgDeviceSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DlgDeviceSettings";
            this.groupBoxDeviceSettings.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            this.Text = ResourceFactory.RManager.GetString("dlgDevSettings_#Geräte-Einstellungen");
            this.btOK.Text = ResourceFactory.RManager.GetString("general_ButtonOK_#OK");
            this.btCancel.Text = ResourceFactory.RManager.GetString("general_ButtonCancel_#Abbruch");
            this.lbAddress.Text = ResourceFactory.RManager.GetString("dlgDevSettings_#Adresse:");
            this.lbLocation.Text = ResourceFactory.RManager.GetString("dlgDevSettings_#Einbauort:");
            this.lbRoom.Text = ResourceFactory.RManager.GetString("dlgDevSettings_#Raum:");
            this.lbAddressRange.Text = ResourceFactory.RManager.GetString("dlgDevSettings_#&[1.1.0 - 7.15.254]");
            this.groupBoxDeviceSettings.Text = ResourceFactory.RManager.GetString("dlgDevSettings_#Einstellungen");

            // The box starts with the device's current address, so leaving it unchanged passes
            // both checks and writes the same address back.
            tbAddress.Text = PhysicalAddress.ConvertToString(((IDevice)PlugInData.Device).PhysAddr);
            physicalAddress = tbAddress.Text;

            tbRoom.Text = PlugInData.RoomName;
            tbLocation.Text = PlugInData.installationPlace;

        }

        //Fehlerbehandlung fr Fehleingaben !!!
        private void ShowMessage(string msg) {
            string caption =
                ResourceFactory.RManager.GetString("msgBoxResetCaption_#Hinweis");
            MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            // Selects the whole address so the user can type over the rejected entry at once.
            tbAddress.Select(0, tbAddress.Text.Length);
        }

        private void tbAddress_Validating(object sender, CancelEventArgs e) {
            // When FocusOnCancelButton returns true, validation is skipped, so the input is not
            // checked before cancelling.
            if (FocusOnCancelButton()) {
                return;
            }
            
            string address = tbAddress.Text;

            // Check General Format: [z.z.z]
            if (!PhysicalAddress.IsValid(address)) {
                // Setting Cancel keeps the focus in the address box until the entry is corrected.
                e.Cancel = true;
                ShowMessage(ResourceFactory.RManager.GetString("msgBoxFormatWarning_#Bitte überprüfen Sie das Format bzw. den Gültigkeitsbereich der eingegebenen physikalischen Adresse."));
                return;
            }

            // Check if address is unique
            if (!this.IsUnique(address)) {
                e.Cancel = true;
                ShowMessage(ResourceFactory.RManager.GetString("msgBoxOpenWarning_#Die physikalische Adresse ist bereits vergeben."));
                return;
            }
        }

        // Tests, ob der Aufruf von SetPhysAddr erfolgreich ist
        private bool IsUnique(string address) {
            //Setzen der zwischengespeicherten physikalischen Adresse
            PlugInEvents events = new PlugInEvents(this.PlugInData.HostDispatch, this.PlugInData.PlugInVersion);

            // The result of setting the candidate address on the host is the uniqueness answer.
            int tempAddr = PhysicalAddress.ConvertToInt32(address);
            bool returnValue = events.SetPhysAddr(tempAddr);
            // Sets the stored address (Address) again, so that testing leaves the host at the
            // address it had before this test, not at the candidate.
            events.SetPhysAddr(PhysicalAddress.ConvertToInt32(Address));
            return returnValue;
        }

        public string Address {
            get { return physicalAddress; }
        }

        private void btOK_Click(object sender, System.EventArgs e) {

            // Taking the text here makes Address return the accepted value once the dialog closes
            // with OK, since btOK also carries DialogResult.OK.
            physicalAddress = tbAddress.Text;
            PlugInEvents events = new PlugInEvents(this.PlugInData.HostDispatch, this.PlugInData.PlugInVersion);

            //
            //Einstellungen festhalten
            //
            int address = PhysicalAddress.ConvertToInt32(this.physicalAddress);
            events.SetPhysAddr(address);
            events.SetInstallationPlace(this.tbLocation.Text);

            //
            //Einstellungen für das Innenprojekt merken
            //
            ((IDevice)PlugInData.Device).PhysAddr = address;

            // Stores the same number in PlugInData as well as in the device, so both hold the new
            // address.
            PlugInData.PhysAddress = address;
        }
    }
}
