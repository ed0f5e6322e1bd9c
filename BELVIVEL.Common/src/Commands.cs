/*
 * Holds a few shared WPF routed commands (Help, Done, GoTo, ExpiredMessage). Views can bind to
 * them by one static reference and handle them in their own command bindings.
 */
using System.Windows.Input;
using System.Windows;


namespace BELVIVEL.Common
{
    public static class Commands
    {
        /// <summary>
        /// Each command is built once with its name and with Commands as owner type, so every
        /// binding to a property gets this same instance.
        /// </summary>
        private static readonly RoutedCommand _Help = new RoutedCommand("HELP", typeof(Commands));
        public static RoutedCommand Help { get { return _Help; } }


        private static readonly RoutedCommand _Done = new RoutedCommand("DONE", typeof(Commands));
        public static RoutedCommand Done { get { return _Done; } }


        private static readonly RoutedCommand _GoTo = new RoutedCommand("GoTo", typeof(Commands));
        public static RoutedCommand GoTo { get { return _GoTo; } }


        private static readonly RoutedCommand _ExpiredMessage = new RoutedCommand("ExpiredMessage", typeof(Commands));
		public static RoutedCommand ExpiredMessage { get { return _ExpiredMessage; } }

    }
}
