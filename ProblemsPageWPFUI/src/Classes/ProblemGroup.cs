/*
 * Holds a named group of Problem items for binding. PropertyChanged is raised on every IsSelected
 * set, even when the value is unchanged, but never for changes to Name or to the ProblemItems
 * reference.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

namespace ProblemsPageWPFUI.Classes
{
    public class ProblemGroup : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public ObservableCollection<Problem> ProblemItems { get; set; }
        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
