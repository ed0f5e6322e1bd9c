/*
 * Builds the registry sections shown in the UI and exposes them as a WPF collection view, and
 * defines a bindable group object whose header, visibility and selection flags notify bound
 * controls when set. The constructor fills eleven sections from localized strings and wraps them
 * once in the default view. The group type shares nothing with that list unless a caller assigns
 * its RegistrySections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Controls;

namespace RegistryFixerUI
{
    public class ViewModel
    {
        /// <summary>
        /// Each entry pairs a name key and a description key with the same suffix, e.g.
        /// IDS_SECTION_NAME_05 with IDS_SECTION_DESCRIPTION_05 for SectionIndex.iRUN, so adding a
        /// section means adding both keys and an enum value. Every section starts checked, with its
        /// checkbox hidden, an empty Image and a Red problem foreground, and list order is display
        /// order.
        /// </summary>
        public ViewModel()
        {
            List<RegistrySection> sectionList = new List<RegistrySection>
            { 
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_01"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_01"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iUSER_SOFTWARE },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_02"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_02"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iMACHINE_SOFTWARE  },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_03"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_03"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iCOM },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_04"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_04"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iFONTS },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_05"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_05"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iRUN },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_06"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_06"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iSOUND},
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_07"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_07"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iUNINSTALL },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_08"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_08"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iDRIVERS },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_09"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_09"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iAPPS },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_10"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_10"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iSHARED },
                new RegistrySection() {  IsCheckBoxVisible= false, IsChecked = true, SectionName = Globals.GetString("IDS_SECTION_NAME_11"), SectionDescription = Globals.GetString("IDS_SECTION_DESCRIPTION_11"), Image = "", SectionProblemFoundForeground = "Red", SectionIndex = SectionIndex.iHELP }
            };
            // GetDefaultView returns the shared default view for this list, so any control bound
            // to the same list sees the same current item, sorting and filtering. The list is not
            // kept in a field, so afterwards it is reachable only through the view's
            // SourceCollection.
            RegistrySections = CollectionViewSource.GetDefaultView(sectionList);
        }
        /// <summary>
        /// Private setter: only the constructor assigns it, so the view object stays the same for
        /// the life of the ViewModel.
        /// </summary>
        public ICollectionView RegistrySections { get; private set; }
        #region RegistryGroup
        /// <summary>
        /// Bindable state for one group of sections. Each notifying setter stores the value and
        /// then raises PropertyChanged with its own property name, even when the value is
        /// unchanged.
        /// </summary>
        public class RegistryGroup:INotifyPropertyChanged
        {
            /// <summary>
            /// Auto-property with no change notification, so bindings are not told of later
            /// assignments.
            /// </summary>
            public ProblemLevel ProblemLevel { get; set; }
            private bool _groupHeaderVisible;
            private bool _isSelected;
            private bool _isReviewProblemsVisible;
            public string _groupHeader;
            /// <summary>
            /// Defaults to true, unlike the other flags, which start false, so the select-all
            /// control shows until something hides it.
            /// </summary>
            private bool _isSelectAllVisible = true;
            /// <summary>
            /// Setting it raises no PropertyChanged, so a binding already attached is not told of a
            /// new view.
            /// </summary>
            public ICollectionView RegistrySections { get; set; }
            public string GroupHeader 
            {
                get { return _groupHeader;}
                set {
                    _groupHeader = value;
                    // The string must match the property name exactly; after a rename, a stale
                    // string leaves bindings showing the old value.
                    NotifyPropertyChanged("GroupHeader");
                }
            }
            public bool GroupHeaderVisible 
            {
                get { return _groupHeaderVisible; }
                set {
                    _groupHeaderVisible = value;
                    NotifyPropertyChanged("GroupHeaderVisible");
                }
            }

            public bool IsSelectAllVisible
            {
                get { return _isSelectAllVisible; }
                set {
                    _isSelectAllVisible = value;
                    NotifyPropertyChanged("IsSelectAllVisible");
                }
            }

            public bool IsReviewProblemsVisible 
            {
                get { return _isReviewProblemsVisible; }
                set {
                    _isReviewProblemsVisible = value;
                    NotifyPropertyChanged("IsReviewProblemsVisible");
                                    }
            }
            public bool IsSelected 
            {
                get { return _isSelected; }
                set { 
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");                    
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises nothing when no handler is attached, e.g. before the object is bound.
            /// </summary>
            private void NotifyPropertyChanged(String propertyName)
            {
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
        #endregion
        /// <summary>
        /// Plain public field, initially true; WPF data binding can't target a field, so only code
        /// reads or writes it.
        /// </summary>
        public bool bCurrentToolModeIsNormal = true;
    }            
}
