using System;
using System.Collections ;
using MELMENEX.pp.Utilities ;
using MELMENEX.pp.BLogic ;
using MELMENEX.pp.ProductData ;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Liste von internen Adressen
	/// </summary>
	///
	[Serializable]
	public class InternalAddresses : ArrayList
	{
		public InternalAddresses()
		{
		}

		/// <summary>
		/// Linear search returning the first entry with this address. It never returns null and
		/// throws ApplicationException when nothing matches. A negative number never matches,
		/// because Address is unsigned.
		/// </summary>
		public InternalAddress GetInternalAddress(int number)
		{
			/// Lineare Suche (Anzahl interner Adressen relativ gering => kein Sortieren, Binäre Suche etc.)
			for(int i=0; i< this.Count; ++i)
			{
				if (((MELMENEX.rcp.RCPData.InternalAddress)this[i]).Address == number )
				{
					return (MELMENEX.rcp.RCPData.InternalAddress)this[i];
				}
			}
			Utilities.WriteLine("Error RCPData/InternalAddresses:Interne Adresse " + number.ToString() + " nicht gefunden.");
			throw new ApplicationException("Interne Adresse " +  number.ToString() + " nicht gefunden.");
		}
	}

	/// <summary>
	/// Bezeichnung von internen Adressen.
	/// </summary>
	[Serializable]
	public class InternalAddress
	{

		/// Typ des Objekts, auf das diese Adresse bezogen wird.
		private int objectType;
		
		/// Speichert Belgung Typ und Größe
		private uint address;

		/// User-Text der Adresse
		private string name;

		/// OriginalSize des Ojects dem die Adresse zugewiesen ist
		private uint objectSize = uint.MaxValue;


		/// <summary>
		/// Construction
		/// </summary>
		public InternalAddress()
		{
		}

		/// <summary>
		/// Construction
		/// </summary>
		/// <param name="address">useResource</param>
		/// <param name="name">userName</param>
		public InternalAddress(uint address, string name)
		{
			this.address = address;
			this.name = name;
		}

		/// <summary>
		/// Objektgröße aus der zugewiesen Aktion
		/// </summary>
		public uint ObjectSize
		{
			get
			{
				return objectSize;
			}
			set
			{
				objectSize = value;
			}
		}

		/// <summary>
		/// Adresse mit Objekt assoziiert
		/// </summary>
		public bool HasAssociations
		{
			get
			{
				// uint.MaxValue is the marker for "no object assigned" and is the initial value of
				// objectSize.
				if (objectSize != uint.MaxValue)
					return true;
				else
					return false;
			}
		}

		public void SetType(IAction action)
		{
			// Only the concrete Action class is accepted; any other IAction implementation fails
			// this cast with InvalidCastException.
			objectSize = (uint)((MELMENEX.pp.BLogic.Action)action).ObjectSize;
			objectType = action.ObjectType;
		}

		public int ObjectType
		{
			get
			{
				return objectType;
			}
		}
		
		public uint Address
		{
			get
			{
				return this.address;
			}
			set
			{
				this.address = value;
			}
		}

		/// <summary>
		/// Name der internen Adresse
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string AddressText
		{
			set
			{
				// ushort.Parse throws on its own for negative or non-numeric text and for values
				// above 65535. Values that parse are then limited to 1..32767: "40000" parses but
				// is rejected below, while "70000" already fails in Parse.
				uint useResourceNr = ushort.Parse(value);
				if (useResourceNr == 0 || useResourceNr > 32767)
				{
					Utilities.WriteLine("Error RCPData/InternalAddresses:" + ResourceFactory.RManager.GetString("internalAddress_#Eine korrekte Nummer muss im Bereich{n}von 1 bis 32767 liegen."));
					throw new Exception(ResourceFactory.RManager.GetString("internalAddress_#Eine korrekte Nummer muss im Bereich{n}von 1 bis 32767 liegen."));
				}

				Address = useResourceNr ;
			}
		}
	}
}
