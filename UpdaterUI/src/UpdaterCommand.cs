/*
 * Defines six routed commands shared across the updater's views; a RoutedCommand carries no logic
 * itself, so each one acts only where a CommandBinding for it is added on an element in the route.
 */
using System.Windows;
using System.Windows.Input;

namespace UpdaterUI
{
    public static class UpdaterCommand
    {
        public static readonly ICommand Close = new RoutedCommand("Close", typeof(UpdaterCommand));
        public static readonly ICommand Renew = new RoutedCommand("Renew", typeof(UpdaterCommand));
        public static readonly ICommand Cancel = new RoutedCommand("Cancel", typeof(UpdaterCommand));
        public static readonly ICommand Update = new RoutedCommand("Update", typeof(UpdaterCommand));
        public static readonly ICommand Restart = new RoutedCommand("Restart", typeof(UpdaterCommand));
        public static readonly ICommand ShowMessage = new RoutedCommand("ShowMessage", typeof(UpdaterCommand));
    }
}
