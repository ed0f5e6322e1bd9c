/*
 * A toggle button whose content is an image chosen by its checked state: ContractImage when
 * checked, ExpandImage otherwise. The image is built when the button loads and again each time
 * Toggle is called. Changing IsChecked on its own does not swap it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace PCAnalyzerUI.Controls
{
    public partial class DataGridToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public DataGridToggleButton()
        {
            try
            {
                InitializeComponent();
            }
            catch(Exception)
            {
            }

            // Starts unchecked, so the Toggle call on load shows the ExpandImage.
            this.IsChecked = false;
        }

        /// <summary>
        /// Both handlers only re-assert the state the button already has. Neither calls Toggle, so
        /// the image stays as it was.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            this.IsChecked = true;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsChecked = false;
        }

        public string ExpandImage
        {
            get { return (string)GetValue(ExpandImageProperty); }
            set { SetValue(ExpandImageProperty, value); }
        }

        public string ContractImage
        {
            get { return (string)GetValue(ContractImageProperty); }
            set { SetValue(ContractImageProperty, value); }
        }

        public static DependencyProperty ContractImageProperty = DependencyProperty.Register
            ("ContractImage", typeof(string), typeof(DataGridToggleButton), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Both image paths default to an empty string until set.
        /// </summary>
        public static DependencyProperty ExpandImageProperty = DependencyProperty.Register
            ("ExpandImage", typeof(string), typeof(DataGridToggleButton), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Builds a new 18 by 18 Image from the path matching IsChecked and replaces Content with
        /// it. IsChecked must not be null here, since its Value is read.
        /// </summary>
        public void Toggle()
        {
            BELVIVEL.Common.ImageUtilities imageUtil = new BELVIVEL.Common.ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);
            Image img = new Image();

            if (this.IsChecked.Value == true)
            {
                img.Source = imageUtil.Load<BitmapFrame, BitmapImage>(ContractImage, 18, 18, 32);
            }
            else
            {
                img.Source = imageUtil.Load<BitmapFrame, BitmapImage>(ExpandImage, 18, 18, 32);
            }

            this.Content = img;
        }

        private void ToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            Toggle();
        }
    }
}
