/*
 * WPF binding converters that parse the bound value as a double in the binding culture and
 * multiply it by an optional numeric ConverterParameter. One returns a CornerRadius with that
 * value on every corner and the other the plain double, and the scalar one divides by the
 * parameter on the way back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DockingApp.Utils
{
    public class CornerRadiusValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value.ToString() is parsed with culture, so a null value throws; e.g. 4 with
            // parameter 0.5 gives CornerRadius(2).
            var cornerRadius = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                cornerRadius *= double.Parse(parameter.ToString(), culture);
            }
            return new CornerRadius(cornerRadius);
        }
        // ConvertBack is not implemented for a OneWay binding.
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ScalarValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            var cornerRadius = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                cornerRadius *= double.Parse(parameter.ToString(), culture);
            }
            return cornerRadius;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double cornerRadius = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                // Undoes Convert: 2 with parameter 0.5 gives back 4; a parameter of 0 gives
                // infinity or NaN rather than throwing, since this is double division.
                cornerRadius /= double.Parse(parameter.ToString(), culture);
            }
            return cornerRadius;
        }

    
    }
}
