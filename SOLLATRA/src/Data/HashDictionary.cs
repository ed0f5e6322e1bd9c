/*
 * Groups files by content hash. Each file goes into its permanent group in the dictionary and also
 * into a pending group. GetDupStacks hands out copies of pending groups, so a later call reports
 * only files pushed since that group was last handed out.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Numerics;

namespace SOLLATRA.Data
{
    class HashDictionary : ConcurrentDictionary<BigInteger, SmallGroupObject>
    {
        private object pendingStackLock = new object();
        private ConcurrentDictionary<BigInteger, SmallGroupObject> pendingStack =
            new ConcurrentDictionary<BigInteger, SmallGroupObject>();

        public HashDictionary(): base()
        {
        }

        public void AddFileObject(BigInteger hash, SmallFileObject sfObj)
        {
            SmallGroupObject sGroup = GetOrAdd(hash, NewValueFactory);
            sGroup.Push(sfObj);
            // The lock keeps a push from landing between GetDupStacks cloning a pending group and
            // clearing it.
            lock (pendingStackLock)
            {
                SmallGroupObject pendingGroup = pendingStack.GetOrAdd(hash, NewValueFactory);
                pendingGroup.Push(sfObj);
            }
        }

        private SmallGroupObject NewValueFactory(BigInteger key)
        {
            return new SmallGroupObject(key);
        }

        public new void Clear()
        {
            base.Clear();
            pendingStack.Clear();
        }

        /// <summary>
        /// Clones and then clears only the pending groups whose IsMultiple is true and that hold
        /// files; the others keep their files for a later call. Returns an empty collection, never
        /// null.
        /// </summary>
        public IEnumerable<SmallGroupObject>? GetDupStacks()
        {
            Collection<SmallGroupObject> dupGroups = new Collection<SmallGroupObject>();
            lock(pendingStackLock)
            {
                foreach (SmallGroupObject item in pendingStack.Values)
                {
                    if (item.IsMultiple)
                    {
                        if(item.Count > 0)
                        {
                            dupGroups.Add(item.Clone());
                            item.Clear();
                        }
                    }
                }
            }
            return dupGroups;
        }
    }
}
