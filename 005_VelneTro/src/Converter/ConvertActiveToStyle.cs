/*
 * Maps a scheme's active flag to a background image path for one-way bindings: true gives the
 * active-background image and false gives null. System.Convert.ToBoolean accepts a bool or a
 * string such as "True" and turns null into false.
 */
using System;
using System.Windows.Data;

namespace VelneTro.Converter
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class ConvertActiveToStyle : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isActive = System.Convert.ToBoolean(value);
            if (isActive == false)
            {
                // No background for an inactive scheme.
                return null;
            }
            else
            {
                return "/ResourceIncluded/Image/SchemeItemActiveBg.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back is not supported.
            throw new NotSupportedException();
        }
    }
}
