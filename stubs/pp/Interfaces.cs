// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using MELMENEX.pp.PDBEnums;

namespace MELMENEX.pp.BLogic
{
	public interface IData { }

	public interface IPrjDatabase
	{
		IProjects Projects { get; }
		IProductAssemblies ProductAssemblies(string path);
	}

	public interface IProjects : IEnumerable
	{
		void AddNew(ref IProject project, ref int index);
	}

	public interface IProductAssemblies : IEnumerable { }

	public interface IProductAsm
	{
		string DBName { get; }
		int Family { get; }
	}

	public interface IProject : IData
	{
		Guid ItemID { get; }
		string Name { get; set; }
		int Number { get; set; }
		string ProjectID { get; set; }
		DateTime Created { get; set; }
		DateTime Changed { get; set; }
		int Manufacturer { get; set; }
		int LanguageID { get; }
		string ProductDatabaseName { get; set; }
		string ProductDatabaseVersion { get; set; }
		string ProductDatabasePath { get; set; }
		string ProductDatabaseCompletePath { get; set; }
		IDomains Domains { get; }
		IFunctions Functions { get; }
		IActions Actions { get; }
	}

	public interface IDomain : IData
	{
		IProject Project { get; }
		IRooms Rooms { get; }
	}

	public interface IDomains : IEnumerable
	{
		IDomain Item(int index);
		[IndexerName("ItemAt")] IDomain this[int index] { get; }
	}

	public interface IRoom : IData
	{
		string Name { get; }
		IDomain Domain { get; }
		IActions Actions { get; }
		IFunctions Functions { get; }
		IActionsList ActionsOfFunction(IFunction function);
		int GetNextFreeGroupAddress { get; }
	}

	public interface IRooms : IEnumerable
	{
		IRoom Item(int index);
		[IndexerName("ItemAt")] IRoom this[int index] { get; }
	}

	public interface IFunction : IData
	{
		string Name { get; set; }
		int Number { get; set; }
		bool Central { get; set; }
		int DisplayOrder { get; set; }
		IProject Project { get; }
		IRooms Rooms { get; }
		IActionsList Actions { get; }
		IActionsList ActionsInRoom(IRoom room);
	}

	public interface IFunctions : IEnumerable
	{
		int Count { get; }
		void AddNew(out IFunction function, out int index);
	}

	public interface IAction : IData
	{
		Guid ItemID { get; }
		string Name { get; set; }
		int GroupAddress { get; set; }
		int ObjectType { get; set; }
		ObjectSize ObjectSize { get; }
		int DisplayOrder { get; set; }
		bool Central { get; set; }
		int Message { get; set; }
		bool LockTimeEvent { get; set; }
		bool SignalTon { get; set; }
		IFunction Function { get; set; }
		IRoom Room { get; }
		bool IsInUse { get; }
		IAssociations Associations { get; }
		bool CanDrop(IData data, DropAction dropAction);
	}

	public interface IActions : IEnumerable
	{
		int Count { get; }
		IAction Item(int index);
		void AddNew(out IAction action, out int index);
		void Update(IAction action);
		void Delete(IAction action);
		void Move(IAction action, IRoom room);
	}

	public interface IActionsList : IEnumerable
	{
		int Count { get; }
	}

	public interface IAssociation : IData
	{
		Guid ItemID { get; }
		IAction Action { get; set; }
		ICommunicationObject CommunicationObject { get; set; }
		int DisplayOrder { get; set; }
		bool Send { get; set; }
		bool GroupSpeaker { get; set; }
	}

	public interface IAssociations : IEnumerable
	{
		int Count { get; }
		IAssociation Item(int index);
		void AddNew(out IAssociation association, out int index);
		void Update(IAssociation association);
		void Delete(IAssociation association);
	}

	public interface IProduct
	{
		string Name { get; }
		ProductType Type { get; }
		Status Status { get; }
	}

	public interface IDevice : IData
	{
		Guid ItemID { get; }
		string TextItem { get; }
		IProduct Product { get; }
		IRoom Room { get; }
		int PhysAddr { get; set; }
		IChannelsList Channels { get; }
		IParametersList Parameters { get; }
		void ParametersChanged();
	}

	public interface IDevicesList : IEnumerable
	{
		int Count { get; }
		IDevice Item(int index);
		void SortByDisplayOrder(SortOrder order);
	}

	public interface IChannel : IData
	{
		Guid ItemID { get; }
		string Name { get; }
		int Number { get; }
		string ChannelTextItem { get; }
		bool Visible { get; }
		IDevice Device { get; }
		IChannel Channel { get; }
		IApplication Application { get; }
		IApplications Applications { get; }
		void SetApplication(IPDApplication application);
	}

	public interface IChannelsList : IEnumerable
	{
		int Count { get; }
		IChannel Item(int index);
	}

	public interface IApplication : IData
	{
		string Name { get; }
		AppType Type { get; }
		IParametersList Parameters { get; }
		ICommunicationObjectsList CommunicationObjects { get; }
	}

	public interface IPDApplication
	{
		string Name { get; }
		Status Status { get; }
	}

	public interface IApplications : IEnumerable
	{
		int Count { get; }
		IPDApplication Item(int index);
	}

	public interface ICommunicationObject : IData
	{
		Guid ItemID { get; }
		string Name { get; }
		ObjectType Type { get; }
		ObjectSize Size { get; }
		IChannel Channel { get; }
		bool Visible { get; }
		bool SingleAssociations { get; }
		bool Communication { get; set; }
		bool Read { get; set; }
		bool CanReceive { get; set; }
		bool CanSend { get; set; }
		bool Receive { get; set; }
		bool StateRequest { get; set; }
		IAssociations Associations { get; }
	}

	public interface ICommunicationObjectsList : IEnumerable
	{
		int Count { get; }
		ICommunicationObject Item(int index);
	}

	public interface IParameter : IData
	{
		Guid ItemID { get; }
		string Text { get; }
		ParamType Type { get; }
		long Value { get; set; }
		string StringValue { get; set; }
		float FloatValue { get; set; }
		long Init { get; }
		int DisplayOrder { get; }
		bool Visible { get; }
		object Variable { get; }
		IParametersList Parameters { get; }
		IChannel Channel { get; }
		IDevice Device { get; }
	}

	public interface IParametersList : IEnumerable
	{
		int Count { get; }
		IParameter Item(int index);
	}

	public interface IDescription
	{
		Description.ChangeType ChangeType { get; }
		object Data { get; }
	}

	public interface IOptionStruct
	{
		int Count { get; }
		Option this[int index] { get; }
	}

	public interface IVariable_Enum { IOptionStruct Option { get; } }
	public interface IVariable_Signed { int Min { get; } int Max { get; } }
	public interface IVariable_UnSigned { uint Min { get; } uint Max { get; } }
	public interface IVariable_Float { float Min { get; } float Max { get; } }
	public interface IVariable_Timer { int Min { get; } int Max { get; } string Format { get; } }
}
