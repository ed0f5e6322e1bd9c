/*
 * ListBox subclass whose default style is looked up by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
	public class ToggleButtonList : ListBox
	{
		static ToggleButtonList()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleButtonList), new FrameworkPropertyMetadata(typeof(ToggleButtonList)));
		}
	}
}
