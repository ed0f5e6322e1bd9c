using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BELVIVEL.Common;
using BELVIVEL.Controls;


namespace SubscriptionUI.ClassObjects
{
    internal static class Globals
    {
        /// <summary>
        /// Accepts a UIElement instance and brings that UIElement into focus.
        /// Useful when bringing a window into focus that's been closed and
        /// then shown again (after the first time).
        /// </summary>
        /// <param name="elm">
        /// A UIElement object, typically a TextBox instance.
        /// </param>
        internal static void FocusElement(UIElement elm)
        {
            // Queued on the calling thread's dispatcher at Normal priority, so focus moves after
            // the current handler returns; call this from the UI thread that owns elm.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    elm.Focus();
                })
            );
        }
    }
}
