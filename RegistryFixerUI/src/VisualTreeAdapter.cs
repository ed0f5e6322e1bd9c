/*
 * Wraps a WPF element so LinqToVisualTree queries can walk its visual-tree children and parent
 * through VisualTreeHelper.
 */
using System.Collections.Generic;
using LinqToVisualTree;
using System.Windows;
using System.Windows.Media;

namespace RegistryFixerUI
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;

        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }

        /// <summary>
        /// Lazy: the child count is read when enumeration begins, not when Children() is called.
        /// </summary>
        public IEnumerable<DependencyObject> Children()
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(_item);

            for (int i = 0; i < childrenCount; i++)
            {
                yield return VisualTreeHelper.GetChild(_item, i);
            }
        }

        public DependencyObject Parent
        {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }
}
