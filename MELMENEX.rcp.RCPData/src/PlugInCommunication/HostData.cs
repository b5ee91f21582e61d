using System;
using System.Collections;

namespace MELMENEX.rcp.PlugInCommunication.ETS
{
	/// <summary>
	/// A main group of the host's group address tree.
	/// </summary>
	public class MainGroup
	{
		/// <summary>The host's id; null until the host created the group.</summary>
		public object id;
		public int address;
		public string name;
		public string description;
		public bool passThrough;
		public ArrayList middleGroups;
		/// <summary>Not empty when the group was made in the plug-in and must be created in the host.</summary>
		public Guid guid;
	}

	/// <summary>
	/// A middle group of the host's group address tree.
	/// </summary>
	public class MiddleGroup
	{
		public object id;
		public int mainGroupId;
		public int address;
		public string name;
		public string description;
		public bool passThrough;
		public ArrayList subGroups;
		public Guid guid;
	}

	/// <summary>
	/// A group address (sub group) of the host's tree.
	/// </summary>
	public class SubGroup
	{
		public object id;
		public int middleGroupId;
		/// <summary>The address within its middle group.</summary>
		public int address;
		public string name;
		public string description;
		/// <summary>The object type of its links; -1 when it has none.</summary>
		public short type;
		public bool HasAssociations;
		public bool passThrough;
		public bool central;
		public bool linkToExternalObject;
		/// <summary>The full 16-bit group address.</summary>
		public int groupAddress;
		/// <summary>The object size of its links; -1 for any size.</summary>
		public short objectSize;
		public Guid guid;
	}

	/// <summary>
	/// A communication object of the host's device.
	/// </summary>
	public struct DeviceCommObject
	{
		public int lDeviceCommObjectId;
		public string strObjectName;
		public string strCommObjectFunction;
		public string strObjectDescription;
		public string strObjectSubgroupText;
		public string strObjectSubgroupText2;
		public bool bVisible;
		public bool bObjectReadEnabled;
		public bool bObjectWriteEnabled;
		public bool bCommunicationEnabled;
		public bool bTransmmisionEnabled;
		public bool bObjectUpdateEnabled;
		public bool bAllowedForCommObjects;
		public short sObjectPriority;
		public short sObjectType;
		public short sCommObjectNumber;
		public short sEibDataTypeCode;
		public short sEibDataSubTypeCode;
		public short sEibDataId;
		public short sEibDataType;
		public short sEibDataLengthInBit;
		public short sEibDataSubTypeId;
		public int lObjectDisplayOrder;
		public int lParentParameterValue;
	}

	/// <summary>
	/// A link of the host between a communication object and a group address.
	/// </summary>
	public class Association
	{
		public object lSubGroupId;
		public bool bSend;
		public bool bAcknowledge;
		public int lDeviceCommObjectId;
		public short objectSize;
		public int lSubGroupToObjectId;
	}

	/// <summary>
	/// The host's medium names; the values are those of <see cref="MELMENEX.rcp.MediumType"/>.
	/// </summary>
	public static class MediumType
	{
		public const MELMENEX.rcp.MediumType TP = MELMENEX.rcp.MediumType.TP;
		public const MELMENEX.rcp.MediumType TP0 = MELMENEX.rcp.MediumType.TP0;
		public const MELMENEX.rcp.MediumType RF = MELMENEX.rcp.MediumType.RF;
	}
}

namespace MELMENEX.rcp.PlugInCommunication.PP
{
	/// <summary>
	/// How the action-mode host shows its actions: by room, by function, or both in either order.
	/// The code spells each value three ways; the spellings are one value.
	/// </summary>
	public enum RoomView
	{
		RA,
		RaView = RA,
		RoomActions = RA,
		FA,
		FaView = FA,
		FunctionActions = FA,
		RFA,
		RfaView = RFA,
		RoomFunctionActions = RFA,
		FRA,
		FraView = FRA,
		FunctionRoomActions = FRA
	}

	/// <summary>
	/// An action of the action-mode host.
	/// </summary>
	public class Action
	{
		public string id;
		public string roomId;
		public string functionId;
		public string name;
		public int groupAddress;
		public int displayOrder;
		public int objectType;
		public bool central;
	}
}

namespace MELMENEX.rcp.PlugInCommunication
{
	/// <summary>
	/// A room of the action-mode host.
	/// </summary>
	public class Room
	{
		public string id;
		public string name;
		public int number;
		public int displayOrder;
		public ArrayList functionIds;
	}

	/// <summary>
	/// A function of the action-mode host.
	/// </summary>
	public class Function
	{
		public string id;
		public string name;
		public int number;
		public int displayOrder;
		public bool central;
		public ArrayList roomIds;
	}

	/// <summary>
	/// A parameter of the host's device.
	/// </summary>
	public struct Parameter
	{
		public string Name;
		public object Value;
	}
}
