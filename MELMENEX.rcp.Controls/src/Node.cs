using System;

namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Summary description for Item.
	/// </summary>
	public class Item
	{
		private object tag;
		private int level;

		public Item()
		{
		}

		public Item(object o, int level)
		{
			this.Tag = o;
			this.Level = level;
		}

		#region Properties

		/// <summary>
		/// Gets or sets node's level within the tree 
		/// </summary>
		public int Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		/// <summary>
		/// Gets or sets the object attached to the node
		/// </summary>
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Tree item that also carries an expand/collapse state and a Guid identifying the item it
	/// represents.
	/// </summary>
	public class Node : Item
	{
		private NodeState state;
		private Guid itemID;

		/// <summary>
		/// There is no parameterless constructor, so every node gets its state and ID when it is
		/// created.
		/// </summary>
		public Node(object tag, Guid itemID, NodeState state, int level)
		{
			this.Tag = tag;
			this.Level = level;
			this.state = state;
			this.itemID = itemID;
		}

		#region Properties

		/// <summary>
		/// Gets or sets node's expand/collapse state
		/// </summary>
		public NodeState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		/// <summary>
		/// Settable, so a node can be pointed at another item after creation.
		/// </summary>
		public Guid ItemID
		{
			get
			{
				return itemID;
			}
			set
			{
				itemID = value;
			}
		}

		#endregion
	}
}
