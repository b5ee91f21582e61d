/*
 * Implements a modal dialog for creating or editing one level (main, middle or sub) of a group
 * address. Before showing it, the caller sets GroupAddressType, NewAddress, AddressLevel,
 * GroupAddress and the lists of existing groups. OnLoad fills the title, range hint and starting
 * address from those settings. While the user types, the address box is checked when it loses
 * focus: the number must be in range, must not already be taken, and must not produce an all-zero
 * address. Pressing OK writes the typed number back into the shared GroupAddress object, and
 * GroupName exposes the name box.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using MELMENEX.pp.BLogic;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPEnums;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Fixed-size dialog. OK returns DialogResult.OK and Abbrechen returns Cancel, so the caller
	/// reads GroupAddress and GroupName only after an OK result.
	/// </summary>
	public class DefineGroup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Label stAddress;
		private System.Windows.Forms.TextBox tbAddress;
		private System.Windows.Forms.Label stAddressFormat;
		private System.ComponentModel.Container components = null;

		private IRoom room;
		public IRoom Room
		{
			get{ return room; }
			set{ room = value; }
		}

		public DefineGroup()
		{
			//
			// Required for Win32 Form Support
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.stAddressFormat = new System.Windows.Forms.Label();
			this.tbAddress = new System.Windows.Forms.TextBox();
			this.stAddress = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.stAddressFormat);
			this.groupBox1.Controls.Add(this.tbAddress);
			this.groupBox1.Controls.Add(this.stAddress);
			this.groupBox1.Controls.Add(this.tbName);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(7, 7);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(360, 83);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// stAddressFormat
			// 
			this.stAddressFormat.Location = new System.Drawing.Point(227, 21);
			this.stAddressFormat.Name = "stAddressFormat";
			this.stAddressFormat.Size = new System.Drawing.Size(53, 20);
			this.stAddressFormat.TabIndex = 2;
			this.stAddressFormat.Text = "[0...255]";
			// 
			// tbAddress
			// 
			this.tbAddress.Location = new System.Drawing.Point(140, 21);
			this.tbAddress.Name = "tbAddress";
			this.tbAddress.Size = new System.Drawing.Size(73, 20);
			this.tbAddress.TabIndex = 1;
			this.tbAddress.Text = "";
			this.tbAddress.TextChanged += new System.EventHandler(this.tbAddress_TextChanged);
			// 
			// stAddress
			// 
			this.stAddress.Location = new System.Drawing.Point(13, 21);
			this.stAddress.Name = "stAddress";
			this.stAddress.Size = new System.Drawing.Size(114, 20);
			this.stAddress.TabIndex = 0;
			this.stAddress.Text = "&Adresse";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(140, 49);
			this.tbName.MaxLength = 255;
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(207, 20);
			this.tbName.TabIndex = 4;
			this.tbName.Text = "";
			this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(13, 49);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(107, 19);
			this.label1.TabIndex = 3;
			this.label1.Text = "&Name";
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(288, 111);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 20);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "&OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(208, 111);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 20);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "&Abbrechen";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// DefineGroup
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(374, 140);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DefineGroup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "DefineGroup";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Full address number captured in OnLoad when editing. Validation splits it again so the
		/// group's own current value is not reported as a duplicate.
		/// </summary>
		private int originalAddress;
		private int OriginalAddress
		{
			get{ return originalAddress; }
		}

		/// <summary>
		/// Needs GroupAddress set before the form loads, because both branches read it; an
		/// unsupported type or level throws here.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// OK starts disabled. The text assignments further down raise the TextChanged
			// handlers, so OK ends up enabled only if both the address and the name boxes hold
			// text.
			btOK.Enabled = false;

			if( !NewAddress )
			{
				  // Stored only when editing; for a new address originalAddress stays 0 and is
				  // never read.
				  originalAddress = this.GroupAddress.Number;
			}
			
			// These handlers are attached here rather than in InitializeComponent, so they exist
			// only once the form has loaded.
			tbAddress.KeyUp += new KeyEventHandler(tbAddress_KeyUp);
			tbAddress.Validating +=new CancelEventHandler(tbNumber_Validating);
			tbAddress.Validated += new EventHandler(tbNumber_Validated);
			
			switch( GroupAddressType )
			{
				case GroupAddressType.main:
				{
					if( NewAddress )
					{
						this.Text            = ResourceFactory.RManager.GetString("defineGroup_DialogTitleHauptgruppeErstellen_#Hauptgruppe erstellen");
						tbName.Text          = "main (" + this.GroupAddress.MainGroup.ToString() + ")";
					}
					else
					{
						this.Text            = ResourceFactory.RManager.GetString("defineGroup_DialogTitleHauptgruppeErstellen_#Hauptgruppe bearbeiten");
					}
					// The main range hint depends on ETS4MainExtend, while validation checks
					// against GroupAddress.MaxMainAddress.
					stAddressFormat.Text = GroupAddress.ETS4MainExtend ?
						ResourceFactory.RManager.GetString("defineGroup_AddressFormat_#[0...31]") 
						: ResourceFactory.RManager.GetString("defineGroup_AddressFormat_#[0...15]");
					tbAddress.Text         = this.GroupAddress.MainGroup.ToString();
					break;
				}
				case GroupAddressType.middle:
				{
					if( NewAddress )
					{
						tbName.Text = "middle (" + this.GroupAddress.MiddleGroup.ToString() + ")";
						this.Text   = ResourceFactory.RManager.GetString("defineGroup_DialogTitleMittelgruppeErstellen_#Mittelgruppe erstellen");
					}
					else
					{
						this.Text   = ResourceFactory.RManager.GetString("defineGroup_DialogTitleMittelgruppeErstellen_#Mittelgruppe bearbeiten");
					}
					stAddressFormat.Text = ResourceFactory.RManager.GetString("defineGroup_AddressFormat_#[0...7]");
					tbAddress.Text       = this.GroupAddress.MiddleGroup.ToString();
					break;
				}
				case GroupAddressType.sub:
				{
					if( NewAddress )
					{
						tbName.Text = "sub (" + this.GroupAddress.SubGroup.ToString() + ")";
						this.Text = ResourceFactory.RManager.GetString("defineGroup_DialogTitleUntergruppeErstellen_#Untergruppe erstellen");
					}
					else
					{
						this.Text = ResourceFactory.RManager.GetString("defineGroup_DialogTitleUntergruppeErstellen_#Untergruppe bearbeiten");
					}
					// Level 3 limits the sub part to 0–255 and level 2 allows 0–2047. Any other
					// level aborts loading with NotSupportedException.
					switch( AddressLevel )
					{
						case 3:
						{
							stAddressFormat.Text = ResourceFactory.RManager.GetString("defineGroup_AddressFormat_#[0...255]");
							break;
						}
						case 2:
						{
							stAddressFormat.Text = ResourceFactory.RManager.GetString("defineGroup_AddressFormat_#[0...2047]");
							break;
						}
						default:
						{
							throw( new NotSupportedException("Addresse-Stufe nicht definiert.") );
						}
					}
					tbAddress.Text       = this.GroupAddress.SubGroup.ToString();
					break;
				}
				default:
				{
					throw( new NotSupportedException("Typ der Gruppenadresse muss main, middle oder sub sein.") );
				}
			}

			// Seeds the last accepted value with the prefilled number. Escape can then restore it,
			// and Validating skips the check while the text is unchanged.
			LastValidNumber = tbAddress.Text;
		}

		/// <summary>
		/// Text of the address box as of the last successful validation or load.
		/// </summary>
		private string lastValidNumber;
		private string LastValidNumber
		{
			get{ return lastValidNumber; }
			set{ lastValidNumber = value; }
		}

		/// <summary>
		/// Number of parts in the address; the code handles 2 and 3.
		/// </summary>
		private int addressLevel;
		public int AddressLevel
		{
			get{ return addressLevel; }
			set{ addressLevel = value; }
		}

		/// <summary>
		/// True when creating a group. False when editing, which changes duplicate and zero checks.
		/// </summary>
		private bool newAddress;
		public bool NewAddress
		{
			get{ return newAddress; }
			set{ newAddress = value; }
		}

		private GroupAddressType groupAddressType;
		public GroupAddressType GroupAddressType
		{
			get{ return groupAddressType; }
			set{ groupAddressType = value; }
		}

		/// <summary>
		/// The address object being built or edited; btOK_Click writes the chosen part into it in
		/// place.
		/// </summary>
		private GroupAddress groupAddress;
		public GroupAddress GroupAddress
		{
			get{ return groupAddress; }
			set{ groupAddress = value; }
		}

		/// <summary>
		/// Existing groups used for duplicate checks: MainGroups for main, MiddleGroups for middle
		/// and level-2 sub, SubGroups for level-3 sub.
		/// </summary>
		private ArrayList mainGroups;
		public ArrayList MainGroups
		{
			get{ return mainGroups; }
			set{ mainGroups = value; }
		}
		private ArrayList middleGroups;
		public ArrayList MiddleGroups
		{
			get{ return middleGroups; }
			set{ middleGroups = value; }
		}
		private ArrayList subGroups;
		public ArrayList SubGroups
		{
			get{ return subGroups; }
			set{ subGroups = value; }
		}

		/// <summary>
		/// Every rule failure is signalled by throwing, and the single catch turns it into an error
		/// icon. Parse errors from int.Parse on empty, non-numeric or oversized text are handled
		/// the same way.
		/// </summary>
		private void tbNumber_Validating(object sender, CancelEventArgs e)
		{
			try 
			{
				if( LastValidNumber == tbAddress.Text ) { return; }
				// For example, "12" parses to 12, while "" or "abc" throws FormatException and the
				// error provider shows its message.
				int newAddress = int.Parse(tbAddress.Text);
				switch( GroupAddressType )
				{
					case GroupAddressType.main:
					{
						if( newAddress < 0 || newAddress > GroupAddress.MaxMainAddress ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
						foreach( MainGroup mainGroup in MainGroups )
						{
							if( NewAddress )
							{
								if( mainGroup.address == newAddress ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
							}
							else
							{
								// When editing, a match is ignored if it equals this group's
								// original main part. Re-entering the current value passes, but
								// taking another group's number fails.
								if( mainGroup.address == newAddress && newAddress != new GroupAddress(OriginalAddress, AddressLevel).MainGroup ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
							}
						}
						if( IsGroupAddressAllowed(newAddress) == false ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
						break;
					}
					case GroupAddressType.middle:
					{
						if( newAddress < 0 || newAddress > 7 ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
						foreach( MiddleGroup middleGroup in MiddleGroups )
						{
							if( NewAddress )
							{
								if( middleGroup.address == newAddress ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
							}
							else
							{
								if( middleGroup.address == newAddress && newAddress != new GroupAddress(OriginalAddress, AddressLevel).MiddleGroup ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
							}
						}
						if( IsGroupAddressAllowed(newAddress) == false ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
						break;
					}
					case GroupAddressType.sub:
					{
						switch( AddressLevel )
						{
							case 2:
							{
								if( newAddress < 0 || newAddress > 2047 ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
								// With two levels the sub part is unique across all middle groups.
								// Every subGroups list under MiddleGroups is searched, not only
								// the current one.
								foreach ( MiddleGroup middleGroup in MiddleGroups )
								{
									foreach( SubGroup subGroup in middleGroup.subGroups )
									{
										if( NewAddress )
										{
											if( subGroup.address == newAddress ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
										}
										else
										{
											if( subGroup.address == newAddress && newAddress != new GroupAddress(OriginalAddress, AddressLevel).SubGroup ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
										}
									}
								}
								if( IsGroupAddressAllowed(newAddress) == false ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
								break;
							}
							default:
							{
								// This default branch covers level 3; other levels cannot get here
								// because OnLoad already threw for them.
								if( newAddress < 0 || newAddress > 255 ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
								foreach( SubGroup subGroup in SubGroups )
								{
									if( NewAddress )
									{
										if( subGroup.address == newAddress ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
									}
									else
									{
										if( subGroup.address == newAddress && newAddress != new GroupAddress(OriginalAddress, AddressLevel).SubGroup ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse existiert bereits."));}
									}
								}
								if( IsGroupAddressAllowed(newAddress) == false ) { throw new Exception(ResourceFactory.RManager.GetString("defineGroup_#Die Adresse ist nicht erlaubt."));}
								break;
							}
						}
						break;
					}
					default:
					{
						throw new ApplicationException("Unbekannte Adress-Gruppe.");
					}
				}
			}
			catch(Exception ex) 
			{
				// Cancelling keeps focus in the address box. The text is fully selected so the
				// user can retype, and the message appears next to the box.
				e.Cancel = true;
				tbAddress.Select(0, tbAddress.Text.Length);
				errorProvider.SetError(tbAddress, ex.Message);
			}
		}
		
		/// <summary>
		/// Rejects a zero for the edited part when the other parts of an address would also be
		/// zero. For example, at level 3 a sub value of 0 with main 0 and middle 0 gives 0/0/0 and
		/// returns false.
		/// </summary>
		private bool IsGroupAddressAllowed( int tryAddress )
		{
			switch( GroupAddressType )
			{
				case GroupAddressType.main:
				{
					// Wenn die ersten drei Gruppen (adresslos) Null sind
					// Dürfen weder Haupt- noch Mittelgruppe Null sein
					if( NewAddress == false )
					{
						// When editing a main group, 0 is refused if any existing middle group 0
						// contains a sub group 0. New main groups are never refused here.
						foreach( MiddleGroup mg in MiddleGroups )
						{
							foreach( SubGroup sg in mg.subGroups )
							{
								if( tryAddress == 0 && mg.address == 0 && sg.address == 0 )
								{
									return false;
								}
							}
						}
					}
					return true;
				}
				case GroupAddressType.middle:
				{
					// Wenn die ersten drei Gruppen (adresslos) Null sind
					// Dürfen weder Haupt- noch Mittelgruppe Null sein
					if( NewAddress == false )
					{
						foreach( SubGroup sg in SubGroups )
						{
							// When editing a middle group, 0 is refused if the current main part
							// is 0 and any entry in SubGroups has address 0.
							if( tryAddress == 0 && GroupAddress.MainGroup == 0 && sg.address == 0 )
							{
								return false;
							}
						}
					}
					return true;
				}
				case GroupAddressType.sub:
				{
					switch( AddressLevel )
					{
						case 2:
						{
							// At level 2 only the main and sub parts exist, so 0 is refused
							// exactly when the main part is also 0.
							if( tryAddress == 0 && GroupAddress.MainGroup == 0  )
							{
								return false;
							}
							return true;
						}
						default:
						{
							if( tryAddress == 0 && GroupAddress.MiddleGroup == 0 && GroupAddress.MainGroup == 0 )
							{
								return false;
							}
							return true;
						}
					}
				}
			}

			// Reached only for a type outside the three cases, which counts as not allowed.
			return false;
		}
		
		/// <summary>
		/// Runs only after Validating did not cancel. It records the accepted text and clears any
		/// earlier error.
		/// </summary>
		private void tbNumber_Validated(object sender, EventArgs e)
		{
			LastValidNumber = tbAddress.Text;
			errorProvider.SetError(tbAddress, "");
		}

		/// <summary>
		/// Writes only the part matching GroupAddressType; the other parts of GroupAddress keep
		/// their values.
		/// </summary>
		private void btOK_Click(object sender, EventArgs e)
		{
			switch( GroupAddressType )
			{
				case GroupAddressType.main:
				{
					this.GroupAddress.MainGroup = int.Parse(tbAddress.Text);
					break;
				}
				case GroupAddressType.middle:
				{
					this.GroupAddress.MiddleGroup = int.Parse(tbAddress.Text);
					break;
				}
				case GroupAddressType.sub:
				{
					this.GroupAddress.SubGroup = int.Parse(tbAddress.Text);
					break;
				}
			}
		}

		/// <summary>
		/// Reads and writes the name box directly. Setting it before the dialog loads pre-fills the
		/// name, and OnLoad overwrites it only for new addresses.
		/// </summary>
		public string GroupName
		{
			get{ return tbName.Text; }
			set{ tbName.Text = value; }
		}

		/// <summary>
		/// Reports Escape as an input key; every other key falls back to the base behavior.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch( keyData )
			{
				case Keys.Escape:
				{
					return true;
				}
			}			
			return base.IsInputKey (keyData);
		}

		/// <summary>
		/// Escape discards the typed address and returns to the last accepted value.
		/// </summary>
		private void tbAddress_KeyUp(object sender, KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Escape )
			{
				// Setting Text raises tbAddress_TextChanged, which updates the enabled state of
				// OK.
				tbAddress.Text = LastValidNumber;
				errorProvider.SetError(tbAddress, "");	
			}
		}

		/// <summary>
		/// Both boxes must be non-empty for OK to be enabled. The 255 limit matches the MaxLength
		/// set on tbName.
		/// </summary>
		private void tbName_TextChanged(object sender, EventArgs e)
		{
			if (tbAddress.Text.Length > 0 && tbName.Text.Length > 0 && tbName.Text.Length <= 255)
			{
				btOK.Enabled = true;
			}
			else
				btOK.Enabled = false;
		}

		/// <summary>
		/// Applies the same non-empty check as tbName_TextChanged, but without the length limit.
		/// </summary>
		private void tbAddress_TextChanged(object sender, EventArgs e)
		{
			if (tbAddress.Text.Length > 0 && tbName.Text.Length > 0)
			{
				btOK.Enabled = true;
			}
			else
				btOK.Enabled = false;
		}
	}
}
