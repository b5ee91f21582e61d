using System;
using System.Runtime.InteropServices;

namespace MELMENEX.rcp.PlugInCommunication
{
	/// <summary>
	/// Interface to create the property page from the KNX-reference manual.
	/// </summary>
	[Guid("6CCE401C-41E4-4ed2-AA2F-983AC584EE40")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPlugInData
	{
		#region	 init

		/// <summary>
		/// The interface is exposed only through IDispatch, so the host binds each call by its
		/// DispId rather than by name or vtable slot. Renaming a member is harmless, but changing a
		/// DispId, a parameter order or a marshalled type breaks any host already calling that id.
		/// The BStr marshalling passes the version as a COM string allocated by the caller.
		/// </summary>
		[DispId(1)]
		void SetPlugInVersion([MarshalAs(UnmanagedType.BStr)] string version);

		/// <summary>
		/// host
		/// </summary>
		/// <param name="host">*.prj</param>
		[DispId(2)]
		void SetHost([MarshalAs(UnmanagedType.IUnknown)] object host);

		/// <summary>
		/// article number
		/// </summary>
		/// <param name="number">article number</param>
		[DispId(3)]
		void SetArtNumber([MarshalAs(UnmanagedType.BStr)] string number);

		/// <summary>
		/// room name
		/// </summary>
		/// <param name="name">name</param>
		[DispId(4)]
		void SetRoomName([MarshalAs(UnmanagedType.BStr)] string name);

		/// <summary>
		/// device address
		/// </summary>
		/// <param name="physicalddress">address</param>
		[DispId(5)]
		void SetDeviceAddress([MarshalAs(UnmanagedType.BStr)] string physicalddress);
		/// <summary>
		/// Shows the property page
		/// </summary>
		[DispId(6)]
		void Show();

		/// <summary>
		/// This is a read-only property, so late-bound callers fetch it as a property get under
		/// DispId 7; adding a setter would change how that id is dispatched. The value is a 32-bit
		/// int, so any handle returned here has to fit in that width.
		/// </summary>
		[DispId(7)]
		int ApplicationHandle {get;}

		/// <summary>
		/// set the name of the project. set only the plain name, with no path.
		/// </summary>
		/// <param name="name">*.prj</param>
		[DispId(8)]
		void SetProjectName([MarshalAs(UnmanagedType.BStr)] string name);
		/// <summary>
		/// set the group address level
		/// </summary>
		/// <param name="addressLevel">address level</param>
        [DispId(9)]
		void SetGroupAddressLevel(int addressLevel);

		/// <summary>
		/// set the database path
		/// </summary>
		/// <param name="database">path to the database</param>
		[DispId(10)]
		void SetDatabasePath([MarshalAs(UnmanagedType.BStr)] string database);

		/// <summary>
		/// The int crosses as a 32-bit integer, and the interface itself gives no meaning to the
		/// number.
		/// </summary>
		[DispId(11)]
		void SetLanguageId(int languageId);

		/// <summary>
		/// The DispIds jump from 12 to 29 here and leave further gaps later, which late binding
		/// allows because ids need not be contiguous. A new member must take an id not already in
		/// this list, since two members sharing one id would make late-bound calls ambiguous.
		/// </summary>
		[DispId(12)]
		void SetDomainAddress(int domainAddress);
		/// <summary>
		/// set one main group
		/// </summary>
		/// <param name="mainGroupId">ID</param>
		/// <param name="groupAddress">GA</param>
		/// <param name="mainGroupName">Name</param>
		/// <param name="mainGroupDescription">description</param>
		/// <param name="passThrough">pass through</param>
		[DispId(29)]
		void SetMainGroup(int mainGroupId, short groupAddress, [MarshalAs(UnmanagedType.BStr)] string mainGroupName, [MarshalAs(UnmanagedType.BStr)] string mainGroupDescription, bool passThrough);

		/// <summary>
		/// set one middle group
		/// </summary>
		/// <param name="mainGroupId">FK</param>
		/// <param name="middleGroupId">ID</param>
		/// <param name="groupAddress">GA</param>
		/// <param name="middleGroupName">Name</param>
		/// <param name="middleGroupDescription">description</param>
		/// <param name="passThrough">pass through</param>
		[DispId(30)]
		void SetMiddleGroup(int mainGroupId, int middleGroupId, short groupAddress,  [MarshalAs(UnmanagedType.BStr)] string middleGroupName,  [MarshalAs(UnmanagedType.BStr)] string middleGroupDescription, bool passThrough);

		/// <summary>
		/// set up to 50 middle groups
		/// </summary>
		/// <param name="mainGroupId">FK</param>
		/// <param name="id">ID</param>
		/// <param name="address">GA</param>
		/// <param name="name">Name</param>
		/// <param name="description">description</param>
		/// <param name="passThrough">pass through</param>
		[DispId(33)]
		void SetMiddleGroups([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] mainGroupId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] id, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] address, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] name, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] description, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] passThrough);

		/// <summary>
		/// This function has been deprecated, and must be replaced with SetSubGroups3.
		/// </summary>
		[DispId(34)]
		void SetSubGroups([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] middleGroupId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] id, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] address, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] name, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] description, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] type, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] passThrough, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] central, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] groupaddress, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] linkToExternal);

		/// <summary>
		/// This function has been deprecated, and must be replaced with SetAssociations3.
		/// </summary>
		[DispId(35)]
		void SetAssociations([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] subGroupId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] deviceCommObjectId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] send, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] acknowledge);

		/// <summary>
		/// associations between subgroup and communication object id
		/// </summary>
		/// <param name="associationId">Id</param>
		[DispId(36)]
		void SetExtraAssociations2([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] associationId);

		/// <summary>
		/// This function has been deprecated, and must be replaced with SetDeviceCommObjects3.
		/// </summary>
		[DispId(38)]
		void SetDeviceCommObjects([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] deviceCommObjectId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] objectName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] commObjectFunction, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] objectDescription, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] visible, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] objectPriority, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] objectReadEnabled, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] objectWriteEnabled, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] communicationEnabled, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] transmmisionEnabled, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] objectUpdateEnabled, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] objectType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] commObjectNumber);

		
		/// <summary>
		/// set device communication objects
		/// </summary>
		/// <param name="objectDisplayOrder">Display order</param>
		/// <param name="parentParameterValue">Parent parameter value</param>
		/// <param name="eibDataTypeCode">EIB data type code (1..11=A..Q)</param>
		/// <param name="eibDataSubTypeCode">data subtype code (1,2 = A,B)</param>
		/// <param name="objectSubgroupText">object text object text</param>
		/// <param name="objectSubgroupText2">object text 2</param>
		[DispId(39)]
		void SetExtraDeviceCommObjects2([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] objectDisplayOrder, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] parentParameterValue, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] eibDataTypeCode, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] eibDataSubTypeCode, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] objectSubgroupText, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] objectSubgroupText2);

		/// <summary>
		/// set device communication objects 
		/// </summary>
		/// <param name="eibDataId">EIB data ID</param>
		/// <param name="eibDataType">EIB data type</param>
		/// <param name="eibDataLengthInBit">EIB data length in Bit</param>
		/// <param name="eibDataSubTypeId">EIB data subtype ID</param>
		/// <param name="allowedForCommObjects">Allowed for communication objects true/false</param>
		[DispId(40)]
		void SetExtraDeviceCommObjects3([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] eibDataId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] eibDataType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] eibDataLengthInBit, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] eibDataSubTypeId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] allowedForCommObjects);

		/// <summary>
		/// set exsiting but additional device parameters
		/// </summary>
		/// <param name="deviceParameterId">ID</param>
		/// <param name="parameterVisible">Parameter visible</param>
		[DispId(41)]
		void SetDeviceParameters([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] deviceParameterId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] parameterVisible);

		/// <summary>
		/// set exsiting but additional device parameters
		/// </summary>
		/// <param name="parameterValueLong">Parameter value as long</param>
		/// <param name="parameterValueDouble">Parameter value as double</param>
		/// <param name="parameterValueString">Parameter value as string</param>
		/// <param name="parameterId">Parameter ID</param>
		/// <param name="deviceParameterNumber">Device parameter number</param>
		/// <param name="programType">Program type</param>
		[DispId(42)]
		void SetExtraDeviceParameters2([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] parameterValueLong, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_R8)] double[] parameterValueDouble, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)]  string[] parameterValueString, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] parameterId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] deviceParameterNumber, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] programType);

		/// <summary>
		/// set exsiting but additional device parameters
		/// </summary>
		/// <param name="oValue">
		/// oValue (object value) can be one of the following types: 
		/// - Byte, 
		/// - SByte, 
		/// - Int16, 
		/// - UInt16, 
		/// - Int32, 
		/// - UInt32, 
		/// - Single, 
		/// - Double, 
		/// - Decimal, 
		/// - Boolean 
		/// - String
		/// </param>
		/// <param name="valueIsValid">Value is valid</param>
		[DispId(43)]
		void SetExtraDeviceParameters3([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] oValue, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] valueIsValid);

		/// <summary>
		/// additional device parameters
		/// </summary>
		/// <param name="displayOrder">Display order</param>
		/// <param name="accessRightsHigh">Access rights high</param>
		/// <param name="name">name</param>
		/// <param name="description">description</param>
		[DispId(44)]
		void SetParameterInfos([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] displayOrder, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] accessRightsHigh, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] name, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] description);

		/// <summary>
		/// additional device parameters
		/// </summary>
		/// <param name="parameterDefaultLong">Parameter default long</param>
		/// <param name="parameterDefaultDouble">Parameter default double</param>
		/// <param name="parameterDefaultString">Parameter default string</param>
		/// <param name="parentParmValue">Parent parameter value</param>
		/// <param name="parameterSize">Parameter size</param>
		/// <param name="parameterFunction">Parameter function</param>
		/// <param name="parameterAddress">Parameter address</param>
		/// <param name="parameterBitOffset">Parameter bit offset</param>
		/// <param name="parameterLabel">Parameter label</param>
		/// <param name="contextId">Context Id</param>
		/// <param name="patchAlways">Patch always</param>
		/// <param name="addressSpace">Address space</param>
		/// <param name="eibObjectRef">EIB object reference</param>
		/// <param name="eibPropertyId">EIB property ID</param>
		[DispId(45)]
		void SetExtraParameterInfos2([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] parameterDefaultLong, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_R8)] double[] parameterDefaultDouble, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] parameterDefaultString, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] parentParmValue, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] parameterSize, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] parameterFunction, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] parameterAddress, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] parameterBitOffset, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] parameterLabel, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] contextId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] patchAlways, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] addressSpace, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] eibObjectRef, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] eibPropertyId);

		/// <summary>
		/// additional device parameters
		/// </summary>
		/// <param name="oDefaultValue">Default value (UInt32, Int32, Double, Boolean, String)</param>
		/// <param name="baseType">BaseType (ENUM, NumericType, StringType, GroupAddressType )</param>
		/// <param name="isReadOnly">Is read only</param>
		/// <param name="uIHint">UI hint</param>
		/// <param name="sizeInBits">Size in bits</param>
		/// <param name="minValue">Min. value</param>
		/// <param name="maxValue">Max. value</param>
		[DispId(46)]
		void SetExtraParameterInfos3([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] oDefaultValue, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] baseType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] isReadOnly, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] uIHint, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] sizeInBits, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] minValue, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] maxValue);

		/// <summary>
		/// set all blob data of the device
		/// </summary>
		/// <param name="oBlobData">blob data</param>
		[DispId(47)]
        void SetDeviceBlobData(object oBlobData);

		/// <summary>
		/// set blob data bytes of the device
		/// </summary>
		/// <param name="tempFile">file containing blob</param>
		/// <param name="bytesLength">how many bytes in blob?</param>
		[DispId(48)]
		void SetDeviceBlobBytes(string tempFile, int bytesLength);

		/// <summary>
		/// set host directory incl. file name
		/// </summary>
		/// <param name="currentDirectory">current directory</param>
		[DispId(49)]
		void SetHostDirectory([MarshalAs(UnmanagedType.BStr)] string currentDirectory);

		/// <summary>
		/// medium type TP1, PL110, RF, IP
		/// </summary>
		/// <param name="mediumtype">medium type</param>
		[DispId(50)]
		void SetMediumType(int mediumtype);

		/// <summary>
		/// additional subgroup data
		/// </summary>
		/// <param name="middleGroupId">FK</param>
		/// <param name="id">GUID</param>
		/// <param name="address">GA</param>
		/// <param name="name">Name</param>
		/// <param name="description">description</param>
		/// <param name="type">type</param>
		/// <param name="passThrough">pass through</param>
		/// <param name="central">central</param>
		/// <param name="groupAddress">address</param>
		/// <param name="linkToExternal">link to external</param>
		[DispId(51)]
		void SetSubGroups3([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] middleGroupId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] id, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] address, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] name, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] description, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I2)] short[] type, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] passThrough, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] central, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] groupAddress, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] linkToExternal);

		/// <summary>
		/// additional associations data
		/// </summary>
		/// <param name="subGroupId">FK of subgroup</param>
		/// <param name="deviceCommObjectId">FK of device communication objects</param>
		/// <param name="send">priority send</param>
		/// <param name="acknowledge">priority acknowledge</param>
		[DispId(52)]
		void SetAssociations3([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] subGroupId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[] deviceCommObjectId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] send, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[] acknowledge);

		/// <summary>
		/// Set room view
		/// </summary>
		/// <param name="roomView">roomView</param>
		[DispId(64)]
		void SetRoomView(int roomView);

		/// <summary>
		/// Set GUIDs
		/// </summary>
		/// <param name="guids">guids</param>
		[DispId(65)]
		void SetGuids([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[] guids);

		/// <summary>
		/// Set actions
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="roomId">Room ID</param>
		/// <param name="functionId">Function ID</param>
		/// <param name="name">name</param>
		/// <param name="groupAddress">Group address</param>
		/// <param name="displayOrder">Display order</param>
		/// <param name="objectType">Object type</param>
		/// <param name="central">central</param>
		[DispId(66)]
		void SetActions(
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			id,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			roomId,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			functionId,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			name,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			groupAddress,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			displayOrder,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			objectType,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[]
			central
			);

		/// <summary>
		/// Set rooms
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="name">Name</param>
		/// <param name="number">Number</param>
		/// <param name="displayOrder">Display order</param>
		[DispId(67)]
		void SetRooms(
			[MarshalAs(UnmanagedType.BStr)] string
			id,
			[MarshalAs(UnmanagedType.BStr)] string name,
			int number,
			int displayOrder
			);

		/// <summary>
		/// Set functions
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="name">Name</param>
		/// <param name="number">Number</param>
		/// <param name="displayOrder">Display order</param>
		/// <param name="central">central</param>
		[DispId(68)]
		void SetFunctions(
			[MarshalAs(UnmanagedType.BStr)]
			string id,
			[MarshalAs(UnmanagedType.BStr)]
			string name,
			int number,
			int displayOrder,
			bool central
			);

		/// <summary>
		/// Set associations (pp)
		/// </summary>
		/// <param name="actionId">Action ID</param>
		/// <param name="communicationObjectId">Communication Object ID</param>
		/// <param name="groupSpeaker">Group speaker</param>
		/// <param name="send">Send</param>
		/// <param name="displayOrder">display order</param>
		[DispId(69)]
		void SetAssociationsPP(
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			actionId,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			communicationObjectId,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[]
			groupSpeaker,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[]
			send,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			displayOrder
			);

		/// <summary>
		/// Set communication objects (pp)
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="name">Name</param>
		/// <param name="displayOrder">Display order</param>
		/// <param name="channelId">Channel ID</param>
		/// <param name="singleAssociations">Single associations</param>
		/// <param name="canSend">Can send</param>
		/// <param name="canReceive">Can receive</param>
		/// <param name="type">Type</param>
		/// <param name="visible">Visible</param>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		/// <param name="ramptr">RAM Address</param>
		[DispId(70)]
		void SetCommunicationObjectsPP(
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			id,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			name,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			displayOrder,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] string[]
			channelId,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[]
			singleAssociations,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[]
			canSend,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[]
			canReceive,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			type,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BOOL)] bool[]
			visible,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			position,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			size,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] int[]
			ramptr
			);

		/// <summary>
		/// Set rcp's project database address
		/// </summary>
		/// <param name="prjDatabase">RCP's project database</param>
		[DispId(71)]
		void SetPrjDatabase(
			[MarshalAs(UnmanagedType.IUnknown)]
			object prjDatabase);

		/// <summary>
		/// Set device
		/// </summary>
		/// <param name="device">Device as in RCP</param>
		[DispId(72)]
		void SetDevice(
			[MarshalAs(UnmanagedType.IUnknown)]
			object device);

		/// <summary>
		/// Returns the whole path to rcp.exe
		/// </summary>
		/// <param name="rcpproductpath">path to rcp.exe</param>
		[DispId(73)]
		void RcpProductPath(out string rcpproductpath);

		/// <summary>
		/// Sets the outer device blob data (as shown by rcp.exe)
		/// </summary>
		/// <param name="outerDeviceBlobData">blob data</param>
		[DispId(74)]
		void SetOuterDeviceBlob(
			object outerDeviceBlobData);

		/// <summary>
		/// Set installation place
		/// </summary>
		/// <param name="instPlace">Installation place of the device</param>
		[DispId(75)]
		void SetInstallationPlace(
			[MarshalAs(UnmanagedType.BStr)]
			string instPlace);

		/// <summary>
		/// Set physical address of the device
		/// </summary>
		/// <param name="deviceAddress">address</param>
		[DispId(96)]
		void SetPhysAddress(
			int deviceAddress);

		/// <summary>
		/// Path to rcp.exe
		/// </summary>
		/// <param name="rcppath">path to rcp.exe</param>
		[DispId(97)]
		void RcpPath(
			out string rcppath);

		#endregion init
		#region methods
		/// <summary>
		/// The members from 101 onward are grouped as control methods, apart from the data setters
		/// above. Exit takes no arguments, so whatever the plug-in releases or closes at this point
		/// has to come from state stored by the earlier Set calls.
		/// </summary>
		[DispId(101)]
		void Exit();

		/// <summary>
		/// set not modal
		/// </summary>
		[DispId(112)]
		void SetNotModal();

		/// <summary>
		/// set windows handle 
		/// even if it seems obsolete.. do not deprecate!
		/// </summary>
		/// <param name="wHwnd">window handle</param>
		[DispId(113)]
		void SetHostWndHandle(int wHwnd);
		#endregion methods
	}
}
