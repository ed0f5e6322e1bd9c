/*
 * Shows and edits a tree of registry keys held by RegNode.Root and bound to treeKeys. Before the
 * window loads, callers can add keys as Blocked through AddKeys and choose one to show with
 * SelectKey. SelectKey expands the nodes on the path and remembers the target, and OnLoaded walks
 * the generated TreeViewItem containers to select it. The buttons forward to the root node's add,
 * expand, collapse, lock and unlock operations; OK calls Save and closes with true, and Cancel
 * closes with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RegistryFixer.Settings.Data;

namespace RegistryFixer.Settings.UI
{
    /// <summary>
    /// Edits the protected-keys tree (regkeys.txt). OK saves it.
    /// </summary>
    public partial class ProtectedKeysDialog : Window
    {
        /// <summary>
        /// Every operation of the dialog goes through this node, and Save on it writes the tree.
        /// </summary>
        private readonly RegNode _root = RegNode.Root;
        /// <summary>
        /// Set by SelectKey and read by OnLoaded; null means there is nothing to select.
        /// </summary>
        private RegNode _selectNode;

        public ProtectedKeysDialog()
        {
            InitializeComponent();
            Title = Properties.Resources.IDS_TOOL_NAME;
            textProtectedKeys.Text = Properties.Resources.IDS_PROTECTED_KEYS;
            textDialogInfo.Text = Properties.Resources.IDS_PROTECTKEYS_DIALOG;
            textAddKey.Text = Properties.Resources.IDS_ADD_REGISTRY_KEY;
            buttonAdd.Content = Properties.Resources.IDS_ADD;
            textKeysYouLocked.Text = Properties.Resources.IDS_KEYS_YOU_LOCKED;
            textKeysAutoLocked.Text = Properties.Resources.IDS_KEYS_AUTO_LOCKED;
            textInfo.Text = Properties.Resources.IDS_PROTECTKEYS_INFO;
            buttonExpandAll.Content = Properties.Resources.IDS_EXPAND_ALL;
            buttonCollapseAll.Content = Properties.Resources.IDS_COLLAPSE_ALL;
            buttonLockAll.Content = Properties.Resources.IDS_LOCK_ALL;
            buttonUnlockAll.Content = Properties.Resources.IDS_UNLOCK_ALL;
            buttonOK.Content = Properties.Resources.IDS_OK;
            buttonCancel.Content = Properties.Resources.IDS_CANCEL;
            // The root itself is not shown; its children are the top rows.
            treeKeys.ItemsSource = _root.Children;
        }

        /// <summary>
        /// Adds the keys the engine could not fix as automatically locked. Null entries are skipped.
        /// </summary>
        public void AddKeys(string[] keys)
        {
            // keys must not be null, because the foreach would throw.
            foreach (string key in keys)
                if (key != null)
                    _root.Add(key, RegNode.KeyStatus.Blocked);
        }

        /// <summary>
        /// Expands the tree down to the key and selects it once shown. Null selects nothing.
        /// </summary>
        public void SelectKey(string key)
        {
            // Cleared first so that a failed lookup leaves no earlier target to select.
            _selectNode = null;
            if (key == null)
                return;
            RegNode node = _root;
            // Example: "HKEY_CURRENT_USER\Software\" trims to "HKEY_CURRENT_USER\Software" and
            // splits into two parts, and each part is matched case-insensitively against the child
            // names, one level at a time.
            foreach (string part in key.TrimEnd('\\').Split('\\'))
            {
                node = node.Children.FirstOrDefault(p => 0 == String.Compare(part, p.Name, true));
                // A part with no matching child stops the walk. Nodes already expanded stay
                // expanded, and _selectNode stays null.
                if (node == null)
                    return;
                node.IsExpanded = true;
            }
            _selectNode = node;
        }

        /// <summary>
        /// Tree containers exist only after layout, which is why selection waits for Loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_selectNode == null)
                return;
            Stack<RegNode> path = new Stack<RegNode>();
            // Pushing from the target up to the root, without including the root, leaves the
            // top-level node on top, so the pops go downward from the top.
            for (RegNode node = _selectNode; !node.IsRoot; node = node.Parent)
                path.Push(node);
            ItemsControl parent = treeKeys;
            TreeViewItem item = null;
            while (path.Count > 0 && parent != null)
            {
                // UpdateLayout makes the parent generate its child containers, which SelectKey's
                // expansion allows, so ContainerFromItem can find the next node. A null result
                // sets parent to null and ends the loop.
                parent.UpdateLayout();
                item = parent.ItemContainerGenerator.ContainerFromItem(path.Pop()) as TreeViewItem;
                parent = item;
            }
            // item is null when any level's container was missing, and then nothing is selected.
            if (item != null)
            {
                item.IsSelected = true;
                item.BringIntoView();
            }
        }

        /// <summary>
        /// The clicked element's DataContext is the row's RegNode, and that node's OnClick handles
        /// the click.
        /// </summary>
        private void OnStatusClick(object sender, MouseButtonEventArgs e)
        {
            ((RegNode)((FrameworkElement)sender).DataContext).OnClick();
        }

        private void OnAdd(object sender, RoutedEventArgs e)
        {
            // Invalid text shows a warning and adds nothing; the text box is left unchanged in
            // both cases.
            if (!RegNode.IsValidKey(textKey.Text))
            {
                MessageBox.Show(this, Properties.Resources.IDS_INVALID_KEY, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Added without a status argument, unlike AddKeys, which passes Blocked.
            _root.Add(textKey.Text);
        }

        private void OnExpandAll(object sender, RoutedEventArgs e) { _root.ExpandAll(); }
        private void OnCollapseAll(object sender, RoutedEventArgs e) { _root.CollapseAll(); }
        private void OnLockAll(object sender, RoutedEventArgs e) { _root.LockAll(); }
        private void OnUnlockAll(object sender, RoutedEventArgs e) { _root.UnlockAll(); }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Save runs before DialogResult is set, so the tree is written before the window
            // closes. If Save throws, the dialog stays open.
            _root.Save();
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Save is not called here, but changes already applied to _root's nodes stay in
            // memory.
            DialogResult = false;
        }
    }
}
