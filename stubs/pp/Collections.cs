// Stands in for the MELMENEX.pp libraries; written from the program's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MELMENEX.pp.PDBEnums;

namespace MELMENEX.pp.BLogic
{
	/// <summary>Common list: Item(i), indexer, Count. Enumeration runs over a snapshot, so callers
	/// may delete from the list while they walk it.</summary>
	[Serializable]
	public abstract class DataList<T> : IEnumerable where T : class
	{
		internal List<T> items = new List<T>();

		public int Count { get { return items.Count; } }
		public T Item(int index) { return items[index]; }
		[IndexerName("ItemAt")] public T this[int index] { get { return items[index]; } }
		public IEnumerator GetEnumerator() { return items.ToArray().GetEnumerator(); }
		internal void Add(T item) { if (!items.Contains(item)) items.Add(item); }
		internal bool Remove(T item) { return items.Remove(item); }
	}

	[Serializable] public class Domains : DataList<IDomain>, IDomains { }
	[Serializable] public class Rooms : DataList<IRoom>, IRooms { }
	[Serializable] public class ChannelsList : DataList<IChannel>, IChannelsList { }
	[Serializable] public class CommunicationObjectsList : DataList<ICommunicationObject>, ICommunicationObjectsList { }
	[Serializable] public class Applications : DataList<IPDApplication>, IApplications { }

	[Serializable]
	public class Projects : DataList<IProject>, IProjects
	{
		readonly PrjDatabase database;
		internal Projects(PrjDatabase database) { this.database = database; }

		/// <summary>Creates a project with one domain holding one room.</summary>
		public void AddNew(ref IProject project, ref int index)
		{
			Project p = new Project(database);
			Add(p);
			project = p;
			index = Count - 1;
		}
	}

	[Serializable]
	public class Functions : DataList<IFunction>, IFunctions
	{
		readonly Project project;
		internal Functions(Project project) { this.project = project; }

		public void AddNew(out IFunction function, out int index)
		{
			function = new Function(project);
			Add(function);
			index = Count - 1;
		}
	}

	/// <summary>The actions of a room.</summary>
	[Serializable]
	public class Actions : DataList<IAction>, IActions
	{
		readonly Room room;
		internal Actions(Room room) { this.room = room; }

		public void AddNew(out IAction action, out int index)
		{
			action = new Action(room);
			Add(action);
			index = Count - 1;
		}

		public void Update(IAction action)
		{
			Add(action);
			((Action)action).Room = room;
		}

		/// <summary>Removes the action and every link it has.</summary>
		public void Delete(IAction action)
		{
			foreach (IAssociation a in action.Associations)
				action.Associations.Delete(a);
			Remove(action);
		}

		public void DeleteFromCollectionOnly(IAction action) { Remove(action); }

		public void Move(IAction action, IRoom target)
		{
			Remove(action);
			((Room)target).Actions.Update(action);
		}

		public void SortByGroupAddress(SortOrder order) { ActionsList.Sort(items, order); }
	}

	/// <summary>A computed list of actions (of a function, or of a function in a room).</summary>
	[Serializable]
	public class ActionsList : DataList<IAction>, IActionsList
	{
		internal ActionsList(IEnumerable<IAction> actions) { items.AddRange(actions); }

		/// <summary>Sorts this list and the room lists its actions come from.</summary>
		public void SortByGroupAddress(SortOrder order)
		{
			Sort(items, order);
			foreach (IAction a in items)
				if (a.Room != null) ((Actions)a.Room.Actions).SortByGroupAddress(order);
		}

		internal static void Sort(List<IAction> list, SortOrder order)
		{
			IAction[] sorted = (order == SortOrder.Ascending ? list.OrderBy(a => a.GroupAddress) : list.OrderByDescending(a => a.GroupAddress)).ToArray();
			list.Clear();
			list.AddRange(sorted);
		}
	}

	/// <summary>The links of an action or of a communication object.</summary>
	[Serializable]
	public class Associations : DataList<IAssociation>, IAssociations
	{
		readonly object owner;
		internal Associations(object owner) { this.owner = owner; }

		public void AddNew(out IAssociation association, out int index)
		{
			Association a = new Association(((Data)owner).Database);
			if (owner is ICommunicationObject) a.CommunicationObject = (ICommunicationObject)owner;
			else a.Action = (IAction)owner;
			association = a;
			Add(a);
			index = Count - 1;
		}

		/// <summary>Stores the link in this list, its action's list and its object's list.</summary>
		public void Update(IAssociation association)
		{
			Add(association);
			if (association.Action != null) ((Associations)association.Action.Associations).Add(association);
			if (association.CommunicationObject != null) ((Associations)association.CommunicationObject.Associations).Add(association);
		}

		/// <summary>Removes the link from both sides.</summary>
		public void Delete(IAssociation association)
		{
			Remove(association);
			if (association.Action != null) ((Associations)association.Action.Associations).Remove(association);
			if (association.CommunicationObject != null) ((Associations)association.CommunicationObject.Associations).Remove(association);
		}

		public void DeleteFromCollectionOnly(IAssociation association) { Remove(association); }
	}

	[Serializable]
	public class DevicesList : DataList<IDevice>, IDevicesList
	{
		public void SortByDisplayOrder(SortOrder order)
		{
			IDevice[] sorted = (order == SortOrder.Ascending ? items.OrderBy(d => ((Device)d).DisplayOrder) : items.OrderByDescending(d => ((Device)d).DisplayOrder)).ToArray();
			items.Clear();
			items.AddRange(sorted);
		}
	}

	[Serializable]
	public class ParametersList : DataList<IParameter>, IParametersList
	{
		internal ParametersList(IData parent) { ParentOfList = parent; }

		/// <summary>The device, channel or parameter that owns the list.</summary>
		public IData ParentOfList { get; private set; }

		/// <summary>Sets every parameter of the list (and below) back to its initial value.</summary>
		public void Reset()
		{
			foreach (Parameter p in items) { p.ResetValue(); ((ParametersList)p.Parameters).Reset(); }
		}
	}
}
