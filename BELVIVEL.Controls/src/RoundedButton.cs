/*
 * Button subclass whose default style is looked up by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
	public class RoundedButton : Button
	{
		static RoundedButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RoundedButton), new FrameworkPropertyMetadata(typeof(RoundedButton)));
		}
	}
}
