/*
 * Button subclass whose default style is looked up by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
	public class TitleBarButton : Button
	{
		static TitleBarButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleBarButton), new FrameworkPropertyMetadata(typeof(TitleBarButton)));
		}
	}
}
