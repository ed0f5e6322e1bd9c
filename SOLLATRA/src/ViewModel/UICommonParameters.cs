/*
 * Shared WPF layout values: a margin of 20 on the top side only, and a title height of 40.
 */
using System.Windows;

namespace SOLLATRA.ViewModel
{
    public static class UICommonParameters
    {
        public static readonly Thickness Margin = new Thickness(0, 20, 0, 0);
        public static readonly double TitleHeight = 40;
    }
}
