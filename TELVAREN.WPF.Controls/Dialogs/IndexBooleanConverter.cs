using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public class IndexBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed int or the cast throws. The parameter goes through
        /// Convert.ToInt32, so a XAML string works: value 2 with parameter "2" gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;

            return (int)value == System.Convert.ToInt32(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return null;

            //since the radio button has group name specified, it doesnt have two way binding.
            //Hence when the user clicks it wont set this property, so we are manually updating
            //the property based on the button checked state
            if ((bool)value)
                return System.Convert.ToInt32(parameter);

            // An unchecked button returns UnsetValue, which leaves the source index as set by the
            // button that was checked.
            return DependencyProperty.UnsetValue;
        }
    }
}
