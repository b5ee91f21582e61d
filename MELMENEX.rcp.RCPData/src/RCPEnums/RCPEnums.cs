using System;

namespace MELMENEX.rcp.RCPEnums
{
	/// <summary>
	/// The main program that hosts the plug-in, and so the kind of address a link points to.
	/// The code names each value in several ways; the spellings are one value.
	/// </summary>
	public enum MainApplication
	{
		RCP,
		/// <summary>Group address mode: links point to group addresses.</summary>
		ETS,
		Ets = ETS,
		Function = ETS,
		/// <summary>Action mode: links point to the actions of rooms and functions.</summary>
		PP,
		PP40x = PP,
		PowerPro = PP,
		Room = PP,
		EAES
	}

	/// <summary>
	/// The level of a group address. Main/Middle/Sub and main/middle/sub are the same values.
	/// </summary>
	public enum GroupAddressType
	{
		Main,
		main = Main,
		Middle,
		middle = Middle,
		Sub,
		sub = Sub
	}

	/// <summary>
	/// The bus medium, as the function view uses it; the values are those of <see cref="MELMENEX.rcp.MediumType"/>.
	/// </summary>
	public static class MediumType
	{
		public const MELMENEX.rcp.MediumType TP0 = MELMENEX.rcp.MediumType.TP0;
		public const MELMENEX.rcp.MediumType KNXTP = MELMENEX.rcp.MediumType.KNXTP;
		public const MELMENEX.rcp.MediumType PL = MELMENEX.rcp.MediumType.PL;
		public const MELMENEX.rcp.MediumType RF = MELMENEX.rcp.MediumType.RF;
	}
}

namespace MELMENEX.rcp
{
	/// <summary>
	/// The bus medium, as the host sends it with SetMediumType. One type for the host's and the
	/// function view's medium, so that code importing both names gets the same values; TP, TP0 and
	/// KNXTP are twisted pair.
	/// </summary>
	public enum MediumType
	{
		TP = 0,
		TP0 = TP,
		KNXTP = TP,
		PL = 1,
		RF = 2
	}
}
