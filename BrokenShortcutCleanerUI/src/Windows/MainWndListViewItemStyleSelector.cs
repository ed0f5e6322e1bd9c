/*
 * Gives each list view row a background shade based on its item's Level, building a new
 * ListViewItem style on every call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrokenShortcutCleanerUI.Windows
{
    public class MainWndListViewItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var style = new Style();
            style.TargetType = typeof(ListViewItem);

            var setterBackground = new Setter();
            setterBackground.Property = Control.BackgroundProperty;

            // Each item is expected to be a ViewItem; its Level alone decides the shade.
            var viewItem = item as BrokenShortcutCleanerUI.Classes.ViewItem;
            switch(viewItem.Level)
            {
                case 0:                    
                {
                    // Level 0 gets the darkest gray, RGB 221 on every channel.
                    setterBackground.Value = new SolidColorBrush(Color.FromRgb(221, 221, 221));
                    break;
                }
                case 1:
                {
                    setterBackground.Value = new SolidColorBrush(Color.FromRgb(238, 238, 238));
                    break;
                }
                // Any Level other than 0 or 1, including negative values and levels of 2 or more,
                // falls back to white.
                default:
                {
                    setterBackground.Value = Brushes.White;
                    break;
                }   
            }

            style.Setters.Add(setterBackground);

            return style;
        }
    }
}
