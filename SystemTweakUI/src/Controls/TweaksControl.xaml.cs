using static BELVIVEL.Common.Commands;
using BELVIVEL.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SystemTweakUI.Classes;
using SystemTweakUI.Properties;

namespace SystemTweakUI.Controls
{
	/// <summary>
	/// Interaction logic for TweaksControl.xaml
	/// </summary>
	public partial class TweaksControl : UserControl
	{
        #region Private Data

        /// <summary>
        /// Only groups with at least one tweak supported on this OS are kept; the list is the
        /// DataContext for the settings and pending panes, and the pending total is summed over it.
        /// </summary>
        private List<TweakGroup> tweakGroups;
        private ManagedTweakEngine managedEngine;
        private Brush originalBorder1Brush;
        private Brush originalBorder2Brush;
        private Brush originalBorder3Brush;
        private Brush originalBorder4Brush;
        private string os = "";
        private string platform = "";
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TweaksControl()
        {
            InitializeComponent();
            // The starting brushes are captured here because the expand, collapse and undo
            // handlers set the frame borders to transparent and later need these to restore them.
            originalBorder1Brush = border1.BorderBrush;
            originalBorder2Brush = border2.BorderBrush;
            originalBorder3Brush = border3.BorderBrush;
            originalBorder4Brush = border4.BorderBrush;
            // The handler is attached before LoadTweaks so that the tweak list is in place when
            // any change event arrives; UserControl_Unloaded detaches it again.
            TweakManager.Instance.TweakChangedEvent += new TweakManager.TweakChangedEventHandler(Instances_TweakChangedEvent);
            LoadTweaks();

            // Nothing is pending at start, so the header shows a count of zero and the caution
            // icon and results pane stay hidden.
            ChangesPendingText.Text = string.Format(SystemTweakUI.Properties.Resources.IDS_CHANGESPENDING, 0);
            CautionIcon.Visibility = Visibility.Collapsed;
            ExpanderHeaderResults.Visibility = Visibility.Collapsed;

            // disable apply till there are changes
            this.WizardBar.Disable = BUTTONS.BUTTON_APPLY;
            this.UndoButton.IsEnabled = false;
        }

        #endregion

        #region TweakEngine
        /// <summary>
        /// This handles when all data in tweaks are changed from custom callback
        /// To make sure the engine has the same value, 
        /// we need to reload the engine to latest data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instances_TweakChangedEvent(object sender, TweakChangedArgs e)
        {
            // StatusChanged keeps the per-group pending counters and header state in step;
            // ValueChanged writes the new value straight into the engine object for that tweak.
            switch (e.Reason)
            {
                case ChangeReason.StatusChanged:
                    {
                        // Each change to Pending adds one to the group count and each change back
                        // to NoChange takes one away. The count stays right only if a tweak
                        // changes status once per edit. For example, two tweaks marked Pending and
                        // one reset gives a count of 1.
                        if (e.Tweak.Status == TweakStatus.Pending)
                        {
                            e.Group.TweakChangedCount++;
                        }
                        else if (e.Tweak.Status == TweakStatus.NoChange)
                        {
                            e.Group.TweakChangedCount--;
                        }
                        // GetTotalPendingCount also enables or disables Apply and Undo, so it must
                        // run after the group counter has been updated.
                        int total = GetTotalPendingCount();
                        ChangesPendingText.Text = string.Format(SystemTweakUI.Properties.Resources.IDS_CHANGESPENDING, total);
                        if (total == 0)
                        {
                            CautionIcon.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            CautionIcon.Visibility = Visibility.Visible;
                        }
                        // A group shows as pending while any of its tweaks is pending. The pending
                        // pane's trigger hides a group whose Status is NoChange.
                        if (e.Group.TweakChangedCount > 0)
                        {
                            e.Group.Status = TweakStatus.Pending;
                        }
                        else
                        {
                            e.Group.Status = TweakStatus.NoChange;
                        }
                    }
                    break;
                case ChangeReason.ValueChanged:
                    {
                        // The copied group collects a clone of the changed tweak. It is filled in
                        // but not passed on anywhere in this handler.
                        List<TweakGroup> newGroups = new List<TweakGroup>();
                        TweakGroup group = new TweakGroup();
                        newGroups.Add(group);
                        group.GroupName = e.Group.GroupName;

                        if (managedEngine != null)
                        {
                            // The engine is addressed by the group index taken from the XML and by
                            // the tweak's position inside that group. Hidden groups are dropped
                            // from tweakGroups but keep their original Index.
                            int groupIndex = e.Group.Index;
                            int tweakIndex = e.Tweak.Index;
                            object tweak = managedEngine.GetTweak(groupIndex, tweakIndex);
                            switch (e.Tweak.Type)
                            {
                                case TweakType.CheckBox:
                                    // Checkbox values are the localized Enabled/Disabled strings,
                                    // mapped to 1 and 0. A value that matches neither string
                                    // leaves the engine unchanged.
                                    if (e.Tweak.Value == SystemTweakUI.Properties.Resources.IDS_Enabled)
                                    {
                                        managedEngine.EnableCheckBoxTweak(tweak, 1);
                                    }
                                    if (e.Tweak.Value == SystemTweakUI.Properties.Resources.IDS_Disabled)
                                    {
                                        managedEngine.EnableCheckBoxTweak(tweak, 0);
                                    }
                                    break;
                                case TweakType.ComboBox:
                                    {
                                        ComboBoxTweak comboTweak = e.Tweak as ComboBoxTweak;
                                        // The combo value is written by position in its item list.
                                        // If the value is not in the list, IndexOf returns -1 and
                                        // that -1 is passed on.
                                        int selectedIndex = comboTweak.ComboBoxItems.IndexOf(comboTweak.Value);
                                        managedEngine.SetComboBoxTweakValue(tweak, selectedIndex);
                                    }
                                    break;
                                case TweakType.SetPath:
                                    managedEngine.SetTweakPath(tweak, e.Tweak.Value);
                                    break;
                                case TweakType.Custom:
                                    break;
                            }

                            group.Tweaks.Add(e.Tweak.Clone());
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// gets the total pending count of all tweaks in all groups.
        /// </summary>
        /// <returns></returns>
        private int GetTotalPendingCount()
        {
            int total = 0;
            for (int i = 0; i < tweakGroups.Count; i++)
            {
                total += tweakGroups[i].TweakChangedCount;
            }
            if (total == 0)
            {
                this.WizardBar.Disable = BUTTONS.BUTTON_APPLY;
                this.UndoButton.IsEnabled = false;
            }
            else
            {
                this.WizardBar.Enable = BUTTONS.BUTTON_APPLY | BUTTONS.BUTTON_DONE | BUTTONS.BUTTON_HELP;
                this.UndoButton.IsEnabled = true;
            }
            return total;
        }

        /// <summary>
        /// Loads the tweaks. 
        /// The item becomes visible if supported OS and in addition the group item becomes visible as well.
        /// Creates the TweakEntity that is data bound during UI creation.
        /// </summary>
        private void LoadTweaks()
        {
            tweakGroups = new List<TweakGroup>();
            // The engine reads its tweak definitions from WindowsTweak.xml, and the OS and
            // platform are read once here to test every tweak against them.
            managedEngine = new ManagedTweakEngine("WindowsTweak.xml");            
            os = managedEngine.GetOSVersion();
            platform = managedEngine.GetPlatform();

            int groupCount = managedEngine.GetGroupCount();
            for (int i = 0; i < groupCount; i++)
            {
                TweakGroup tweakGroup = new TweakGroup();
                tweakGroup.GroupHeaderExpanded = true;
                // Groups start hidden and become visible only when at least one of their tweaks is
                // supported.
                tweakGroup.Visible = Visibility.Collapsed;

                tweakGroup.Index = i;
                tweakGroup.GroupName = managedEngine.GetGroupName(i);


                int tweakCount = managedEngine.GetTweakCount(i);
                for (int j = 0; j < tweakCount; j++)
                {
                    object tweak = managedEngine.GetTweak(i, j);
                    TweakType tweakType = managedEngine.GetTweakType(tweak);
                    TweakEntity tweakEntity = null;
                    switch (tweakType)
                    {
                        case TweakType.CheckBox:
                            tweakEntity = new TweakEntity();
                            tweakEntity.Type = TweakType.CheckBox;
                            break;
                        case TweakType.ComboBox:
                            tweakEntity = new ComboBoxTweak();
                            ((ComboBoxTweak)tweakEntity).ComboBoxItems = managedEngine.GetComboItems(tweak);
                            tweakEntity.Type = TweakType.ComboBox;
                            break;
                        case TweakType.SetPath:
                            tweakEntity = new SetFolderTweak();
                            tweakEntity.Type = TweakType.SetPath;
                            break;
                        case TweakType.Custom:
                            tweakEntity = new CustomTweak();
                            tweakEntity.Type = TweakType.Custom;
                            ((CustomTweak)tweakEntity).ButtonCaption = managedEngine.GetCustomButtonText(tweak);
                            ((CustomTweak)tweakEntity).ShowUIDelegate = ((TWEAKENGINELib.TweakCustom)tweak).ShowUI;
                            break;
                        default:
                            break;
                    }
                    
                    // back pointer setup
                    tweakEntity.Group = tweakGroup;
                    
                    // show the tweak only on a supported OS; a visible tweak makes its group visible too
                    if (managedEngine.IsSupportedOS(tweak, os, platform))
                    {
                        tweakEntity.Visible = Visibility.Visible;
                        tweakEntity.Group.Visible = Visibility.Visible;
                    }
                    else
                        tweakEntity.Visible = Visibility.Collapsed;

                    tweakGroup.Tweaks.Add(tweakEntity);

                    // initialize data bound data
                    tweakEntity.Index = j;
                    tweakEntity.Name = managedEngine.GetTweakName(tweak);
                    tweakEntity.ShortDescription = managedEngine.GetTweakName(tweak);
                    tweakEntity.LongDescription = managedEngine.GetTweakShortDesc(tweak);
                    // OriginalValue is the value the system had at load time. Undo on both the
                    // pending pane and the results pane goes back to it.
                    tweakEntity.OriginalValue = managedEngine.GetTweakValue(tweak);
                    tweakEntity.Value = managedEngine.GetTweakValue(tweak);
                }

                // only add group if any of its children is visible
                if (tweakGroup.Visible == Visibility.Visible)
                {
                    this.tweakGroups.Add(tweakGroup);
                }
            }
            // Binding is set once, at the end, after only the visible groups have been collected.
            this.DataContext = tweakGroups;
        }

        /// <summary>
        /// Unhook so we don't leak objects even though this is main. 
        /// Good practice.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            TweakManager.Instance.TweakChangedEvent -= new TweakManager.TweakChangedEventHandler(Instances_TweakChangedEvent);
        }

        /// <summary>
        /// Applies the tweaks for all changes that are in pending status.
        /// A copy of the pending items is kept in a seperate group list for reporting the changes.
        /// </summary>
        private void ApplyAllTweaks()
        {
            if (tweakGroups == null)
                return;
            if (managedEngine == null)
                return;

            // create a new group and copy the original group info into it
            // create a new TweakCollection and copy all the items that have 
            // changed into the new collection
            // we will use the new group list for the updated items when we apply tweaks
            List<TweakGroup> newGroups = new List<TweakGroup>();
            // Only pending tweaks are cloned into newGroups. The clones are taken before the
            // status is reset, so the report keeps the applied values even if the live entities
            // change later.
            for (int i = 0; i < tweakGroups.Count; i++)
            {
                TweakGroup groupItem = new TweakGroup();
                groupItem.GroupHeaderExpanded = true;
                groupItem.GroupName = tweakGroups[i].GroupName;

                for (int j = 0; j < tweakGroups[i].Tweaks.Count; j++)
                {
                    TweakEntity tweak = tweakGroups[i].Tweaks[j];
                    // Tweak position j matches the engine's tweak index because LoadTweaks keeps
                    // every tweak of a group, hidden ones included.
                    object tweakObj = managedEngine.GetTweak(tweakGroups[i].Index, j);
                    // only update pending items
                    if (tweak.Status == TweakStatus.Pending)
                    {
                        // create new tweakEntity and copy in the tweak items
                        // add it to the current group list
                        groupItem.Tweaks.Add(tweak.Clone());

                        // copy changes into the TweakItem
                        switch (tweak.Type)
                        {
                            case TweakType.CheckBox:
                                if (tweak.Value == SystemTweakUI.Properties.Resources.IDS_Enabled)
                                {
                                    managedEngine.EnableCheckBoxTweak(tweakObj, 1);
                                }
                                if (tweak.Value == SystemTweakUI.Properties.Resources.IDS_Disabled)
                                {
                                    managedEngine.EnableCheckBoxTweak(tweakObj, 0);
                                }
                                break;
                            case TweakType.ComboBox:
                                {
                                    ComboBoxTweak comboTweak = tweakGroups[i].Tweaks[j] as ComboBoxTweak;
                                    if (comboTweak != null)
                                    {
                                        int selectedIndex = comboTweak.ComboBoxItems.IndexOf(comboTweak.Value);
                                        managedEngine.SetComboBoxTweakValue(tweakObj, selectedIndex);
                                    }
                                }
                                break;
                            case TweakType.SetPath:
                                {
                                    SetFolderTweak custom = tweak as SetFolderTweak;
                                    if (custom != null)
                                    {
                                        managedEngine.SetTweakPath(tweakObj, custom.Value);
                                    }
                                }
                                break;
                            case TweakType.Custom:
                                break;
                        }

                        // Setting the status to NoChange raises StatusChanged, which lowers the
                        // pending count. IsValueChanged marks the tweak for CancelAllTweaks so an
                        // applied change can be rolled back.
                        tweak.Status = TweakStatus.NoChange;
                        tweakGroups[i].Tweaks[j].IsValueChanged = true;
                    }
                }
                // Groups with no applied tweaks are left out of the report.
                if (groupItem.Tweaks.Count > 0)
                {
                    newGroups.Add(groupItem);
                }
            }
            // bind the results to these items only since we don't want the original items to 
            // change as well. And this is so that we can report on the changed items.
            this.ExpanderHeaderResults.DataContext = newGroups;
        }

        /// <summary>
        /// Cancels all the tweaks  that are in pending status, making all items in original state with no change
        /// </summary>
        private void CancelAllTweaks()
        {
            if (tweakGroups == null)
                return;
            if (managedEngine == null)
                return;

            for (int i = 0; i < tweakGroups.Count; i++)
            {
                for (int j = 0; j < tweakGroups[i].Tweaks.Count; j++)
                {
                    TweakEntity tweak = tweakGroups[i].Tweaks[j];
                    object tweakObj = managedEngine.GetTweak(tweakGroups[i].Index, j);
                    // only items that have changed
                    if (tweak.IsValueChanged == true)
                    {
                        // copy changes into the TweakItem
                        switch (tweak.Type)
                        {
                            case TweakType.CheckBox:
                                if (tweak.OriginalValue == SystemTweakUI.Properties.Resources.IDS_Enabled)
                                {
                                    managedEngine.EnableCheckBoxTweak(tweakObj, 1);
                                }
                                if (tweak.OriginalValue == SystemTweakUI.Properties.Resources.IDS_Disabled)
                                {
                                    managedEngine.EnableCheckBoxTweak(tweakObj, 0);
                                }
                                break;
                            case TweakType.ComboBox:
                                {
                                    ComboBoxTweak comboTweak = tweak as ComboBoxTweak;
                                    if (comboTweak != null)
                                    {
                                        int selectedIndex = comboTweak.ComboBoxItems.IndexOf(comboTweak.OriginalValue);
                                        managedEngine.SetComboBoxTweakValue(tweakObj, selectedIndex);
                                    }
                                }
                                break;
                            case TweakType.SetPath:
                                {
                                    SetFolderTweak custom = tweak as SetFolderTweak;
                                    if (custom != null)
                                    {
                                        managedEngine.SetTweakPath(tweakObj, custom.OriginalValue);
                                    }
                                }
                                break;
                            case TweakType.Custom:
                                break;
                        }

                        // set back to original value and initial status
                        tweakGroups[i].Tweaks[j].Value = tweakGroups[i].Tweaks[j].OriginalValue;
                        tweakGroups[i].Tweaks[j].Status = TweakStatus.NoChange;
                    }
                }
            }
        }

        private void SaveToRTF()
        {
            List<TweakGroup> resultGroups = this.ExpanderHeaderResults.DataContext as List<TweakGroup>;
            if (resultGroups != null)
            {
                ReportSaveToRTF.SaveReportFile(resultGroups);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called by the resultdata to save to rtf file.
        /// </summary>
        private void ReportSave(object sender, RoutedEventArgs e)
        {
            this.SaveToRTF();
        }

        /// <summary>
        /// Called by a tweak's editor after an edit: the tweak is pending while its value differs
        /// from the one loaded.
        /// </summary>
        private void OnTweakEdited(object sender, RoutedEventArgs e)
        {
            TweakEntity tweak = (TweakEntity)((FrameworkElement)sender).DataContext;
            tweak.Status = tweak.Value == tweak.OriginalValue ? TweakStatus.NoChange : TweakStatus.Pending;
        }

        /// <summary>
        /// Lets the user choose the folder of a folder tweak.
        /// </summary>
        private void OnSetPath(object sender, RoutedEventArgs e)
        {
            TweakEntity tweak = (TweakEntity)((FrameworkElement)sender).DataContext;
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.SelectedPath = tweak.Value;
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                tweak.Value = dlg.SelectedPath;
            }
            OnTweakEdited(sender, e);
        }

        /// <summary>
        /// Opens the engine's own dialog of a custom tweak, which applies its change itself.
        /// </summary>
        private void OnCustomTweak(object sender, RoutedEventArgs e)
        {
            ((CustomTweak)((FrameworkElement)sender).DataContext).ShowUIDelegate(0, 0);
        }

        private void ApplyAll(object sender, RoutedEventArgs e)
        {
            this.ApplyAllTweaks();
        }
        private void CancelAll(object sender, RoutedEventArgs e)
        {
            this.CancelAllTweaks();
        }
        private void ToolDone(object sender, RoutedEventArgs e)
        {
            Done.Execute(null, this);
        }

        /// <summary>
        /// Handles the wizard bar apply, done and help buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWizardButton(object sender, RoutedEventArgs e)
        {
            // The cast assumes the wizard bar always raises WizardButtonEventArgs. Any other
            // argument type makes args null.
            WizardButtonEventArgs args = e as WizardButtonEventArgs;

            switch (args.Button)
            {
                case BUTTONS.BUTTON_APPLY:
                    {
                        // Blocks the commands if license is expired
                        if (ExpiredMessage.CanExecute(null,this))
                        {
                            ExpiredMessage.Execute(null, this);
                            return;
                        }
                        this.border1.BorderBrush = new SolidColorBrush(Colors.Transparent);
                        this.border2.BorderBrush = new SolidColorBrush(Colors.Transparent);
                        this.border3.BorderBrush = new SolidColorBrush(Colors.Transparent);
                        this.border4.BorderBrush = new SolidColorBrush(Colors.Transparent);
                        // display the appropriate headers with the number of tweaks changed
                        this.ItemsChangesResult.Text = string.Format(SystemTweakUI.Properties.Resources.IDS_ITEMSCHANGES, this.GetTotalPendingCount());
                        ApplyAllTweaks();
                        ExpanderHeaderResults.Visibility = Visibility.Visible;
                        // After Apply only the results pane is shown, and the wizard bar offers
                        // just Done and Help.
                        WindowsSettingsExpander.Visibility = Visibility.Collapsed;
                        ChangesPendingExpander.Visibility = Visibility.Collapsed;
                        this.WizardBar.Show = BUTTONS.BUTTON_DONE | BUTTONS.BUTTON_HELP; ;
                        this.WizardBar.Enable = BUTTONS.BUTTON_DONE | BUTTONS.BUTTON_HELP;
                        
                    }
                    break;
                case BUTTONS.BUTTON_DONE:
                    {
                        Done.Execute(null, this);
                    }
                    break;
                case BUTTONS.BUTTON_HELP:
                    {
                        Help.Execute(613, this);
                    }
                    break;
            }
        }

        /// <summary>
        /// Expands the Windows settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowsSettingsExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded and Collapsed bubble up from the unnamed group expanders inside the
            // templates. These are marked handled and ignored so they do not toggle the main
            // panes.
            if (string.IsNullOrEmpty(((System.Windows.Controls.Expander)e.OriginalSource).Name))
            {
                e.Handled = true;
                return;
            }
            if (((System.Windows.Controls.Expander)e.OriginalSource).Name == "WindowsSettingsExpander")
            {
                // The two main panes behave like an accordion: opening one closes the other.
                // UpdateLayout runs before the height is read from mainViewPanel.
                this.ChangesPendingExpander.IsExpanded = false;
                this.ChangesPendingExpander.UpdateLayout();
                // 100 pixels are left for the two pane headers. For example, a 500-pixel panel
                // gives a 400-pixel scroll area.
                this.WindowsSettingsScrollViewer.Height = this.mainViewPanel.ActualHeight - 100;
                // ExpandedBrush and CollapsedBrush must be available as resources where this
                // control is used. FindResource throws if either is missing.
                Brush whiteBrush = (Brush)FindResource("ExpandedBrush");
                this.WindowsSettingsExpander.Background = whiteBrush;
                this.ExpanderHeader.Background = whiteBrush;
                this.ExpanderHeader.CornerRadius = new CornerRadius(0, 8, 0, 0);

                this.border1.BorderBrush = this.originalBorder1Brush;
                this.border2.BorderBrush = this.originalBorder2Brush;
            }
        }

        /// <summary>
        /// Tweaks the clipping for the Tweaks pane
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClipBorderSizeChangedTweaks(object sender, SizeChangedEventArgs e)
        {
            // The clip follows the border's size so the rounded corners of radius 8 stay right
            // after a resize.
            ClipRect.Rect = new Rect(0, 0, ClipBorder.ActualWidth, ClipBorder.ActualHeight);
        }

        /// <summary>
        /// Tweaks the clipping for the Tweaks in pending changes area
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClipBorderSizeChangedPendingTweaks(object sender, SizeChangedEventArgs e)
        {
            ClipRectPendingTweaks.Rect = new Rect(0, 0, ClipBorderPendingTweaks.ActualWidth, ClipBorderPendingTweaks.ActualHeight);
        }

        /// <summary>
        /// Expands the changes pending and collapses the other
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangesPendingExpander_Expanded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(((System.Windows.Controls.Expander)e.OriginalSource).Name))
            {
                e.Handled = true;
                return;
            }
            if (((System.Windows.Controls.Expander)e.OriginalSource).Name == "ChangesPendingExpander")
            {
                this.WindowsSettingsExpander.IsExpanded = false;
                this.WindowsSettingsExpander.UpdateLayout();
                this.ChangesPendingScrollViewer.Height = this.mainViewPanel.ActualHeight - 100;
                Brush whiteBrush = (Brush)FindResource("ExpandedBrush");
                this.ExpanderHeaderChanges.Background = whiteBrush;
                this.ExpanderHeaderChanges.CornerRadius = new CornerRadius(0, 8, 0, 0);

                this.border3.BorderBrush = this.originalBorder3Brush;
                this.border4.BorderBrush = this.originalBorder4Brush;
            }
        }

        /// <summary>
        /// Collapses the sections and expands the other
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowsSettingsExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(((System.Windows.Controls.Expander)e.OriginalSource).Name))
            {
                e.Handled = true;
                return;
            }
            if (((System.Windows.Controls.Expander)e.OriginalSource).Name == "WindowsSettingsExpander")
            {
                this.WindowsSettingsBorder.UpdateLayout();

                Brush purpleBrush = (Brush)FindResource("CollapsedBrush");
                this.WindowsSettingsExpander.Background = purpleBrush;
                this.ExpanderHeader.Background = purpleBrush;
                this.ExpanderHeader.CornerRadius = new CornerRadius(0, 8, 8, 0);

                this.border1.BorderBrush = new SolidColorBrush(Colors.Transparent);
                this.border2.BorderBrush = new SolidColorBrush(Colors.Transparent);

                // Collapsing one main pane opens the other, so one of the two is always open. The
                // new expand raises its own Expanded handler.
                this.ChangesPendingExpander.IsExpanded = true;
            }
        }
        /// <summary>
        /// Collapses the sections and expands the other
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangesPendingExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(((System.Windows.Controls.Expander)e.OriginalSource).Name))
            {
                e.Handled = true;
                return;
            }
            if (((System.Windows.Controls.Expander)e.OriginalSource).Name == "ChangesPendingExpander")
            {
                this.WindowsSettingsBorder.UpdateLayout();

                Brush purpleBrush = (Brush)FindResource("CollapsedBrush");
                this.ExpanderHeaderChanges.Background = purpleBrush;
                this.ExpanderHeaderChanges.CornerRadius = new CornerRadius(0, 8, 8, 0);

                this.border3.BorderBrush = new SolidColorBrush(Colors.Transparent);
                this.border4.BorderBrush = new SolidColorBrush(Colors.Transparent);

                this.WindowsSettingsExpander.IsExpanded = true;
            }
        }

        /// <summary>
        /// Called when user undo the tweaks while on tweaks pane.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUndo(object sender, RoutedEventArgs e)
        {
            if (tweakGroups != null)
            {
                // This undo only discards pending edits. Values already applied through Apply are
                // not written back here.
                foreach (TweakGroup tweakgroup in tweakGroups)
                {
                    foreach (TweakEntity tweak in tweakgroup.Tweaks)
                    {
                        if (tweak.Status == TweakStatus.Pending)
                        {
                            // Each status reset raises StatusChanged, which updates the counts and
                            // the buttons for each tweak as it happens.
                            tweak.Status = TweakStatus.NoChange;
                            tweak.Value = tweak.OriginalValue;
                        }
                    }
                    if (tweakgroup.Status == TweakStatus.Pending)
                    {
                        tweakgroup.Status = TweakStatus.NoChange;
                    }
                }
            }
        }

        /// <summary>
        /// Called by the result pane to let user undo the tweaks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UndoTweaks(object sender, RoutedEventArgs e)
        {
            this.border1.BorderBrush = this.originalBorder1Brush;
            this.border2.BorderBrush = this.originalBorder2Brush;
            // Rollback runs before the panes are shown again, so the settings list shows the
            // original values when it reappears.
            this.CancelAllTweaks();
            ExpanderHeaderResults.Visibility = Visibility.Collapsed;
            WindowsSettingsExpander.Visibility = Visibility.Visible;
            ChangesPendingExpander.Visibility = Visibility.Visible;
            WindowsSettingsExpander.UpdateLayout();
            ChangesPendingExpander.UpdateLayout();
            this.WindowsSettingsExpander.IsExpanded = true;
            this.ChangesPendingExpander.IsExpanded = false;
            this.WizardBar.Show = BUTTONS.BUTTON_APPLY | BUTTONS.BUTTON_DONE | BUTTONS.BUTTON_HELP;
            // Apply is shown but not enabled; it becomes enabled again through
            // GetTotalPendingCount once something is pending.
            this.WizardBar.Enable = BUTTONS.BUTTON_DONE | BUTTONS.BUTTON_HELP;
        }

        /// <summary>
        /// Preview mouse wheel handler of the scrollviewers; the event is left unhandled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Expands only the expander sections, this is needed since the style and datatemplate that's used for the group headers
        /// has to have a click perform functionality in both directions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The walk up the visual tree assumes this border always sits inside an Expander
            // template. Without one, GetParent eventually returns null and the loop never exits
            // cleanly.
            DependencyObject parent = VisualTreeHelper.GetParent((Border)sender);
            while (!(parent is Expander))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (((Expander)parent).IsExpanded)
            {
                ((Expander)parent).IsExpanded = false;
            }
            else
            {
                ((Expander)parent).IsExpanded = true;
            }
        }

        /// <summary>
        /// Called before first layout.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Opening the settings pane at load fires its Expanded handler, which closes the
            // pending pane and sets up the colours. The pending pane's borders start transparent.
            WindowsSettingsExpander.IsExpanded = true;
            this.border3.BorderBrush = new SolidColorBrush(Colors.Transparent);
            this.border4.BorderBrush = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Resizes the scrollviewers to fit the main view panel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClipBorderSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.WindowsSettingsScrollViewer.Height = this.mainViewPanel.ActualHeight - 100;
            this.ChangesPendingScrollViewer.Height = this.mainViewPanel.ActualHeight - 100;
            // The results pane keeps 77 pixels for its header row instead of 100. For example, a
            // 500-pixel panel gives a 423-pixel scroll area.
            this.TweakResultScrollViewer.Height = this.mainViewPanel.ActualHeight - 77;
        }

        #endregion

    }
}
