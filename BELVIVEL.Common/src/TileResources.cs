using System.Windows;

namespace BELVIVEL.Controls.Common
{
	/// <summary>
	/// Keys of the tile resources in inc/tiles.xaml.
	/// </summary>
	public static class TileResources
	{
		public static ComponentResourceKey TitleBarHeightKey { get; } = new ComponentResourceKey(typeof(TileResources), "TitleBarHeight");
	}
}
