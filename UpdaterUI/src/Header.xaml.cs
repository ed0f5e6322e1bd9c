/*
 * Holds a caption string for the header control and raises PropertyChanged when it changes, so
 * listeners such as data bindings can refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace UpdaterUI
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : UserControl, INotifyPropertyChanged
    {

        string text;

        public Header()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return text; }
            set
            {
                // String.Equals compares ordinally and treats two nulls as equal, so setting the
                // same text or null again raises no event.
                if (String.Equals(text, value))
                    return;
                text = value;
                OnPropertyChanged("Text");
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
