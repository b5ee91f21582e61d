using System;


namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Summary description for ChannelName.
	/// </summary>
	[ Serializable () ]
	public class ChannelName
	{
		public ChannelName()
		{
		}

		#region API
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public string NewName
		{
			get
			{
				return newName;
			}
			set
			{
				newName = value;
			}
		}
		public long Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}
		#endregion API

		/// <summary>
		/// Lists show NewName. It is null until set.
		/// </summary>
		public override string ToString()
		{
			return NewName;
		}

		#region Internal
		private string name;
		//	string representation of channel name with maximum 8 chars 
		private string newName;
		//	a project internal key
		private long key;
		#endregion Internal
	}
}
