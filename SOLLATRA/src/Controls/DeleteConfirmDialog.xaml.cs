/*
 * Modal confirmation window that lists the files passed in as its DataContext. OK sets
 * DialogResult to true and Cancel sets it to false; the caller reads that value from ShowDialog.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SOLLATRA.Data;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for DeleteConfirmDialog.xaml
    /// </summary>
    public partial class DeleteConfirmDialog : Window
    {
        /// <summary>
        /// Construction
        /// </summary>
        public DeleteConfirmDialog()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not a List<FileObject>, the cast yields null and the list
            // shows nothing.
            FileList.ItemsSource = this.DataContext as List<FileObject>;
        }
    }
}
