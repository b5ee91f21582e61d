/*
 * Builds a fixed-size dialog in code, with a read-only, vertically scrolling text box for the
 * terms and an OK button. The title, the terms and the button caption are then looked up by key in
 * ResourceFactory.RManager.
 */
namespace MELMENEX.rcp {
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the licence terms; opened from the about box.
    /// </summary>
    public class License : System.Windows.Forms.Form {
        private System.Windows.Forms.TextBox tbTerms;
        private System.Windows.Forms.Button btOK;

        public License() {
            this.tbTerms = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.tbTerms.Location = new System.Drawing.Point(12, 12);
            this.tbTerms.Size = new System.Drawing.Size(376, 180);
            this.tbTerms.Multiline = true;
            this.tbTerms.ReadOnly = true;
            this.tbTerms.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // When the form is shown with ShowDialog, clicking this button closes it with
            // DialogResult.OK and no click handler is needed. Making it the AcceptButton lets
            // Enter do the same.
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(308, 204);
            this.btOK.Size = new System.Drawing.Size(80, 24);
            this.AcceptButton = this.btOK;
            this.ClientSize = new System.Drawing.Size(400, 240);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.tbTerms, this.btOK });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            // CenterParent only takes effect for ShowDialog, where it centres the dialog on its
            // owner.
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

            this.Text = ResourceFactory.RManager.GetString("license_Title_#Lizenzbedingungen");
            this.tbTerms.Text = ResourceFactory.RManager.GetString("license_Text_#Die Nutzung dieses Programms unterliegt den Lizenzbedingungen des Herstellers.");
            this.btOK.Text = ResourceFactory.RManager.GetString("buttonOK_#&OK");
        }
    }
}
