// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;

namespace MELMENEX.pp.PDBEnums
{
	/// <summary>Parameter types. The program names some types two ways (the value grid one way, the
	/// copy and check code the other): those names are the same values.</summary>
	public enum ParamType
	{
		NODE, GROUP, CHANNEL, OPTION, LIST, BITARRAY, INT, LONG, FLOAT, TIME, TIMER4, TIMER5, TIMER9,
		STRING, TEXT010, TEXT020, TEXT200, BITMAP, USER_BITMAP, MATRIX, MatrixScene, MatrixTimeSwitch, V_COL,
		ChannelNameList, Constant, Text,
		ptCUTouch_Icon, ptImage, ptUTF8_EditText, ptUTF8_SelectableText, ptUTF8_StaticText,
		Alpha = STRING, ChannelName = CHANNEL, ParamNameChannel = CHANNEL, Float = FLOAT, Signed = INT, UnSigned = LONG,
		Symbol = BITMAP, Users = USER_BITMAP, BitField = BITARRAY
	}

	public enum ParameterSubType { None, Bitmap, Image, MDSStyle, Style, pstUserDefinedBitmap }

	public enum SortOrder { Ascending, Descending }

	/// <summary>Values 0..30 are the action type codes (IAction.ObjectType), in this order; the
	/// communication-object kinds follow above 30.</summary>
	public enum ObjectType
	{
		NoSymbol = 0, EIS1_switch, EIS2_dimming_control, EIS7_drive_move, EIS7_drive_step, EIS8_priority_control,
		EIS3_time, EIS4_date, EIS5_value_temp, EIS5_value_temd, EIS5_value_temg, EIS6_scaling_lux, EIS6_scaling_val,
		EIS6_scaling_wet, EIS6_scaling_wdr, EIS6_scaling_kelvin, EIS14_counter_signed, EIS14_counter_unsigned,
		EIS10_counter_signed, EIS10_counter_unsigned, EIS5_value_float, EIS5_value_lux, EIS5_value_speed_km,
		EIS5_value_speed_ms, NoSymbol_1Octet, NoSymbol_2Octets, NoSymbol_3Octets, NoSymbol_4Octets, EIS14,
		EIS9_float_value, NoSymbol_14Octets,
		Unknown = 31, Switch, Priority, Dimming, Value, Float, Time, Scene, Text, Initiator, Keys, Movement, Setpoint,
		IntValue, SignedByteValue, UnsignedIntValue, SignedIntValue, RealValue, PercentValue, LevelValue, BinaryValue,
		NibbleValue, SByteValue, UInt32Value, FloatValue, Int32Value, ControlDim,
		ShutterRelays, SlaveUpDown, SlaveVariable, SlaveStep, SlaveAbsolut, SlaveValue
	}

	/// <summary>Bus object-size codes.</summary>
	public enum ObjectSize { Unknown = -1, OneBit = 0, TwoBit = 1, FourBit = 3, OneByte = 7, TwoByte = 8, ThreeByte = 9, FourByte = 10, FourteenByte = 14 }

	/// <summary>Application kind. The parameter view switches on LIGHT2 (matrix only) and SCENE16
	/// (standard and matrix), the matrix on TimeSwitch and Scene: the names are the same kinds.
	/// ConfigurationSet and Container are flags (see BLogic.ApplicationType).</summary>
	[Flags]
	public enum AppType { Standard = 0, TimeSwitch = 1, LIGHT2 = 1, Scene = 2, SCENE16 = 2, ConfigurationSet = 0x10, Container = 0x20 }

	public enum Status { Released, NotReleased }
}

namespace MELMENEX.pp.BLogic
{
	using MELMENEX.pp.PDBEnums;

	/// <summary>Flags of an application's type, combined with <see cref="AppType"/>.</summary>
	public static class ApplicationType
	{
		public const AppType ConfigurationSet = AppType.ConfigurationSet;
		public const AppType Container = AppType.Container;
	}

	[Flags]
	public enum ProductType { SimpleDevice = 0, ComplexDevice = 1 }

	public enum DropAction { Connect, Move, Copy }

	public delegate bool ClientCancelDelegate(object sender, IDescription description);
	public delegate void ParametersChangedFinishedDelegate(object sender, IDescription description);
}
