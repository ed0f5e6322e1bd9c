/*
 * Code-behind for the optimization info panel; it only loads the XAML content and has no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Threading;
using BELVIVEL.Common;

namespace MainUI
{
	/// <summary>
	/// Interaction logic for OptimizationInfo.xaml
	/// </summary>
	public partial class OptimizationInfo : UserControl
	{
		public OptimizationInfo()
		{
			this.InitializeComponent();
		}
	}
}
