/*
 * One-way converter that yields true only for an empty string; null or a non-string gives false,
 * because a lifted comparison of a null length with zero is false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.Core;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class KLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringValue = value as string;
            return stringValue?.Length == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
