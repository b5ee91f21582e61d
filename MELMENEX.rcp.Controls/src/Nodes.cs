/*
 * Remembers the expand or collapse state for each Guid; reading an unknown ID stores and returns
 * Collapsed, so every node starts out collapsed.
 */
using System;
using System.Collections;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Summary description for Nodes.
	/// </summary>
	public class Nodes
	{
		private Hashtable nodes;

		public Nodes()
		{
			nodes = new Hashtable();
		}

		#region Properties

		public NodeState this[Guid id]
		{
			get
			{
				if(!nodes.ContainsKey(id))
				{
					nodes.Add(id, NodeState.Collapsed);
				}

				return (NodeState)nodes[id];
			}
			set 
			{
				nodes[id] = value;
			}
		}

		#endregion

		public void CollapseAll()
		{
			// Keys are enumerated from a clone because assigning into the table while enumerating
			// it would invalidate the enumerator.
			Hashtable copy = (Hashtable)nodes.Clone();
			IDictionaryEnumerator enumerator = copy.GetEnumerator();
			while(enumerator.MoveNext())
			{
				nodes[enumerator.Key] = NodeState.Collapsed;
			}
		}
	}
}
