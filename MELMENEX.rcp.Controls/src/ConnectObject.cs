using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using MELMENEX.rcp.PlugInCommunication.PP;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.pp.BLogic;
using MELMENEX.rcp.RCPData;
using MELMENEX.rcp.RCPEnums;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Ein Dialog zum Verknüpfen von Kommunikationsobjekten
	/// mit Aktionen oder Gruppenadressen.
	/// </summary>
	public class ConnectObject : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private Addresses addresses;
		private PictureBox pictureBox1;
		private GroupBox groupBox1;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private MainApplication mainApplication;

		private ICommunicationObject communicationObject = null;
		private bool internalAddresses;

		private IAction action = null;
		private GroupAddress groupAddress = null;
		private InternalAddress internalAddress = null;

		/// <summary>
		/// Erzeugt einen Dialog zum Verknüpfen von Kommunikationsobjekten
		/// mit Aktionen oder Gruppenadressen.
		/// </summary>
		public ConnectObject()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}

		/// <summary>
		/// Alle verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			ResourceManager resources = new ResourceManager(typeof(MELMENEX.rcp.Controls.ConnectObject));
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.addresses = new MELMENEX.rcp.Controls.Addresses();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(273, 333);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 4;
			this.btOK.Size = new System.Drawing.Size(63, 20);
			this.btOK.Text = "&Einfügen";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(193, 333);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 3;
			this.btCancel.Size = new System.Drawing.Size(67, 20);
			this.btCancel.Text = "&Abbrechen";
			// 
			// addresses
			// 
			this.addresses.AddressLevel = 0;
			this.addresses.CommunicationObject = null;
			this.addresses.InternalAddresses = null;
			this.addresses.IsSearchMode = false;
			this.addresses.Location = new System.Drawing.Point(60, 28);
			this.addresses.MainGroups = null;
			this.addresses.Name = "addresses";
			this.addresses.NewAssociations = null;
			this.addresses.Project = null;
			this.addresses.Size = new System.Drawing.Size(267, 277);
			this.addresses.SplitterPosFactor = 0F;
			this.addresses.TabIndex = 1;
			this.addresses.TempAction = null;
			this.addresses.TempSubGroup = null;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new System.Drawing.Point(7, 28);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(26, 27);
			this.pictureBox1.TabIndex = 24;
			this.pictureBox1.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(47, 7);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(293, 312);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// ConnectObject
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(351, 365);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.addresses);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectObject";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ConnectObject";
			this.ResumeLayout(false);
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Übernimmt alle fensterspezifischen Einstellungen,
		/// bevor das Fenster angezeigt wird.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// MainApplication must be Function or Room before the dialog is shown; any other value
			// throws here. Function asks for a group address, Room for an action.
			switch (MainApplication)
			{
				case MainApplication.Function:
					this.Text = ResourceFactory.RManager.GetString(
						"connectObject_DialogTitle_#Eine bestehende Gruppenadresse einfügen...");
					break;
				case MainApplication.Room:
					this.Text = ResourceFactory.RManager.GetString(
						"connectObject_DialogTitle_#Eine bestehende Aktion einfügen...");
					break;
				default:
					throw new NotSupportedException(
						"Nicht unterstütztes Hauptprogramm.");
			}
			// Replaces the designer captions with localized texts.
			btOK.Text = ResourceFactory.RManager.GetString(
				"general_ButtonOK_#OK");
			btCancel.Text = ResourceFactory.RManager.GetString(
				"general_ButtonCancel_#Abbruch");
		}

		#endregion

		#region properties 

		/// <summary>
		/// Das Programm, zu dem die Adressen gehören sollen.
		/// </summary>
		public MainApplication MainApplication
		{
			set { mainApplication = value; }
			get { return mainApplication; }
		}

		/// <summary>
		/// Liefert das Kommunikationsobjekt, das mit der Aktion verknüpft bzw.
		/// dessen Aktionen angezeigt werden sollen.
		/// </summary>
		private ICommunicationObject CommunicationObject
		{
			set { communicationObject = value; }
			get { return communicationObject; }
		}

		private bool InternalAddresses
		{
			set { internalAddresses = value; }
			get { return internalAddresses; }
		}

		#endregion 

		#region public methods 

		#region DisplayActions

		/// <summary>
		/// Zeigt alle Aktionen an, die mit dem Kommunikationsobjekt verknüpft werden können.
		/// </summary>
		/// <param name="communicationObject">Das Kommunikationsobjekt, das mit einer Aktion verknüpft werden soll.</param>
		/// <param name="device">Das auszulösende Gerät.</param>
		/// <param name="project">Das aktuelle Projekt.</param>
		public void DisplayActions(ICommunicationObject communicationObject, IDevice device, IProject project, int addressLevel, RoomView rv)
		{
			// The flag decides which result the OK button reads; each Display method sets it, so
			// the last call wins.
			this.InternalAddresses = false;

			this.CommunicationObject = communicationObject;
			addresses.CommunicationObject = communicationObject;
			addresses.headerColumn1.Visible = false;
			addresses.headerColumn2.Visible = false;
			addresses.HideInternalAddresses();
	
			addresses.Project = project;
	
			// The device must belong to a room, since its domain supplies the rooms and the
			// project functions.
			IDomain domain = device.Room.Domain;
		
			// RA and RFA views list the domain's rooms, FA and FRA the project's functions; an
			// unknown view falls back to the RA listing.
			switch (rv) 
			{
				case RoomView.RaView:
					this.addresses.DisplayActionsRA(device, domain.Rooms, addressLevel, rv);
					break;
				case RoomView.FaView:
					this.addresses.DisplayActionsFA(device, domain.Project.Functions, addressLevel, rv);
					break;
				case RoomView.RfaView:
					this.addresses.DisplayActionsRFA(device, domain.Rooms, addressLevel, rv);
					break;
				case RoomView.FraView:
					this.addresses.DisplayActionsFRA(device, domain.Project.Functions, addressLevel, rv);
					break;
				default:
					this.addresses.DisplayActionsRA(device, domain.Rooms, addressLevel, rv);
					break;
			}
			// The context menu is switched off once the actions are listed.
			this.addresses.NoContextMenu();
		}

		#endregion

		#region DisplayGroupAddresses

		/// <summary>
		/// Zeigt alle Gruppenadressen an, die mit dem Kommunikationsobjekt verknüpft werden können.
		/// </summary>
		/// <param name="communicationObject">Das Kommunikationsobjekt, das mit einer Gruppenadresse verknüpft werden soll.</param>
		/// <param name="project">Das aktuelle Projekt.</param>
		/// <param name="mainGroups">Die Hauptgruppen für die anzuzeigenden Gruppenadressen.</param>
		public void DisplayGroupAddresses(ICommunicationObject communicationObject, IProject project, ArrayList mainGroups, int groupAddressLevel, FunctionView fanctionView)
		{
			this.InternalAddresses = false;
			addresses.headerColumn1.Visible = false;
			addresses.headerColumn2.Visible = false;
			addresses.HideInternalAddresses();

			this.CommunicationObject = communicationObject;
			addresses.CommunicationObject = communicationObject;
			addresses.Project = project;
			addresses.SetFunctionView(fanctionView);
			addresses.InsertAddresses(mainGroups, groupAddressLevel);
		}

		#endregion

		#region DisplayInternalAddresses
	
		/// <summary>
		/// Zeigt alle KO-Zuweisungen an, die mit dem Kommunikationsobjekt verknüpft werden können.
		/// </summary>
		/// <param name="co">Das Kommunikationsobjekt, das mit einer KO-Zuweisung verknüpft werden soll.</param>
		/// <param name="project">Das aktuelle Projekt.</param>
		public void DisplayInternalAddresses(ICommunicationObject co, IProject project, RCPData.InternalAddresses internalAddresses)
		{
			// The unqualified name here is the bool property; the list passed in is a separate
			// type of the same name.
			InternalAddresses = true;
			addresses.headerColumn1.Visible = false;
			addresses.headerColumn2.Visible = false;
			// Unlike the other two modes, this one hides the external addresses and shows only the
			// internal list.
			addresses.HideExternalAddresses();

			CommunicationObject = co;
			addresses.CommunicationObject = co;
			addresses.Project = project;
			addresses.InternalAddresses = internalAddresses;
		}

		#endregion

		#region Action
		/// <summary>
		/// Liefert die Aktion, die mit dem Kommunikationsobjekt verknüpft werden soll.
		/// </summary>
		public IAction Action
		{
			get { return action; }
		}

		#endregion

		#region GroupAddress

		/// <summary>
		/// Liefert die Gruppenadresse, die mit dem Kommunikationsobjekt 
		/// verknüpft werden soll.
		/// </summary>
		public GroupAddress GroupAddress
		{
			get { return groupAddress; }
		}

		#endregion

		#region InternalAddress

		/// <summary>
		/// Liefert die Adresse, die mit dem Kommunikationsobjekt verknüpft
		/// werden soll.
		/// </summary>
		public InternalAddress InternalAddress
		{
			get { return internalAddress; }
		}

		#endregion 

		#endregion 

		#region event handlers 

		/// <summary>
		/// The button's DialogResult closes the dialog after this runs. Only the field matching the
		/// current mode is filled; the other two keep their earlier values, so callers read the
		/// property that matches the Display method they called.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			if (InternalAddresses)
			{
				internalAddress = addresses.InternalAddress;
			}
			else
			{
				// Room yields an action and Function a group address, matching the titles set on
				// load; other values throw.
				switch (this.MainApplication)
				{
					case MainApplication.Room:
						action = addresses.Action;
						break;
					case MainApplication.Function:
						groupAddress = addresses.GroupAddress;
						break;
					default:
						throw new NotSupportedException(
							"Unbekanntes Hauptprogramm.");
				}
			}
		}
		#endregion 
	}

	/// <summary>
	/// erweitert das Comparer-Interface.
	/// Der angehängte Comparer vergleicht Untergruppen anhand der Gruppenadressen.
	/// </summary>
	public class ComparerForMiddleGroups : IComparer
	{
		#region constructors and destructors 

		public ComparerForMiddleGroups()
		{
		}

		#endregion 

		#region Interface implementations

		/// <summary>
		/// Führt einen Vergleich auf die Gruppenadressen durch.
		/// </summary>
		int IComparer.Compare(
			object origObj, object compObj)
		{
			// A null entry fails the type test too, so it throws instead of sorting.
			if (!(origObj is MiddleGroup) || !(compObj is MiddleGroup))
			{
				throw new ArgumentException("Die zu vergleichbaren Objekte müssen " +
					"von Typ 'MiddleGroup' sein.");
			}

			// The sign of the difference gives ascending address order: addresses 3 and 5 give -2,
			// so 3 sorts first.
			return (((MiddleGroup)origObj).address - ((MiddleGroup)compObj).address);
		}

		#endregion
	}
}
