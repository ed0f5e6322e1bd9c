using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELVIVEL.Common;

namespace MainUI
{
	/// <summary>
	/// A main-window tab whose page hosts the tools: its page gets the RunTool and Done bindings,
	/// because the selected page is not below the TabItem in the visual tree. The page's
	/// ToolContent shows the running tool.
	/// </summary>
	public class TabItemEx : TabItem
	{
		// The disk space saver's pages hang off static view models and cannot be placed into a
		// second instance, so its one instance is kept for the next run; every other tool starts anew.
		static SOLLATRA.MainUI DiskSpaceSaver;

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);

			UIElement page = newContent as UIElement;
			if (page == null)
				return;

			page.CommandBindings.Add(new CommandBinding(Commands.RunTool, OnRunTool));
			page.CommandBindings.Add(new CommandBinding(BELVIVEL.Common.Commands.Done, OnDone));
		}

		ContentControl ToolContent
		{
			get { return ((FrameworkElement)Content).FindName("ToolContent") as ContentControl; }
		}

		/// <summary>
		/// The parameter is "toolType[|auto]": a managed entry type is created into ToolContent
		/// (the auto command has no way into it), anything else is a native tool command that
		/// ToolHostEx hands to the tool control as it is.
		/// </summary>
		void OnRunTool(object sender, ExecutedRoutedEventArgs e)
		{
			string parameter = e.Parameter as string;
			if (string.IsNullOrEmpty(parameter))
				return;

			string toolType = parameter.Split('|')[0];
			Type type = Type.GetType(toolType);
			object tool;

			if (type == null)
				tool = new WPFToolHost.ToolHostEx(parameter);
			else if (type == typeof(SOLLATRA.MainUI))
				tool = DiskSpaceSaver ?? (DiskSpaceSaver = new SOLLATRA.MainUI());
			else
				tool = Activator.CreateInstance(type);

			ToolContent.Content = tool;
			e.Handled = true;
		}

		/// <summary>
		/// A tool that refuses to unload stays; otherwise it is disposed and ToolContent emptied.
		/// </summary>
		void OnDone(object sender, ExecutedRoutedEventArgs e)
		{
			ContentControl toolContent = ToolContent;
			object tool = toolContent.Content;

			e.Handled = true;
			if (tool is IToolUI3 && !((IToolUI3)tool).UnloadTool(false))
				return;

			(tool as IDisposable)?.Dispose();
			toolContent.Content = null;
		}
	}
}
