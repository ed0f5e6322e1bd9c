/*
 * Defines a button that runs a function from a DLL when it is clicked and then closes the
 * application's main window. On load, the button replaces its string content with bold 9-point
 * text blocks, and a '|' in the string breaks it into stacked lines. On a click, the button calls
 * StopTimer on the main window, passes its four name and argument properties to
 * Globals.InvokeFunction, and closes the window. The return value of the invoked function is
 * ignored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFToaster.Controls;

namespace WPFToaster.Classes
{
    internal class DynamicButton : Button
    {
        /// <summary>
        /// These fields are passed unchanged to Globals.InvokeFunction on a click: the DLL file is
        /// resolved against the executable's directory, the class is matched by its short name, and
        /// Arguments is one ';'-separated string.
        /// </summary>
        string m_DllName;
        string m_FunctionName;
        string m_ClassName;
        string m_Arguments;

        public DynamicButton()
        {
            Click += new RoutedEventHandler(OnClicked);
            Loaded += new RoutedEventHandler(OnLoaded);
        }

        public string DllName
        {
            get { return m_DllName; }
            set { m_DllName = value; }
        }

        public string FunctionName
        {
            get { return m_FunctionName; }
            set { m_FunctionName = value; }
        }

        public string ClassName
        {
            get { return m_ClassName; }
            set { m_ClassName = value; }
        }

        public string Arguments 
        {
            get { return m_Arguments; }
            set { m_Arguments = value; }
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            // The Content must be a string when the button loads. For example, 'Snooze|5 min'
            // becomes a StackPanel holding two centred lines with 8-unit side margins, and a
            // string without '|' becomes a single TextBlock with 4-unit margins.
            string btnText = this.Content as string;
            if (btnText.Contains("|"))
            {
                StackPanel multiLine = new StackPanel();
                string[] splitText = btnText.Split(new char[] { '|' });
                foreach (string str in splitText)
                {
                    TextBlock txtBlock = new TextBlock();
                    txtBlock.Text = str;
                    txtBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    txtBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    txtBlock.Margin = new System.Windows.Thickness(8, 0, 8, 0);
                    txtBlock.FontSize = 9;
                    txtBlock.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(700);
                    multiLine.Children.Add(txtBlock);
                }
                this.Content = multiLine;
            }
            else
            {
                TextBlock txtBlock = new TextBlock();
                txtBlock.Text = btnText;
                txtBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                txtBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                txtBlock.Margin = new System.Windows.Thickness(4, 0, 4, 0);
                txtBlock.FontSize = 9;
                txtBlock.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(700);
                this.Content = txtBlock;
            }
        }

        /// <summary>
        /// The main window must be a MainWindow for the cast to succeed. StopTimer is called before
        /// the function is invoked, and the window closes whether or not the invocation returns a
        /// value.
        /// </summary>
        private void OnClicked(object sender, EventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).StopTimer();
            Globals.InvokeFunction(m_DllName, m_ClassName, m_FunctionName, m_Arguments);
            System.Windows.Application.Current.MainWindow.Close();
        }
    }
}
