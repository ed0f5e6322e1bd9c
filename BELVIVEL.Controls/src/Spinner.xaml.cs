/*
 * Shows or hides a named animation element and reports the change through INotifyPropertyChanged;
 * the animation's visibility is the only state behind Running.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// Interaction logic for Spinner.xaml
    /// </summary>
    public partial class Spinner : UserControl, INotifyPropertyChanged
    {
        public Spinner()
        {
            InitializeComponent();
        }

        public bool Running
        {
            get { return Visibility.Visible == Animation.Visibility; }
            set
            {
                // Returning early on an unchanged value means PropertyChanged fires only on a real
                // change.
                if ( Running == value)
                    return;
                // Hidden keeps the spinner's layout space reserved while stopped; a Collapsed
                // animation would also read as not running.
                Animation.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                OnPropertyChanged("Running");
            }          
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
