/*
 * Shows the communication flags of one ICommunicationObject in a two-column grid, lets the user
 * switch each flag between localized On and Off strings, and writes the choices back to the object
 * on OK. The caller must set ComObject before the form loads, because OnLoad reads it to build the
 * rows. OnLoad builds the grid and records each flag's row in fields. GetFlagStateEditor creates
 * each combo-box cell from the object's current value and sets the stateOn and stateOff strings.
 * btOK_Click then compares the cell values with those strings to set the properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Reflection;

using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Zusammenfassende Beschreibung für ObjectSettings.
	/// </summary>
	public class ObjectSettings : System.Windows.Forms.Form
	{
		private SourceGrid2.Grid grid;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Panel panel1;


		private System.ComponentModel.IContainer components;

		public ObjectSettings()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose, not from the finalizer
			// path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.grid = new SourceGrid2.Grid();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AutoSizeMinHeight = 20;
			this.grid.AutoSizeMinWidth = 20;
			this.grid.AutoStretchColumnsToFitWidth = false;
			this.grid.AutoStretchRowsToFitHeight = false;
			this.grid.BackColor = System.Drawing.Color.White;
			this.grid.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
			this.grid.CustomSort = false;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.FocusStyle = SourceGrid2.FocusStyle.None;
			this.grid.GridToolTipActive = true;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(256, 176);
			this.grid.SpecialKeys = SourceGrid2.GridSpecialKeys.Default;
			this.grid.TabIndex = 0;
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(213, 215);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(63, 20);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "&OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(133, 215);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(67, 20);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Abbrechen";
			// 
			// panel1
			// 
			this.panel1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.grid);
			this.panel1.Location = new System.Drawing.Point(13, 14);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(260, 180);
			this.panel1.TabIndex = 0;
			// 
			// ObjectSettings
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(294, 251);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ObjectSettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ObjectSettings";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The object being edited: set through ComObject before the dialog is shown, read by
		/// OnLoad and GetFlagStateEditor, and updated by btOK_Click.
		/// </summary>
		private ICommunicationObject comObject;
		public ICommunicationObject ComObject
		{
			set
			{
				comObject = value;
			}
			get{return(comObject);}
		}

		/// <summary>
		/// Sorting is turned off, so clicking a label cannot reorder the fixed flag rows.
		/// </summary>
		private SourceGrid2.Cells.Real.ColumnHeader ColumnHeader(string name)
		{
			SourceGrid2.Cells.Real.ColumnHeader columnHeader = new SourceGrid2.Cells.Real.ColumnHeader(name);
			columnHeader.EnableSort = false;
			return(columnHeader);
		}

		
		/// <summary>
		/// Grid row of each flag, recorded by OnLoad so that btOK_Click reads the matching cell;
		/// with the current build order they are rows 2 to 7.
		/// </summary>
		private int communicationRow;
		private int readRow;
		private int writeRow;
		private int sendRow;
		private int receiveRow;
		private int stateRequestRow;

		/// <summary>
		/// Localized On/Off texts, reassigned by every GetFlagStateEditor call; btOK_Click treats a
		/// cell equal to stateOn as true, so these must match the strings offered in the combo
		/// boxes.
		/// </summary>
		private string stateOn;
		private string stateOff;

		/// <summary>
		/// On entering edit mode, opens its combo-box list at once and ends the edit as soon as the
		/// list closes, so one selection commits the value.
		/// </summary>
		private class ObjectCell:SourceGrid2.Cells.Real.Cell
		{
			public override void StartEdit(SourceGrid2.Position p_Position, object p_NewStartEditValue)
			{
				base.StartEdit (p_Position, p_NewStartEditValue);

				SourceGrid2.DataModels.EditorComboBox dataModel = (SourceGrid2.DataModels.EditorComboBox)DataModel;
				ComboBoxEnum comboBox = (ComboBoxEnum)dataModel.GetEditorComboBox(Grid.ScrollablePanel);

				// The handler is attached only around ShowListBox and removed afterwards, so
				// repeated edits do not pile up handlers on the combo box.
				comboBox.DropDownClosed += new EventHandler(this.cb_DropDownClosed);
				comboBox.ShowListBox(this);
				comboBox.DropDownClosed -= new EventHandler(this.cb_DropDownClosed);
			}

			private void cb_DropDownClosed(object sender, EventArgs e)
			{
				EndEdit(false);
			}

		}



		private ImageList imageList;
		/// <summary>
		/// Loads the two bitmaps from embedded resources on first access and caches them, with
		/// magenta as the transparent color; index 0 is the collapsed image and index 1 the
		/// expanded one, which OnLoad puts on the Flags header.
		/// </summary>
		private ImageList ImageList
		{
			get
			{
				if (imageList == null)
				{
					imageList = new ImageList();
					Assembly rcpAssembly = Assembly.GetExecutingAssembly();
					imageList.Images.Add(Image.FromStream(rcpAssembly.GetManifestResourceStream("RCPControls.bmp.Collapsed.bmp")), Color.Magenta);
					imageList.Images.Add(Image.FromStream(rcpAssembly.GetManifestResourceStream("RCPControls.bmp.Expanded.bmp")), Color.Magenta);
				}
				return (imageList);
			}
		}

		/// <summary>
		/// Builds the grid once the form loads: localized title and button texts, row 0 with the
		/// object type name, row 1 a bold Flags header across both columns, then one editable
		/// On/Off row per flag, and finally sizes all cells.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			this.Text = ResourceFactory.RManager.GetString("objectSettings_DialogTitle_#Objekteinstellungen");
			btOK.Text = ResourceFactory.RManager.GetString("general_ButtonOK_#OK");
			btCancel.Text = ResourceFactory.RManager.GetString("general_ButtonCancel_#Abbruch");

			// Starts at -1 because every row is inserted with ++row, so the first row is 0.
			int row = -1;

			// Use Redim to initialize the grid.
			grid.Redim(0, 2);	

			// Set the behaviors
			grid.Selection.SelectionMode = SourceGrid2.GridSelectionMode.Row;
			grid.AutoStretchColumnsToFitWidth = true;

			SourceGrid2.EditableMode editableMode = SourceGrid2.EditableMode.SingleClick |
				SourceGrid2.EditableMode.Focus |
				SourceGrid2.EditableMode.AnyKey |
				SourceGrid2.EditableMode.F2Key;

			grid.Rows.Insert(++row);

			// Initialize row0 column 0 with a custom header
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_ObjectType_#Objekttyp"));

			// Initialize row0 column 1 with a custom header
			grid[row, 1] = ColumnHeader(ObjectType.GetName(comObject.Type));

			grid.Rows.Insert(++row);

			// Initialize row1 column 0 with a custom header (spanned)
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_Flags_#Flags"));

			// The visual model is cloned before the image and bold font are added, so only this
			// cell changes its look.
			SourceGrid2.VisualModels.Common rowHeader = (SourceGrid2.VisualModels.Common)grid[row, 0].VisualModel.Clone(false);
			rowHeader.Image = ImageList.Images[1]; 
			rowHeader.Font = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
			grid[row, 0].VisualModel = rowHeader;
			grid[row, 0].ColumnSpan = 2;

			grid.Rows.Insert(++row);
			// Initialize column 0 with a custom header
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_Communication_#Kommunikation"));
			grid[row, 1] = GetFlagStateEditor(ObjectFlagType.Communication, editableMode);
			communicationRow = row;

			grid.Rows.Insert(++row);
			// Initialize column 0 with a custom header
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_Read_#Lesen"));
			grid[row, 1] = GetFlagStateEditor(ObjectFlagType.Read, editableMode);
			readRow = row;

			grid.Rows.Insert(++row);
			// Initialize column 0 with a custom header
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_Write_#Schreiben"));
			grid[row, 1] = GetFlagStateEditor(ObjectFlagType.Write, editableMode);
			writeRow = row;

			grid.Rows.Insert(++row);
			// Initialize column 0 with a custom header
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_Send_#Übertragen"));
			grid[row, 1] = GetFlagStateEditor(ObjectFlagType.Send, editableMode);
			sendRow = row;

			grid.Rows.Insert(++row);
			// Initialize column 0 with a custom header
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_Receive_#Aktualisieren"));
			grid[row, 1] = GetFlagStateEditor(ObjectFlagType.Receive, editableMode);
			receiveRow = row;

			grid.Rows.Insert(++row);
			// Initialize column 0 with a custom header
			grid[row, 0] = ColumnHeader(ResourceFactory.RManager.GetString("objectSettings_StateRequest_#Statusabfrage"));
			grid[row, 1] = GetFlagStateEditor(ObjectFlagType.StateRequest, editableMode);
			stateRequestRow = row;
			// Automatically sizes grid
			grid.AutoSizeAll();
		}

		/// <summary>
		/// Builds an ObjectCell holding the current On/Off text for one flag, backed by a combo
		/// editor that offers only the two strings and accepts no free text. The Write row reads
		/// CanReceive and the Send row reads CanSend, the same properties btOK_Click sets for those
		/// rows. A flag type without a case is traced and then throws.
		/// </summary>
		private SourceGrid2.Cells.Real.Cell GetFlagStateEditor(ObjectFlagType flagType, SourceGrid2.EditableMode editableMode)
		{
			ObjectCell cell = new ObjectCell();
			// Create a ComboBox item list
			stateOn = ResourceFactory.RManager.GetString("objectSettings_StateOn_#Ein");
			stateOff = ResourceFactory.RManager.GetString("objectSettings_StateOff_#Aus");

			string currentState;
			switch (flagType)
			{
				case ObjectFlagType.Communication:
					currentState = comObject.Communication?stateOn:stateOff;
					break;
				case ObjectFlagType.Read:
					currentState = comObject.Read?stateOn:stateOff;
					break;
				case ObjectFlagType.Write:
					// kann sowohl Write als auch Value sein!
					currentState = comObject.CanReceive?stateOn:stateOff;
					break;
				case ObjectFlagType.Send:
					currentState = comObject.CanSend?stateOn:stateOff;
					break;
				case ObjectFlagType.Receive:
					// kann sowohl Receive als auch Read sein!
					currentState = comObject.Receive?stateOn:stateOff;
					break;
				case ObjectFlagType.StateRequest:
					currentState = comObject.StateRequest?stateOn:stateOff;
					break;
				default:
					Trace.WriteLine("Einen Fall vergessen.");
					throw new Exception("Einen Fall vergessen.");
			}

			string[] items = {stateOn,
								 stateOff};
			// Create a string editor with a combobox
			EditorParameterEnum editor = new EditorParameterEnum(typeof(string), items, true);
			// Do not allow a new string
			editor.AllowStringConversion = false;

			// Value and editor default both start at the current state, so a row left untouched
			// writes back its original value.
			cell.Value = currentState;

			editor.DefaultValue = currentState;

			// Bound to the grid's scrollable panel, the same panel ObjectCell passes to
			// GetEditorComboBox to get the combo box.
			editor.AttachEditorControl(grid.ScrollablePanel);
			cell.DataModel = editor;

			editor.EditableMode = editableMode;
			return(cell);
		}


		/// <summary>
		/// Copies each row back to the object: a cell equal to stateOn sets true, and any other
		/// value sets false. Because btOK has DialogResult OK, the form closes after this handler;
		/// Cancel skips it and leaves the object unchanged.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			if (grid[communicationRow, 1].Value.Equals(stateOn))
				comObject.Communication = true;
			else
				comObject.Communication = false;

			if (grid[readRow, 1].Value.Equals(stateOn))
				comObject.Read = true;
			else
				comObject.Read = false;

			if (grid[writeRow, 1].Value.Equals(stateOn))
				comObject.CanReceive = true;
			else
				comObject.CanReceive = false;

			if (grid[sendRow, 1].Value.Equals(stateOn))
				comObject.CanSend = true;
			else
				comObject.CanSend = false;

			if (grid[receiveRow, 1].Value.Equals(stateOn))
				comObject.Receive = true;
			else
				comObject.Receive = false;

			if (grid[stateRequestRow, 1].Value.Equals(stateOn))
				comObject.StateRequest  = true;
			else
				comObject.StateRequest  = false;
		}

	}
}
