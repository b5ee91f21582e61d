/*
 * Maps the values of the pp.PDBEnums.ObjectType enumeration to localized display entries and to
 * positions in a display list. ObjectTypes rebuilds a seventeen-entry array on each access by
 * walking the enum names. Names with a display entry fill the next slot. Other recognized names
 * create no entry; they are recorded in the static TypeIndex table against the slot before them.
 * GetName searches that array by numeric value to label a type, and TypeIndex keeps the mapping
 * from enum code to slot.
 */
using System;
using System.Collections;
using MELMENEX.pp.PDBEnums;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// ObjectType hält die Zuordnung von Schnittstellentypen und deren Indices in der Datenstruktur.
	/// </summary>
	public class ObjectType
	{
		private string name;
		private int typeValue;
		/// <summary>
		/// Static table from enum code to array slot, created lazily and filled as a side effect of
		/// reading ObjectTypes; it stays empty until ObjectTypes has been read once.
		/// </summary>
		private static Hashtable typeIndex;

		public string Name
		{
			get
			{
				return(name);
			}
		}

		public int TypeValue
		{
			get
			{
				return(typeValue);
			}
		}

		/// <summary>
		/// Both constructors are private, so instances come only from ObjectTypes.
		/// </summary>
		private ObjectType()
		{}

		private ObjectType(string name, int typeValue)
		{
			this.name = name;
			this.typeValue = typeValue;
		}

		public override string ToString()
		{
			return(name);
		}

		public static Hashtable TypeIndex
		{
			get
			{
				if (typeIndex == null)
				{
					typeIndex = new Hashtable();
				}
				return (typeIndex);
			}
		}

		/// <summary>
		/// Linear search over a freshly built ObjectTypes array that compares TypeValue with the
		/// enum's integer value; returns the display name of the first match, or an empty string
		/// when nothing matches.
		/// </summary>
		public static string GetName(MELMENEX.pp.PDBEnums.ObjectType objectType)
		{
			foreach (ObjectType obType in ObjectTypes)
			{
				if (obType.TypeValue == (int) objectType)
				{
					return (obType.Name);
				}
			}
			return ("");
		}

		/// <summary>
		/// Walks the enum names in the order Enum.GetNames returns them, which follows the enum
		/// values, and keeps one running slot index. Each case takes its value by position from the
		/// GetValues array, which is sorted the same way. The seventeen cases that build an
		/// ObjectType match the array length; a name with no case still advances index and leaves
		/// its slot null.
		/// </summary>
		public static ObjectType[] ObjectTypes
		{
			get
			{
				string[] names = Enum.GetNames(typeof(MELMENEX.pp.PDBEnums.ObjectType));
				int[] values = (int[]) Enum.GetValues(typeof(MELMENEX.pp.PDBEnums.ObjectType));
				int typesCount = 17;
				int[] tvs = new int[typesCount];
				int index = 0;
				ObjectType[] types = new ObjectType[typesCount];
				foreach (string name in names)
				{
					switch (name)
					{
						// Entry case: stores the value, the TypeIndex key and a localized name for
						// this slot. The ContainsKey check stops repeated reads of ObjectTypes
						// from adding the key twice, which Hashtable.Add would reject with an
						// exception.
						case "EIS1_switch":
							tvs[index] = values[1];
							if (!TypeIndex.ContainsKey(1))
							{
								TypeIndex.Add(1, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Schalten (UINT1)"),tvs[index]), index);
							break;
						case "EIS7_drive_move":
							tvs[index] = values[3];
							if (!TypeIndex.ContainsKey(3))
							{
								TypeIndex.Add(3, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Fahren (UINT1)"),tvs[index]), index);
							break;
						case "EIS7_drive_step":
							tvs[index] = values[4];
							if (!TypeIndex.ContainsKey(4))
							{
								TypeIndex.Add(4, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Verstellen (UINT1)"),tvs[index]), index);
							break;
						case "NoSymbol":
							tvs[index] = values[0];
							if (!TypeIndex.ContainsKey(0))
							{
								TypeIndex.Add(0, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#frei"),tvs[index]), index);
							break;
						case "NoSymbol_1Octet":
							// Entry-less case: stepping index back makes it point at the previous
							// slot, so TypeIndex maps this code there, and the ++index below
							// returns to the same free slot for the next entry. For example, if
							// the previous entry sat in slot 3, index arrives as 4, drops to 3,
							// key 24 maps to 3, and the next entry takes slot 4.
							--index;
							if (!TypeIndex.ContainsKey(24))
							{
								TypeIndex.Add(24, index);
							}
							break;
						case "NoSymbol_2Octets":
							--index;
							if (!TypeIndex.ContainsKey(25))
							{
								TypeIndex.Add(25, index);
							}
							break;
						case "NoSymbol_3Octets":
							--index;
							if (!TypeIndex.ContainsKey(26))
							{
								TypeIndex.Add(26, index);
							}
							break;
						case "NoSymbol_4Octets":
							--index;
							if (!TypeIndex.ContainsKey(27))
							{
								TypeIndex.Add(27, index);
							}
							break;
						case "EIS2_dimming_control":
							tvs[index] = values[2];
							if (!TypeIndex.ContainsKey(2))
							{
								TypeIndex.Add(2, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Dimmen (UINT4)"),tvs[index]), index);
							break;
						case "EIS8_priority_control":
							tvs[index] = values[5];
							if (!TypeIndex.ContainsKey(5))
							{
								TypeIndex.Add(5, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Priorität (UINT2)"),tvs[index]), index);
							break;
						case "EIS3_time":
							tvs[index] = values[6];
							if (!TypeIndex.ContainsKey(6))
							{
								TypeIndex.Add(6, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Uhrzeit (BYTE3)"),tvs[index]), index);
							break;
						case "EIS4_date":
							tvs[index] = values[7];
							if (!TypeIndex.ContainsKey(7))
							{
								TypeIndex.Add(7, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Datum (BYTE3)"),tvs[index]), index);
							break;
						case "EIS5_value_temp":
							--index;
							if (!TypeIndex.ContainsKey(8))
							{
								TypeIndex.Add(8, index);
							}
							break;
						case "EIS5_value_temd":
							--index;
							if (!TypeIndex.ContainsKey(9))
							{
								TypeIndex.Add(9, index);
							}
							break;
						case "EIS5_value_temg":
							--index;
							if (!TypeIndex.ContainsKey(10))
							{
								TypeIndex.Add(10, index);
							}
							break;
						case "EIS5_value_float":
							tvs[index] = values[20];
							if (!TypeIndex.ContainsKey(20))
							{
								TypeIndex.Add(20, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Gleitkommawert (BYTE2)"),tvs[index]), index);
							break;
						case "EIS6_scaling_lux":
							tvs[index] = values[11];
							if (!TypeIndex.ContainsKey(11))
							{
								TypeIndex.Add(11, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Wert 0...255 (UINT8)"),tvs[index]), index);
							break;
						case "EIS6_scaling_val":
							tvs[index] = values[12];
							if (!TypeIndex.ContainsKey(12))
							{
								TypeIndex.Add(12, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Prozentwert (UINT8)"),tvs[index]), index);
							break;
						case "EIS6_scaling_wet":
							--index;
							if (!TypeIndex.ContainsKey(13))
							{
								TypeIndex.Add(13, index);
							}
							break;
						case "EIS6_scaling_wdr":
							--index;
							if (!TypeIndex.ContainsKey(14))
							{
								TypeIndex.Add(14, index);
							}
							break;
						case "EIS6_scaling_kelvin":
							--index;
							if (!TypeIndex.ContainsKey(15))
							{
								TypeIndex.Add(15, index);
							}
							break;
						case "EIS14_counter_unsigned":
							tvs[index] = values[17];
							if (!TypeIndex.ContainsKey(17))
							{
								TypeIndex.Add(17, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Zähler ganzzahlig (UINT32)"),tvs[index]), index);
							break;
						case "EIS10_counter_unsigned":
							tvs[index] = values[19];
							if (!TypeIndex.ContainsKey(19))
							{
								TypeIndex.Add(19, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Zähler ganzzahlig (UNIT16)"),tvs[index]), index);
							break;
						case "EIS14_counter_signed":
							tvs[index] = values[16];
							if (!TypeIndex.ContainsKey(16))
							{
								TypeIndex.Add(16, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Zähler Vorzeichen (INT32)"),tvs[index]), index);
							break;
						case "EIS10_counter_signed":
							tvs[index] = values[18];
							if (!TypeIndex.ContainsKey(18))
							{
								TypeIndex.Add(18, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Zähler Vorzeichen (INT16)"),tvs[index]), index);
							break;
						case "EIS14":
							tvs[index] = values[28];
							if (!TypeIndex.ContainsKey(28))
							{
								TypeIndex.Add(28, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Text"),tvs[index]), index);
							break;
						case "EIS5_value_lux":
							--index;
							if (!TypeIndex.ContainsKey(21))
							{
								TypeIndex.Add(21, index);
							}
							break;
						case "EIS5_value_speed_km":
							--index;
							if (!TypeIndex.ContainsKey(22))
							{
								TypeIndex.Add(22, index);
							}
							break;
						case "EIS5_value_speed_ms":
							--index;
							if (!TypeIndex.ContainsKey(23))
							{
								TypeIndex.Add(23, index);
							}
							break;
						case "NoSymbol_14Octets":
							--index;
							if (!TypeIndex.ContainsKey(30))
							{
								TypeIndex.Add(30, index);
							}
							break;
						case "EIS9_float_value":
							tvs[index] = values[29];
							if (!TypeIndex.ContainsKey(29))
							{
								TypeIndex.Add(29, index);
							}
							types.SetValue(new ObjectType(ResourceFactory.RManager.GetString("ObjectType_#Gleitkomma (BYTE4)"),tvs[index]), index);
							break;
					}
					// Runs after every name, including names with no case, so a slot is used up
					// even when nothing was stored in it.
					++index;
				}
				// A new array of new instances is returned on each access, so changes made to it
				// do not reach later callers.
				return (types);
			}
		}
	}
}
