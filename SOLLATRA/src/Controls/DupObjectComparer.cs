/*
 * Orders the rows of a duplicate-file grid for a custom sort, where each row is either a duplicate
 * group or a file inside one. Compare reads the sort column's header text and hands off to a name,
 * size or file-type comparer. Each comparer handles four pairings: group with group, group with
 * file, file with group, and file with file. A file is ranked against other rows through its
 * parent group's key, and a group is placed ahead of its own members in both directions, so each
 * group stays directly above its files. Most ties fall back to the hash so that rows of different
 * groups do not interleave.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using SOLLATRA.Data;
using SOLLATRA.ViewModel;
using System.ComponentModel;


namespace SOLLATRA.Controls
{
    /// <summary>
    /// Direction and Column are fixed at construction, so a different sort needs a new instance.
    /// </summary>
    internal class DupObjectComparer : IComparer
    {
        public DupObjectComparer(ListSortDirection direction, DataGridColumn column)
        {
           
            Direction = direction;
            Column = column;
        }

        /// <summary>
        /// Descending is produced by swapping the operands of each key comparison. The hash
        /// tie-break is never swapped, so tied rows keep the same relative order in both
        /// directions.
        /// </summary>
        public ListSortDirection Direction
        {
            get;
            private set;
        }

        /// <summary>
        /// Only this column's Header is read, and Compare casts it to string, so the header must be
        /// plain text.
        /// </summary>
        public DataGridColumn Column
        {
            get;
            private set;
        }

        private int CompareFileName(IFileObject objX, IFileObject objY)
        {
            // A null on either side counts as equal. This includes items that Compare turned into
            // null because they are not IFileObject.
            if (objX == null || objY == null)
                return 0;

            int result = 0;

            // Two groups are ordered by name and then by hash, so two groups with the same name
            // but different hashes still get a fixed order.
            if (objX is DupGroupObject && objY is DupGroupObject)
            {
                if (Direction == ListSortDirection.Ascending)
                    result = objX.Name.CompareTo(objY.Name);
                else
                    result = objY.Name.CompareTo(objX.Name);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }
            else if (objX is DupGroupObject && !(objY is DupGroupObject))
            {
                var groupX = (DupGroupObject)objX;
                // Returning -1 when the file belongs to this group keeps the group row above its
                // own member, whatever the direction.
                if (groupX.Contains(objY))
                    return -1;

                // Otherwise the file stands in for its parent group. For example, ascending, group
                // "b.txt" against a file whose parent is "a.txt" gives a positive result, so the
                // group row follows that file.
                if (Direction == ListSortDirection.Ascending)
                    result = objX.Name.CompareTo(((FileObject)objY).Parent.Name);
                else
                    result = ((FileObject)objY).Parent.Name.CompareTo(objX.Name);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;

            }
            else if (!(objX is DupGroupObject) && objY is DupGroupObject)
            {
                var groupY = (DupGroupObject)objY;
                // This mirrors the case above: returning 1 keeps a member below its own group in
                // both directions.
                if (groupY.Contains(objX))
                    return 1;

                if (Direction == ListSortDirection.Ascending)
                    result = ((FileObject)objX).Parent.Name.CompareTo(objY.Name);
                else
                    result = objY.Name.CompareTo(((FileObject)objX).Parent.Name);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }

            //objX and objY at the same file folder
            if (((FileObject)objX).Parent == ((FileObject)objY).Parent)
            {
                // Siblings in one group are ordered by their own names, with no hash tie-break.
                if (Direction == ListSortDirection.Ascending)
                    return objX.Name.CompareTo(objY.Name);
                else
                    return objY.Name.CompareTo(objX.Name);
            }
            else
            {
                // Files in different groups are ranked by their parents' names and then by hash,
                // so each file lands in the same relative place as its group row.
                if (Direction == ListSortDirection.Ascending)
                    result = ((FileObject)objX).Parent.Name.CompareTo(((FileObject)objY).Parent.Name);
                else
                    result = ((FileObject)objY).Parent.Name.CompareTo(((FileObject)objX).Parent.Name);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }
        }

        /// <summary>
        /// Uses the same four-way structure as CompareFileName, keyed on Size.
        /// </summary>
        private int CompareSize(IFileObject objX, IFileObject objY)
        {

            if (objX == null || objY == null)
                return 0;

            int result = 0;
            if (objX is DupGroupObject && objY is DupGroupObject)
            {
                if (Direction == ListSortDirection.Ascending)
                    result = objX.Size.CompareTo(objY.Size);
                else
                    result = objY.Size.CompareTo(objX.Size);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }
            else if (objX is DupGroupObject && !(objY is DupGroupObject))
            {
                var groupX = (DupGroupObject)objX;
                if (groupX.Contains(objY))
                    return -1;

                if (Direction == ListSortDirection.Ascending)
                    result = objX.Size.CompareTo(((FileObject)objY).Parent.Size);
                else
                    result = ((FileObject)objY).Parent.Size.CompareTo(objX.Size);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }
            else if (!(objX is DupGroupObject) && objY is DupGroupObject)
            {
                var groupY = (DupGroupObject)objY;
                if (groupY.Contains(objX))
                    return 1;

                if (Direction == ListSortDirection.Ascending)
                    result = ((FileObject)objX).Parent.Size.CompareTo(objY.Size);
                else
                    result = objY.Size.CompareTo(((FileObject)objX).Parent.Size);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }

            //objX and objY at the same file folder
            if (((FileObject)objX).Parent == ((FileObject)objY).Parent)
            {
                if (Direction == ListSortDirection.Ascending)
                    return objX.Size.CompareTo(objY.Size);
                else
                    return objY.Size.CompareTo(objX.Size);
            }
            else
            {
                // Unlike the name and type comparers, this branch compares the two files' own
                // sizes rather than their parents' sizes, then falls back to hash.
                if (Direction == ListSortDirection.Ascending)
                    result = objX.Size.CompareTo(objY.Size);
                else
                    result = objY.Size.CompareTo(objX.Size);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }
        }

        /// <summary>
        /// Uses the same four-way structure as CompareFileName, keyed on Extension.
        /// </summary>
        private int CompareFileType(IFileObject objX, IFileObject objY)
        {
            if (objX == null || objY == null)
                return 0;

            int result = 0;

            if (objX is DupGroupObject && objY is DupGroupObject)
            {
                if (Direction == ListSortDirection.Ascending)
                    result = objX.Extension.CompareTo(objY.Extension);
                else
                    result = objY.Extension.CompareTo(objX.Extension);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }
            else if (objX is DupGroupObject && !(objY is DupGroupObject))
            {
                var groupX = (DupGroupObject)objX;
                if (groupX.Contains(objY))
                    return -1;

                if (Direction == ListSortDirection.Ascending)
                    result = objX.Extension.CompareTo(((FileObject)objY).Parent.Extension);
                else
                    result = ((FileObject)objY).Parent.Extension.CompareTo(objX.Extension);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }
            else if (!(objX is DupGroupObject) && objY is DupGroupObject)
            {
                var groupY = (DupGroupObject)objY;
                if (groupY.Contains(objX))
                    return 1;

                if (Direction == ListSortDirection.Ascending)
                    result = ((FileObject)objX).Parent.Extension.CompareTo(objY.Extension);
                else
                    result = objY.Extension.CompareTo(((FileObject)objX).Parent.Extension);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }

            //objX and objY at the same file folder
            if (((FileObject)objX).Parent == ((FileObject)objY).Parent)
            {
                if (Direction == ListSortDirection.Ascending)
                    return objX.Extension.CompareTo(objY.Extension);
                else
                    return objY.Extension.CompareTo(objX.Extension);
            }
            else
            {
                // Files in different groups are ranked by their parents' extensions and then by
                // hash.
                if (Direction == ListSortDirection.Ascending)
                    result = ((FileObject)objX).Parent.Extension.CompareTo(((FileObject)objY).Parent.Extension);
                else
                    result = ((FileObject)objY).Parent.Extension.CompareTo(((FileObject)objX).Parent.Extension);

                if (result == 0)
                    return objX.Hash.CompareTo(objY.Hash);
                else
                    return result;
            }

        }

        #region IComparer Members

        /// <summary>
        /// Items that are not IFileObject become null here, which makes them compare equal to
        /// everything.
        /// </summary>
        int IComparer.Compare(object X, object Y)
        {
            IFileObject objX = X as IFileObject;
            IFileObject objY = Y as IFileObject;

            // The header must match one of the cases exactly; any other text, such as a translated
            // header, falls to default and returns 0 for every pair.
            switch ((string)Column.Header)
            {
                case "File Name":
                    return CompareFileName(objX, objY);
                case "Size":
                    return CompareSize(objX, objY);
                case "File Type":
                    return CompareFileType(objX, objY);
                default:
                    return 0;
            }
        }


        #endregion
    }
}
