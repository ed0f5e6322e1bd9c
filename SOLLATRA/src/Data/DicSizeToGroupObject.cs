/*
 * Groups files of roughly equal size in a concurrent map, keyed by the size of the file that
 * started each group.
 */
using System.Numerics;
using System.Collections.Concurrent;

namespace SOLLATRA.Data
{
    class DicSizeToGroupObject : ConcurrentDictionary<long, SmallGroupObject>
    {
        /// <summary>
        /// The file joins whichever group the enumeration reaches first whose key lies between
        /// Size*sizePercent and Size/sizePercent; with Size 1000 and 0.9 that range runs from 900
        /// to 1111. With no match it starts a new group that holds hash under its own size; on a
        /// match, hash goes unused.
        /// </summary>
        public void Add(FileObject fileObj, double sizePercent, BigInteger hash)
        {
            double per = sizePercent;
            long UpperSize = (long)(fileObj.Size / per);
            long LowerSize = (long)(fileObj.Size * per);

            foreach (var iter in this)
            { 
                if (iter.Key >= LowerSize && iter.Key <= UpperSize)
                {
                    iter.Value.Push(new SmallFileObject(fileObj.Name, fileObj.Folder, fileObj.Size));
                    return;
                }
            }
            {
                SmallGroupObject sgObj = new SmallGroupObject(hash);
                sgObj.Push(new SmallFileObject(fileObj.Name, fileObj.Folder, fileObj.Size));
                this[fileObj.Size] = sgObj;
            }
            return;
        }
    }
}
