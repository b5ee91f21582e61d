/*
 * A dialog to create a new action in a room or change an existing one, covering room, name, group
 * address, function and EIB object type. Callers set Device, NewAddress, AddressLevel and
 * GroupAddress before showing it, and also Action and Room for a change. OnLoad then fills the
 * lists from Device's domain and switches between the editable action list for a new action and
 * the name box for an existing one. The number box is checked on Validating and reverted with
 * Escape. OK writes the values into the action and adds it or moves it between rooms, or it
 * removes a new action again on failure.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MELMENEX.pp.PDBEnums;
using MELMENEX.pp.BLogic;

namespace MELMENEX.rcp.Controls
{
	public class DefineAction : FormBase
	{
		private IRoom room;
		private IFunction function;

		private Label stRoomName;
		private Label stAction;
		private ComboBox cbActions;
		private Label stNumber;
		private TextBox tbNumber;
		private Label stFunction;
		private Label stNumberFormatDescription;
		private PictureBox pictureBox1;
		private GroupBox groupBox1;
		private Button btCancel;
		private Button btOK;
		public ComboBox cbRooms;
		public ComboBox cbFunctions;
		private ErrorProvider errorProvider;
		private ComboBox cbEIBTypes;
		private Label stEIBType;
		private TextBox tbAction;
		public IRoom Room
		{
			get {return room;}
			set {room = value;}
		}
		public IFunction Function
		{
			get {return function;}
			set {function = value;}
		}
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DefineAction()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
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

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MELMENEX.rcp.Controls.DefineAction));
			this.stRoomName = new System.Windows.Forms.Label();
			this.cbRooms = new System.Windows.Forms.ComboBox();
			this.stAction = new System.Windows.Forms.Label();
			this.cbActions = new System.Windows.Forms.ComboBox();
			this.stNumber = new System.Windows.Forms.Label();
			this.tbNumber = new System.Windows.Forms.TextBox();
			this.stFunction = new System.Windows.Forms.Label();
			this.cbFunctions = new System.Windows.Forms.ComboBox();
			this.stEIBType = new System.Windows.Forms.Label();
			this.cbEIBTypes = new System.Windows.Forms.ComboBox();
			this.stNumberFormatDescription = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.tbAction = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// stRoomName
			// 
			this.stRoomName.Location = new System.Drawing.Point(80, 35);
			this.stRoomName.Name = "stRoomName";
			this.stRoomName.Size = new System.Drawing.Size(83, 20);
			this.stRoomName.TabIndex = 1;
			this.stRoomName.Text = "&Raumname";
			// 
			// cbRooms
			// 
			this.cbRooms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRooms.Location = new System.Drawing.Point(213, 35);
			this.cbRooms.Name = "cbRooms";
			this.cbRooms.Size = new System.Drawing.Size(174, 21);
			this.cbRooms.TabIndex = 2;
			// 
			// stAction
			// 
			this.stAction.Location = new System.Drawing.Point(80, 90);
			this.stAction.Name = "stAction";
			this.stAction.Size = new System.Drawing.Size(83, 20);
			this.stAction.TabIndex = 6;
			this.stAction.Text = "&Aktion";
			// 
			// cbActions
			// 
			this.cbActions.Location = new System.Drawing.Point(213, 90);
			this.cbActions.MaxLength = 255;
			this.cbActions.Name = "cbActions";
			this.cbActions.Size = new System.Drawing.Size(174, 21);
			this.cbActions.TabIndex = 3;
			// 
			// stNumber
			// 
			this.stNumber.Location = new System.Drawing.Point(80, 62);
			this.stNumber.Name = "stNumber";
			this.stNumber.Size = new System.Drawing.Size(83, 20);
			this.stNumber.TabIndex = 3;
			this.stNumber.Text = "&Nummer";
			// 
			// tbNumber
			// 
			this.tbNumber.Location = new System.Drawing.Point(213, 62);
			this.tbNumber.Name = "tbNumber";
			this.tbNumber.Size = new System.Drawing.Size(74, 20);
			this.tbNumber.TabIndex = 4;
			this.tbNumber.Text = "";
			// 
			// stFunction
			// 
			this.stFunction.Location = new System.Drawing.Point(80, 118);
			this.stFunction.Name = "stFunction";
			this.stFunction.Size = new System.Drawing.Size(83, 20);
			this.stFunction.TabIndex = 8;
			this.stFunction.Text = "&Funktion";
			// 
			// cbFunctions
			// 
			this.cbFunctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFunctions.Location = new System.Drawing.Point(213, 118);
			this.cbFunctions.Name = "cbFunctions";
			this.cbFunctions.Size = new System.Drawing.Size(174, 21);
			this.cbFunctions.TabIndex = 9;
			// 
			// stEIBType
			// 
			this.stEIBType.Location = new System.Drawing.Point(80, 146);
			this.stEIBType.Name = "stEIBType";
			this.stEIBType.Size = new System.Drawing.Size(83, 20);
			this.stEIBType.TabIndex = 10;
			this.stEIBType.Text = "EIB-Typ";
			// 
			// cbEIBTypes
			// 
			this.cbEIBTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEIBTypes.Location = new System.Drawing.Point(213, 146);
			this.cbEIBTypes.Name = "cbEIBTypes";
			this.cbEIBTypes.Size = new System.Drawing.Size(174, 21);
			this.cbEIBTypes.TabIndex = 11;
			// 
			// stNumberFormatDescription
			// 
			this.stNumberFormatDescription.Location = new System.Drawing.Point(296, 62);
			this.stNumberFormatDescription.Name = "stNumberFormatDescription";
			this.stNumberFormatDescription.Size = new System.Drawing.Size(104, 20);
			this.stNumberFormatDescription.TabIndex = 5;
			this.stNumberFormatDescription.Text = String.Format("[ 0/1 - {0}/2047 ]", GroupAddress.MaxMainAddress);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(13, 35);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(27, 27);
			this.pictureBox1.TabIndex = 11;
			this.pictureBox1.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(60, 14);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(348, 166);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(256, 194);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 20);
			this.btCancel.TabIndex = 13;
			this.btCancel.Text = "Abbrechen";
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(336, 194);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 20);
			this.btOK.TabIndex = 14;
			this.btOK.Text = "&OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// tbAction
			// 
			this.tbAction.Location = new System.Drawing.Point(213, 90);
			this.tbAction.MaxLength = 255;
			this.tbAction.Name = "tbAction";
			this.tbAction.Size = new System.Drawing.Size(171, 20);
			this.tbAction.TabIndex = 7;
			this.tbAction.Text = "";
			// 
			// DefineAction
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(418, 223);
			this.Controls.Add(this.tbAction);
			this.Controls.Add(this.tbNumber);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.stNumberFormatDescription);
			this.Controls.Add(this.cbEIBTypes);
			this.Controls.Add(this.stEIBType);
			this.Controls.Add(this.cbFunctions);
			this.Controls.Add(this.stFunction);
			this.Controls.Add(this.stNumber);
			this.Controls.Add(this.cbActions);
			this.Controls.Add(this.stAction);
			this.Controls.Add(this.cbRooms);
			this.Controls.Add(this.stRoomName);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DefineAction";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Aktion Einfügen";
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		public IDevice Device
		{
			get { return device; }
			set { device = value; }
		}
		
		public bool NewAddress
		{
			get { return newAddress; }
			set { newAddress = value; }
		}

		public int SelectedRoom
		{
			get { return selectedRoom; }
			set { selectedRoom = value; }
		}

		public int SelectedFunction
		{
			get { return selectedFunction; }
			set { selectedFunction = value; }
		}

		public int AddressLevel
		{
			get { return addressLevel; }
			set { addressLevel = value; }
		}

		public GroupAddress GroupAddress
		{
			get { return groupAddress; }
			set { groupAddress = value; }
		}

		private string LastValidNumber
		{
			get { return lastValidNumber; }
			set { lastValidNumber = value; }
		}
		#endregion

		#region methods
		private IDevice device;
		private bool newAddress;
		private int selectedRoom;
		private int selectedFunction;
		/// <summary>
		/// Passed to every GroupAddress parse; a value of 2 selects the two-part range text in
		/// OnLoad.
		/// </summary>
		private int addressLevel;
		/// <summary>
		/// Initial address shown in the number box when the dialog loads.
		/// </summary>
		private GroupAddress groupAddress;
		/// <summary>
		/// Text restored by Escape; updated only after tbNumber passes validation.
		/// </summary>
		private string lastValidNumber;

		public IAction action;

		private void DefineAction_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// Escape reverts the box to the last text that passed validation and clears its
				// error mark.
				tbNumber.Text = LastValidNumber;
				errorProvider.SetError(tbNumber, "");
			}
		}

		protected override void OnLoad(EventArgs e) 
		{
			base.OnLoad(e);
			
			// Event für Tastatureingaben registrieren
			tbNumber.KeyUp += new KeyEventHandler(DefineAction_KeyUp);

			//events
			tbAction.TextChanged += new EventHandler(this.tbAction_TextChanged);
			cbActions.TextChanged += new EventHandler(this.cbActions_TextChanged);
			tbNumber.Validating += new System.ComponentModel.CancelEventHandler(this.tbNumber_Validating);
			tbNumber.Validated += new EventHandler(this.tbNumber_Validated);
			cbRooms.SelectionChangeCommitted += new EventHandler (this.cbRooms_SelectionChangeCommitted);

			// A new action is named in the editable drop-down, while an existing action is renamed
			// in the plain text box at the same position.
			if (NewAddress)
			{
				tbAction.Visible = false;
				cbActions.Visible = true;
				this.Text = ResourceFactory.RManager.GetString("defineAction_DialogTitleNewAction_#Aktion einfügen");
			}
			else
			{
				tbAction.Visible = true;
				cbActions.Visible = false;
				this.Text = ResourceFactory.RManager.GetString("defineAction_TitleChangeAction_#Eine bestehende Aktion ändern");
			}
			stRoomName.Text = ResourceFactory.RManager.GetString("defineAction_RoomName_#Raumname");
			stAction.Text = ResourceFactory.RManager.GetString("defineAction_Action_#Aktion");
			stNumber.Text = ResourceFactory.RManager.GetString("defineAction_Number_#Nummer");
			stFunction.Text = ResourceFactory.RManager.GetString("defineAction_Function_#Funktion");
			stEIBType.Text = ResourceFactory.RManager.GetString("defineAction_EIBType_#EIB-Typ");
			// Level 2 shows the two-part range text and any other level shows the three-part text;
			// ETS4MainExtend picks the wider main-group range of each.
			if (AddressLevel == 2)
			{
				stNumberFormatDescription.Text = GroupAddress.ETS4MainExtend ?
					ResourceFactory.RManager.GetString("defineAction_[0_1-31_2047]_#[0/1 - 31/2047]") :
					ResourceFactory.RManager.GetString("defineAction_[0_1-15_2047]_#[0/1 - 15/2047]");
			}
			else
			{
				stNumberFormatDescription.Text = GroupAddress.ETS4MainExtend ?
					ResourceFactory.RManager.GetString("defineAction_[0_0_1-31_7_255]_#[0/0/1 - 31/7/255]") :
					ResourceFactory.RManager.GetString("defineAction_[0_0_1-15_7_255]_#[0/0/1 - 15/7/255]");
			}
			
			btOK.Text = ResourceFactory.RManager.GetString("general_ButtonOK_#OK");
			btCancel.Text = ResourceFactory.RManager.GetString("general_ButtonCancel_#Abbruch");

			IRooms rooms = Device.Room.Domain.Rooms;
			foreach (IRoom r in rooms)
				cbRooms.Items.Add(r);

			// ListActions reads cbRooms.SelectedItem, so the room has to be selected before the
			// actions are listed.
			if (cbRooms.Items.Count > 0)
			{
				ListFunctions();
				if (NewAddress)
				{
					if (this.Room != null)
						cbRooms.SelectedItem = this.Room;
					else
						cbRooms.SelectedIndex = 0;
				}
				else
				{
					cbRooms.SelectedItem = Action.Room;
					// Re-selects the action's function after ListFunctions has already done so.
					cbFunctions.SelectedItem = Action.Function;
				}
				if (NewAddress)
					ListActions();
				else
					tbAction.Text = Action.Name;
			}
			ListEIBTypes();
			tbNumber.Text = this.GroupAddress.ToString();
			LastValidNumber = tbNumber.Text;

			// A new action with no name yet starts with OK disabled; cbActions_TextChanged enables
			// it once text is typed.
			if(NewAddress && cbActions.Text.Length == 0)
			{
				btOK.Enabled = false;
			}
		}

		private void ListEIBTypes()
		{
			cbEIBTypes.Items.AddRange(ObjectType.ObjectTypes);
			if (NewAddress)
			{
				cbEIBTypes.SelectedIndex = 0;
				cbEIBTypes.Enabled = true;
				return;
			}
			// The type is locked when the action, or the non-internal action sharing its group
			// address, is in use. ObjectType.TypeIndex maps the type value to its position in
			// ObjectTypes.
			if (Action.IsInUse || IsInternalInUse(Action))
			{
				cbEIBTypes.SelectedIndex = (int)ObjectType.TypeIndex[(int)GetInternObjectType(Action)];
				cbEIBTypes.Enabled = false;
			}
			else
			{
				cbEIBTypes.SelectedIndex = (int)ObjectType.TypeIndex[(int)GetInternObjectType(Action)];
				cbEIBTypes.Enabled = true;
			}
		}

		private bool IsInternalInUse(IAction action)
		{
			// The first non-internal action with the same group address decides the result; this
			// can be the action itself. With no such action, its own IsInUse is used.
			foreach (IAction a in Room.Actions)
			{
				if (!((MELMENEX.pp.BLogic.Action)a).InternalAddress && action.GroupAddress == a.GroupAddress)
					return a.IsInUse;
			}
			return action.IsInUse;
		}

		private MELMENEX.pp.PDBEnums.ObjectType GetInternObjectType(IAction action)
		{
			// Same lookup as IsInternalInUse, returning that action's object type instead.
			foreach (IAction a in Room.Actions)
			{
				if (!((MELMENEX.pp.BLogic.Action)a).InternalAddress && action.GroupAddress == a.GroupAddress)
				return (MELMENEX.pp.PDBEnums.ObjectType)a.ObjectType;
			}
			return (MELMENEX.pp.PDBEnums.ObjectType)action.ObjectType;
		}

		private void ListActions()
		{
			cbActions.Items.Clear();
			IRoom r = (IRoom) cbRooms.SelectedItem;
			IActions actions = r.Actions;
			foreach (IAction a in actions)
				cbActions.Items.Add(a);
			if (NewAddress)
			{
				cbActions.DropDownStyle = ComboBoxStyle.DropDown;
				if (cbActions.Items.Count == 0)
				{
					// An empty room pre-fills the name "Action"; otherwise the room's last action
					// is preselected.
					cbActions.SelectedText = "Action";
				}
				else
					cbActions.SelectedIndex = cbActions.Items.Count - 1;
			}
			else
			{
				cbActions.DropDownStyle = ComboBoxStyle.DropDown;
				cbActions.SelectedItem = Action;
				// If the edited action is not in the selected room's list, it is added so that it
				// can be shown as selected.
				if(cbActions.SelectedItem == null)
				{
					cbActions.Items.Add(Action);
					cbActions.SelectedItem = Action;
				}
			}
		}

		private void ListFunctions() 
		{
			cbFunctions.Items.Clear();
			IFunctions functions = Device.Room.Domain.Project.Functions;
			foreach (IFunction f in functions)
				cbFunctions.Items.Add(f);
			if (cbFunctions.Items.Count > 0)
			{
				if (NewAddress)
				{
					if (Function != null)
						cbFunctions.SelectedItem = Function;
					else
						cbFunctions.SelectedIndex = 0;
				}
				else
					cbFunctions.SelectedItem = Action.Function;
			}

		}

		private void tbNumber_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// When FocusOnCancelButton reports true, the method returns without any check.
				if (FocusOnCancelButton()) return;
				// A parse failure throws and lands in the catch, so a malformed number is reported
				// like a taken address.
				GroupAddress a = new GroupAddress(tbNumber.Text, AddressLevel);
				// The allowance check runs only for a new action or a changed number, so an
				// existing action does not collide with its own address.
				if (NewAddress || Action.GroupAddress != a.Number)
				{
					if (!((Project)Device.Room.Domain.Project).IsGroupAddressAllowed(a.Number))
					{
						throw new Exception(ResourceFactory.RManager.GetString("defineAction_#Die Adresse existiert bereits."));					}
				}
			}
			catch (Exception ex)
			{
				// Cancelling keeps the focus in the box; the text is selected for retyping and the
				// message is shown next to it.
				e.Cancel = true;
				tbNumber.Select(0, tbNumber.Text.Length);
				errorProvider.SetError(tbNumber, ex.Message);
			} 
		}

		private void tbNumber_Validated(object sender, EventArgs e)
		{
			LastValidNumber = tbNumber.Text;
			errorProvider.SetError(tbNumber, "");
		}
		private void cbRooms_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// Only a new action's list follows the room; an existing action keeps its name box.
			if (NewAddress)
				ListActions();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			IAction newAction;
			try
			{
				IRoom room = ((IRoom) cbRooms.SelectedItem);
				IActions actions = room.Actions;
				if (NewAddress)
				{
					int actionID = 0;
					// The new action is created in the selected room, and DisplayOrder set to the
					// count places it last.
					actions.AddNew(out newAction, out actionID);
					Action = newAction;
					Action.DisplayOrder = actions.Count;
				}
				Action.Function = (IFunction) cbFunctions.SelectedItem;
				Action.ObjectType = ((ObjectType) cbEIBTypes.SelectedItem).TypeValue;
				// The name comes from whichever of the two boxes OnLoad made visible.
				if (NewAddress)
				{
					Action.Name = cbActions.Text;
				}
				else
				{
					Action.Name = tbAction.Text;
				}
				GroupAddress gA = new GroupAddress(tbNumber.Text, AddressLevel);
				if (Action.GroupAddress != gA.Number)
				{
					Action.GroupAddress = gA.Number;
				}
				// When an existing action is changed, every action in Room with the same group
				// address takes the new object type.
				if(!NewAddress)
				{
					foreach(IAction a in this.Room.Actions)
					{
						if(Action.GroupAddress == a.GroupAddress)
						{
							a.ObjectType = Action.ObjectType;
						}
					}
				}
				Action.Message = 0;
				Action.LockTimeEvent = false;
				Action.SignalTon = false;
				// The same room is updated in place; a different selected room moves the action
				// there.
				if (room.Equals(Action.Room))
					actions.Update(action);
				else
					Action.Room.Actions.Move(Action, room);
			}
			catch (Exception ex)
			{
				// A new action that could not be completed leaves its room again, so the next OK
				// adds it once.
				if (NewAddress && Action != null)
				{
					Action.Room.Actions.Delete(Action);
					Action = null;
				}
				// btOK carries DialogResult.OK, so resetting it to None keeps the dialog open
				// after the error message.
				DialogResult = DialogResult.None;
				MessageBox.Show(ex.Message);
			}
		}

		public IAction Action
		{
			get { return action; }
			set { action = value; }
		}

		private void cbActions_TextChanged(object sender, System.EventArgs e)
		{
			// The upper bound matches the 255 MaxLength of the action boxes.
			if (cbActions.Text.Length > 0  && cbActions.Text.Length <= 255 )
			{
				btOK.Enabled = true;
			}
			else
			{
				btOK.Enabled = false;
			}
		}

		private void tbAction_TextChanged(object sender, System.EventArgs e)
		{
			if (tbAction.Text.Length > 0)
			{
				btOK.Enabled = true;
			}
			else
			{
				btOK.Enabled = false;
			}
		}
		
		protected override bool IsInputKey(Keys keyData) 
		{
			switch (keyData) 
			{
				// The form reports Escape as an input key rather than a dialog key.
				case Keys.Escape:
					return true;
			}
			return base.IsInputKey(keyData);
		}	
		#endregion
	}
}
