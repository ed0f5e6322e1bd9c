/*
 * Extends the WPF TreeView so that every generated item container, at every depth, is a
 * TreeListViewItem, and gives the tree a GridViewColumnCollection for column layouts. Each item
 * reports its nesting depth through Level.
 */
#region Using directives

using System.Windows;
using System.Windows.Controls;

#endregion

namespace PCAnalyzerUI
{
    public class TreeListView : TreeView
    {
        #region Public Properties

        private GridViewColumnCollection m_Columns;
        public GridViewColumnCollection Columns
        {
            get
            {
                // Created on first read, so every read returns the same collection.
                if( m_Columns == null )
                {
                    m_Columns = new GridViewColumnCollection();
                }
                return m_Columns;
            }
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Returning TreeListViewItem here and in the item class keeps nested levels on the same
        /// container type.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        /// <summary>
        /// Items that already are TreeListViewItem are used directly; any other item gets a new
        /// container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride( object item )
        {
            return item is TreeListViewItem;
        }

        #endregion
    }

    public class TreeListViewItem : TreeViewItem
    {
        int m_Level = -1;

        #region Overriden Methods
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride( object item )
        {
            return item is TreeListViewItem;
        }

        #endregion

        #region Public Methods
        public int Level
        {
            get
            {
                // Depth is worked out once and cached: an item owned by another TreeListViewItem
                // is one deeper than it, and an item owned by the tree is 0, so a grandchild reads
                // 2.
                if( m_Level == -1 )
                {
                    TreeListViewItem parent = ItemsControlFromItemContainer( this ) as TreeListViewItem;
                    m_Level = ( parent != null ) ? parent.Level + 1 : 0;
                }
                return m_Level;
            }
        }
        #endregion
    }
}
