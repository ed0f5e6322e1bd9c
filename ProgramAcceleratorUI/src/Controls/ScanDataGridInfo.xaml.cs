using System;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;

using BELVIVEL;
using BELVIVEL.Common;

using ProgramAcceleratorUI.Classes;
using ProgramAcceleratorUI.Properties;
using System.Windows.Threading;

namespace ProgramAcceleratorUI.Controls
{
    /// <summary>
    /// Interaction logic for ScanDataGridInfo.xaml
    /// </summary>
    public partial class ScanDataGridInfo : UserControl, INotifyPropertyChanged 
    {
        #region Events and Delegates

        /// <summary>
        /// Fired when the check all mark has been clicked
        /// </summary>
        /// <param name="CheckItem"></param>
        internal delegate void CheckAllItems_Delegate( Boolean CheckItem );
        /// <summary>
        /// Assigned by the owning page; the grid keeps no check state of its own.
        /// </summary>
        internal CheckAllItems_Delegate CheckAllItems;

        /// <summary>
        /// Determines if all the items are checked
        /// </summary>
        /// <returns></returns>
        internal delegate Boolean GetAllItemsChecked_Delegate();
        internal GetAllItemsChecked_Delegate GetAllItemsChecked;

        /// <summary>
        /// Called when the row item check state has changed
        /// </summary>
        internal delegate void RowItemCheckStateChanged_Delegate();
        internal RowItemCheckStateChanged_Delegate RowItemCheckStateChanged;
        
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Fields and Properties
        /// <summary>
        /// Gets the associated datagrid
        /// </summary>
        public DataGrid GetDataGrid
        {
            get
            {
                return AcceleratableItems;
            }
        }

        /// <summary>
        /// The setter always raises the change notification, even when the value is unchanged.
        /// </summary>
        private Boolean bSelectAll_CheckBox_Enabled;
        /// <summary>
        /// Determines if the Select All Checkbox is Enabled
        /// </summary>
        public Boolean SelectAll_CheckBox_Enabled
        {
            get
            {
                return bSelectAll_CheckBox_Enabled;
            }
            set
            {
                bSelectAll_CheckBox_Enabled = value;
                NotifyPropertyChanged("SelectAll_CheckBox_Enabled");
            }
        }

        /// <summary>
        /// Determines if the check all is checked.  Calls the delegates assigned by the owner
        /// </summary>
        public Boolean SelectAll_CheckBox_Checked
        {
            // Nothing is stored: each read asks the owner, so the header box reflects the current
            // item states.
            get
            {
                return GetAllItemsChecked();
            }
            set
            {
                // A write is passed to the owner and ignored when no owner delegate is set.
                if (CheckAllItems != null)
                {
                    CheckAllItems(value);
                }
            }
        }
        #endregion

        #region CTOR
        /// <summary>
        /// Constructor
        /// </summary>
        public ScanDataGridInfo()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {}
        } 
        #endregion

        #region Data_Grid
        /// <summary>
        /// Row level checked has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RowItem_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Handles both Checked and Unchecked. The owner updates category and Fix Now state
            // first, then the header box is told to re-read.
            if (RowItemCheckStateChanged != null)
            {
                RowItemCheckStateChanged();
            }
            NotifyPropertyChanged("SelectAll_CheckBox_Checked");

        } 
        #endregion
        #region NotifyPropertyChanged
        /// <summary>
        /// Notifies the change
        /// </summary>
        /// <param name="sPropertyName"></param>
        private void NotifyPropertyChanged(String sPropertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        } 
        #endregion
    }
}
