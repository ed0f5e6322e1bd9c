/*
 * Defines a hyperlink that, when clicked, calls StopTimer on the main window, runs the DLL
 * function named by its four properties through Globals.InvokeFunction, and then closes the main
 * window. It follows the same sequence as DynamicButton.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using WPFToaster.Controls;

namespace WPFToaster.Classes
{
    internal class DynamicHyperLink : Hyperlink
    {
        string m_DllName;
        string m_ClassName;
        string m_FunctionName;
        string m_Arguments;

        public DynamicHyperLink()
        {
            Click += new RoutedEventHandler(OnClick);
        }

        /// <summary>
        /// The function's return value is discarded, and the window closes even when the invocation
        /// returns null.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).StopTimer();
            Globals.InvokeFunction(m_DllName, m_ClassName, m_FunctionName, m_Arguments);
            System.Windows.Application.Current.MainWindow.Close();
        }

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
    }
}
