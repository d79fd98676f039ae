using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TELVAREN.WPF.Controls.Converters
{
    /// <summary>
    /// Only a boxed true gives Visible. Null, false and non-bool values all collapse the element.
    /// ConvertBack gives true only for Visible, so Hidden maps back to false.
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
