/*
 * Keeps an ordered, serializable list of ChannelName entries in one ArrayList, looked up either by
 * position or by the first entry whose Name equals a given string. Fill seeds unnamed entries only
 * into an empty list, and Add appends without checking for duplicates. The SetName, SetNewName and
 * ChangeChannelName methods edit an entry found by one of the two lookups and do nothing when no
 * entry is found.
 */
using System;
using System.Collections ;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Liste der Channelnamen
	/// </summary>
	[Serializable]
	public class ChannelNameList
	{
		protected ArrayList ar;
		
		public ChannelNameList()
		{
			ar = new ArrayList();
		}

		public void Fill()
		{
			if (GetCollection().Count == 0)
			{
				ChannelName at;
				// Creates keys 0 to 20; these entries have no Name, so the name lookup cannot find
				// them until SetName gives them one.
				for (int i = 0; i < 21; ++i)
				{
					at = new ChannelName();
					at.Key = i;
					GetCollection().Add(at);
				}
			}
		}
		
		private ArrayList GetCollection()
		{
			return ar;
		}

		public int Count
		{
			get
			{
				return GetCollection().Count;
			}
		}

		public bool HasChannelName(string name)
		{
			if (this[name] != null)
				return true;

			return false;
		}

		public bool HasChannelWithIndex(int index)
		{
			if (this[index] != null)
				return true;

			return false;
		}

		public ChannelName this[string name]
		{
			get
			{
				try
				{
					foreach (ChannelName at in GetCollection())
					{
						// Entries with a null Name are skipped, and when names are duplicated the
						// first one in list order wins.
						if (at.Name != null && at.Name.Equals(name))
							return at;
					}
					return null;
				}
				catch (IndexOutOfRangeException ex)
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// Kanalnamen holen über Channel
		/// </summary>
		public ChannelName this[int index]
		{
			get
			{
				try
				{
					// An index at or past the end yields null instead of an exception; with Count
					// 21, index 21 returns null.
					if (Count <= index)
						return null;

					return (ChannelName)GetCollection()[index];
				}
				catch (IndexOutOfRangeException ex)
				{
					throw ex;
				}
			}
		}

		public void Add(long optionKey, string name, string newName)
		{
			try
			{
				ChannelName at = new ChannelName();
				at.Key = optionKey;
				at.Name = name;
				at.NewName = newName;
				GetCollection().Add(at);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public void SetName(int index, string name)
		{
			ChannelName at = this[index];
			if(at!=null)
				at.Name = name;			
		}

		public void SetNewName(string name, string newName)
		{
			ChannelName at = this[name];
			if(at!=null)
				at.NewName = newName;
		}
		
		/// <summary>
		/// Änderung
		/// </summary>
		public void ChangeChannelName(string name, string newName)
		{
			try
			{
				ChannelName at = this[name];
				if (at != null)
				{
					at.Name = name;
					// A null newName falls back to the current Name, so whenever the entry exists
					// its NewName is overwritten one way or the other.
					if(newName != null)
						at.NewName = newName;
					else
						at.NewName = at.Name;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public void ChangeChannelName(int index, string name, string newName)
		{
			try
			{
				ChannelName at = this[index];
				if (at != null)
				{
					at.Name = name;
					if(newName != null)
						at.NewName = newName;
					else
						at.NewName = at.Name;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
	
	public delegate void ChangedEventHandler(object sender, EventArgs e);

}
