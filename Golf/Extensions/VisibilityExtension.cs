/*
 * A flag as a WPF visibility: shown when true, collapsed when false.
 */
using System.Windows;

namespace Golf.Extensions
{
    public static class VisibilityExtension
    {
        public static Visibility ToVisibility(this bool isVisible)
        {
            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
