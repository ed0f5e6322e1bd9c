/*
 * Draws a horizontal bar split into segments, one Border per CategoryItem. Each segment is as wide
 * as its item's share of the total size and is filled with that item's background image. The bar
 * is rebuilt whenever the DataContext becomes a List<CategoryItem>, and again from OnSizeChanged
 * after the container width is matched to the control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SOLLATRA.Data;
using System.Windows.Media.Imaging;
namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for CategoryBar.xaml
    /// </summary>
    public partial class CategoryBar : UserControl
    {
        public CategoryBar()
        {
            InitializeComponent();
			this.DataContextChanged += OnDataContextChanged;
        }

        private void CreateCategoryBar(List<CategoryItem> categoryList)
        {
            // Old segments are removed and layout is updated so ActualWidth is current before the
            // widths are computed.
            categoryContainer.Children.Clear();
            categoryContainer.UpdateLayout();
            long totleSize = 0;
            foreach (var item in categoryList)
            {
                totleSize += item.Size;
            }
			foreach (var item in categoryList)
			{
				var border = new Border();
				// Widths are proportional: sizes 30 and 70 in a 200-pixel container give segments
				// of 60 and 140.
				border.Width = Math.Round(categoryContainer.ActualWidth * ((double)item.Size / totleSize));
				var backGround = new BitmapImage(item.BackGround);
                border.Background = new ImageBrush(backGround);
				categoryContainer.Children.Add(border);
			}
        }

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (DataContext == null) return;
			// Any other DataContext type leaves the bar unchanged.
			if (DataContext is List<CategoryItem>)
				CreateCategoryBar(DataContext as List<CategoryItem>);
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			categoryContainer.Width = this.ActualWidth;
			// Reruns the rebuild with the current DataContext; the event arguments are not read.
			OnDataContextChanged(null, new DependencyPropertyChangedEventArgs());
		}
    }
}
