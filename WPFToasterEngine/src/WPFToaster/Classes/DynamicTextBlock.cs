/*
 * Defines a text block whose text comes from a function in a DLL, using the same DLL, class,
 * method and argument properties as the dynamic buttons and links. When the control loads, it
 * reads TextValue once and displays the string that the function returns. The PropertyChanged
 * event is declared, but the shown code never raises it.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;

namespace WPFToaster.Classes
{
    internal class DynamicTextBlock : TextBlock, INotifyPropertyChanged
    {
        #region PropertyChanged

        /// <summary>
        /// Notify if a property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise PropertyChanged event.
        /// <param name="PropertyName">PropertyName that changed.</param>
        /// </summary>
        private void NotifyPropertyChanged(String i_strPropName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropName));
        }

        #endregion PropertyChanged

        /// <summary>
        /// The three names default to "", and Arguments defaults to null. With null Arguments,
        /// Globals.InvokeFunction calls the method with no arguments.
        /// </summary>
        string m_DllName = "";
        string m_ClassName = "";
        string m_FunctionName = "";
        string m_Arguments;

        public string DllName
        {
            get { return m_DllName; }
            set { m_DllName = value; }
        }

        public string ClassName
        {
            get { return m_ClassName; }
            set { m_ClassName = value; }
        }

        public string FunctionName
        {
            get { return m_FunctionName; }
            set { m_FunctionName = value; }
        }

        public string Arguments
        {
            get { return m_Arguments; }
            set { m_Arguments = value; }
        }

        public DynamicTextBlock()
        {
            Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            // The DLL function runs only when the control loads, so its text is not refreshed
            // later unless TextValue is read and assigned again.
            this.Text = this.TextValue;
        }

        public string TextValue
        {
            get
            {
                // Each read of TextValue loads the assembly and invokes the function again. A
                // result that is null, or that is of any type other than string, makes the getter
                // return "Unknown". Globals.InvokeFunction also returns null when loading or
                // invoking fails.
                object functionReturnValue = Globals.InvokeFunction(m_DllName, m_ClassName, m_FunctionName,m_Arguments);
                if ((functionReturnValue != null) && (functionReturnValue.GetType() == typeof(string)))
                {
                    return (string)functionReturnValue;
                }
                else
                {
                    return "Unknown";
                }
            }
        }
    }
}
