/*
 * Negates a bool in both directions of a WPF binding; a value that is not a bool becomes false
 * when converting and true when converting back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Posh;

[ValueConversion(typeof(bool), typeof(bool))]
public class InverseBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool flag)
            return !flag;

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool flag)
            return !flag;

        return true;
    }
}
