using System.Windows.Input;

namespace MainUI
{
	/// <summary>
	/// The main window's commands; GotoTool and Help are the shared commands the tools raise.
	/// </summary>
	public static class Commands
	{
		public static RoutedCommand GotoTool { get { return BELVIVEL.Common.Commands.GoTo; } }
		public static RoutedCommand Help { get { return BELVIVEL.Common.Commands.Help; } }

		public static readonly RoutedCommand About = new RoutedCommand("About", typeof(Commands));
		public static readonly RoutedCommand Settings = new RoutedCommand("Settings", typeof(Commands));
		public static readonly RoutedCommand Execute = new RoutedCommand("Execute", typeof(Commands));
		public static readonly RoutedCommand RunTool = new RoutedCommand("RunTool", typeof(Commands));
	}
}
