/*
 * Handles the function view menu, the preview toggle and the Edit menu's import items of the main
 * window. Menu items from index 2 onward each stand for one device group and control a pair of
 * bottom toolbar buttons plus the group's rows in GridFunctionView. Item 0 shows every group
 * again, and the preview opens only after it has been clicked. SimulationFile picks the simulator
 * executable from GetCode. mainMenuEdit_Popup shows the import items only when the project
 * supports user bitmaps and picture import is defined.
 */
namespace MELMENEX.rcp {
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using MELMENEX.pp.BLogic;
    using MELMENEX.rcp.Controls;
    using System.Net.Sockets;
    using MELMENEX.rcp.RCPData;

    /// <summary>
    /// MainForm: Das Hauptfenster der MELMENEX.rcp - Anwendung.
    /// </summary>
    public partial class MainForm : Form {

        /// <summary>
        /// Toggles one group. The check mark is flipped first and flipped back when
        /// GridFunctionView.HideDevice reports failure. With no toolbar buttons nothing happens.
        /// </summary>
        private void menuItem_Click(object sender, System.EventArgs e) {
            if (toolBarBottom.Buttons.Count == 0) {
                return;
            }
            MenuItem menuItem = (MenuItem)sender;
            menuItem.Checked = !menuItem.Checked;

            //Wenn deaktivieren
            if (!menuItem.Checked) {
                // Each group owns two toolbar buttons. Item index 2 maps to buttons 0 and 1, index
                // 3 to buttons 2 and 3, so indexes below 2 must never reach here.
                toolBarBottom.Buttons[2 * menuItem.Index - 4].Visible = false;
                toolBarBottom.Buttons[2 * menuItem.Index - 3].Visible = false;

                //Ausblenden von Gruppen
                IDevicesList devicesList = InnerProject.RCPDevicesList;
                IDevice fromDevice = null;
                IDevice toDevice = null;

                bool requestedDeviceFound = false;
                // Finds the device whose text matches the menu item and the device that follows
                // it. toDevice stays null for the last device, and both stay null when nothing
                // matches.
                foreach (IDevice device in devicesList) {
                    if (requestedDeviceFound) {
                        toDevice = device;
                        break;
                    }

                    if (device.TextItem == menuItem.Text) {
                        fromDevice = device;
                        requestedDeviceFound = true;
                    }
                }

                //Wenn Loeschen nicht funktioniert
                if (!functionView.GridFunctionView.HideDevice(fromDevice, toDevice, true)) {
                    // Restore the check mark and the group's buttons, so the menu and the toolbar
                    // still show the group as visible.
                    menuItem.Checked = !menuItem.Checked;
                    toolBarBottom.Buttons[2 * menuItem.Index - 4].Visible = true;
                    toolBarBottom.Buttons[2 * menuItem.Index - 3].Visible = true;
                    return;
                }
            }
            else {
                toolBarBottom.Buttons[2 * menuItem.Index - 4].Visible = true;
                toolBarBottom.Buttons[2 * menuItem.Index - 3].Visible = true;

                //Einblenden von Gruppen
                IDevicesList devicesList = InnerProject.RCPDevicesList;
                // Every device with a matching text is shown again, and each failure flips the
                // check mark once more.
                foreach (IDevice device in devicesList) {
                    if (device.TextItem == menuItem.Text) {
                        //Wenn Einblenden nicht funktioniert
                        if (!functionView.GridFunctionView.HideDevice(device, null, false)) {
                            menuItem.Checked = !menuItem.Checked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every group item from index 2 on as checked, shows its two toolbar buttons and
        /// asks the grid to show its devices. Item 0 gets its localized caption in every case.
        /// </summary>
        private void menuItem1_Click(object sender, System.EventArgs e) {
            foreach (MenuItem menuItem in mainMenuFunctionView.MenuItems) {
                // The toolbar check sits inside the loop, so with no toolbar buttons no group is
                // touched, but item 0 is still relabelled.
                if (menuItem.Index != 0 && menuItem.Index != 1 && toolBarBottom.Buttons.Count > 0) {
                    menuItem.Checked = true;
                    toolBarBottom.Buttons[2 * menuItem.Index - 4].Visible = true;
                    toolBarBottom.Buttons[2 * menuItem.Index - 3].Visible = true;

                    //Einblenden von Gruppen
                    IDevicesList devicesList = InnerProject.RCPDevicesList;
                    foreach (IDevice device in devicesList) {
                        if (device.TextItem == menuItem.Text) {
                            //Wenn Einblenden nicht funktioniert
                            if (!functionView.GridFunctionView.HideDevice(device, null, false)) {
                                menuItem.Checked = !menuItem.Checked;
                            }
                        }
                    }
                }
                if (menuItem.Index == 0) {
                    menuItem.Text = ResourceFactory.RManager.GetString("menu_#&Alle Funktionen anzeigen");
                }
            }
        }

        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
        }

        /// <summary>
        /// Sequential layout mirrors the Win32 COPYDATASTRUCT; lpData is marshalled as a pointer to
        /// an ANSI string, and cbData is its byte length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        private string SimulationFile {
            get {
                int code = this.GetCode();
                string result;
                // Picks the executable from the value GetCode returns. For example, 10 falls in 7
                // to 12 and gives SimulationWithUnicode.exe, while 20 gives Simulation.exe.
                if (code >= 13 && code <= 18) {
                    result = "SimulationWithUnicode102.exe";
                } else if (code >= 7 && code <= 12) {
                    result = "SimulationWithUnicode.exe";
                }
                else {
                    result = "Simulation.exe";
                }
                return result;
            }
        }

        private void mainMenuShowPreview_Click(object sender, System.EventArgs e) {
            //Prüfen ob Simulationsprogamm läuft
            this.fileNumber = 0L;
            if (Preview.IsOpen()) {
                mainMenuFunctionView.Enabled = true;
                Preview.Close();
                return;
            }

            //Alle Sichtbarkeiten auf VISIBLE stellen
            mainMenuFunctionView.MenuItems[0].PerformClick();
            // The group menu stays locked while the preview runs, so the visibility set by item 0
            // cannot change.
            mainMenuFunctionView.Enabled = false;

            //Datei schreiben und Simulationsprogram starten
            Preview.Open(this.SimulationFile);
            // Each opening creates a new one-second timer whose Tick goes to timeDelay_Tick.
            timerDelay = new System.Windows.Forms.Timer();
            timerDelay.Interval = 1000;
            timerDelay.Start();
            timerDelay.Tick += new EventHandler(timeDelay_Tick);
        }

        private void mainMenu_Symbol_import_Click(object sender, System.EventArgs e) {
            // When SymbolManagement returns false, nothing is redrawn.
            if (!RCPData.InnerProject.RCPUserBitmaps.SymbolManagement()) {
                //Nichts tun
                return;
            }
            //Selektiertes Geraet neu zeichnen
            IDevice device = functionView.GridFunctionView.GetActiveDevice();
            if (device != null) {
                // Passes the active device as sender, so only that device is redrawn.
                MainForm_ProjectChanged(device, EventArgs.Empty);
            }
        }

        private void mainMenu_Picture_import_Click(object sender, System.EventArgs e) {
            RCPPictures.PictureManagement();
        }

        private void mainMenuEdit_Popup(object sender, System.EventArgs e) {
            if (RCPData.InnerProject.RCPSupports.SupportsUserBitmap) {
                mainMenu_Symbol_import.Visible = true;
                menuItem3.Visible = true;
                menuItem4.Visible = true;
                mainMenu_Picture_import.Visible = true;
            }
            else {
                mainMenu_Symbol_import.Visible = false;
                menuItem3.Visible = false;
                menuItem4.Visible = false;
                mainMenu_Picture_import.Visible = false;
            }
            // Runs after the support check, so the picture items stay hidden without a defined
            // import even when user bitmaps are supported.
            if (!RCPPictures.IsImportDefined()) {
                menuItem4.Visible = false;
                mainMenu_Picture_import.Visible = false;
            }
        }
    }
}
