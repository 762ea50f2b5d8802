/*
 * Reports whether code runs inside a XAML designer, which sets this property's default metadata
 * value to true.
 */
using System.ComponentModel;
using System.Windows;

namespace DalroTo.LorriVel.Extensions
{
    public static class WpfExtensions
    {
        public static bool IsInDesignMode()
        {
            return ((bool) DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue);
        }
    }
}
