/*
 * Keeps a reference-counted set of distinct characters, each tracking two separate counts:
 * projected uses and system uses. Adding a character raises the matching count or creates an
 * entry, but refuses new characters once the pool size reaches RCPInit.MaximumOfCharacters.
 * Removal lowers the projected count and drops an entry only when both counts are zero. A bulk
 * call clears every projected use at once. The lazily created Hashtable behind Pool is the only
 * shared state.
 */
namespace MELMENEX.rcp.RCPData
{
    using System;
    using System.Collections;
    using System.Diagnostics;

    [System.Serializable()]
    public class RCPTextPool
    {
        private Hashtable pool = null;
      
        public RCPTextPool()
        {
        }

        public uint Count
        {
            get
            {
                return (uint)Pool.Count;
            }
        }


        public char[] CharList
        {
            get
            {
                // The array is filled from the hashtable keys and then sorted by char code, so
                // callers get ascending order regardless of hash order.
                char[] list = new char[Pool.Count];
                uint lauf = 0;
                foreach(DictionaryEntry entry in Pool)
                {
                    list[lauf++] = (char)entry.Key;
                }
                Array.Sort(list);
                return list;
            }
        }

      
        public bool AddCharacter(char c, bool projected)
        {
            // A character already in the pool never hits the size limit; only the counter for the
            // requested kind of use goes up.
            if(Pool.Contains(c))
            {
                // das Zeichen wird bereits benutzt
                if(projected)
                {
                    ((CharItem)(Pool[c])).referenceCounterProjected++;
                }
                else
                {
                    ((CharItem)(Pool[c])).referenceCounterSystem++;
                }
            }
            else
            {
                // das Zeichen wird noch nicht benutzt --> in den Pool aufnehmen
                if(Pool.Count == RCPInit.MaximumOfCharacters)
                {
                    // A new character at the limit is not added, and the caller gets false.
                    Trace.WriteLine("Die maximale Anzahl der verfügbaren Zeichen ist überschritten.");
                    return false;
                }
                Pool.Add(c, new CharItem(c, projected));
            }   
            return true;
        }


        public void RemoveProjectedCharacter(char c)
        {
            object o = Pool[c];
            // The Hashtable indexer yields null for a missing key, so an unknown character is only
            // traced.
            if(o == null)
            {
                Trace.WriteLine(string.Format("RemoveCharacter: Das Zeichen {0} ist nicht im Zeichen-Pool enthalten.", c));
                return;
            }
            // das Zeichen wird benutzt
            CharItem item = (CharItem)o;
            if(item.referenceCounterProjected > 0)
            {
                // Zeichen wird noch benutzt 
                item.referenceCounterProjected--;
            }
            // Example: system 1, projected 1 becomes projected 0 with a sum of 1, so the entry
            // stays for its system use.
            if(item.referenceCounterProjected + item.referenceCounterSystem == 0)
            {
                Pool.Remove(c);
            }
        }


        public void RemoveProjectedCharacters()
        {
            IDictionaryEnumerator enumerator = Pool.GetEnumerator();
            while(enumerator.MoveNext())
            {
                CharItem item = (CharItem)enumerator.Value;
                if(item.referenceCounterSystem == 0 && item.referenceCounterProjected > 0)
                {
                    Pool.Remove(enumerator.Key);
                    // Removing from a Hashtable invalidates its enumerator, so iteration restarts
                    // from the beginning. Entries visited earlier already had their projected
                    // count zeroed and simply pass through the else branch again.
                    enumerator = Pool.GetEnumerator();
                }
                else
                {
                    // Characters still used by the system stay in the pool but lose all their
                    // projected uses.
                    item.referenceCounterProjected = 0;
                }
            }
        }


        private Hashtable Pool
        {
            get
            {
                if(pool == null)
                {
                    pool = new Hashtable();
                }
                return pool;
            }
        }

        [System.Serializable()]
        private class CharItem
        {
            public char character;
            public uint referenceCounterProjected;
            public uint referenceCounterSystem;

            /// <summary>
            /// A new item starts with exactly one use of the given kind.
            /// </summary>
            public CharItem(char c, bool projected)
            {
                character = c;
                if(projected)
                {
                    referenceCounterProjected = 1;
                }
                else
                {
                    referenceCounterSystem = 1;
                }
            }
        }
    }
}
