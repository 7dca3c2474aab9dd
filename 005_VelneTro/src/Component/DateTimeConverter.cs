/*
 * Binding converter that turns a DateTime into its day of the month for display; converting back
 * always yields null, so it suits one-way bindings.
 */
using System;
using System.Windows.Data;

namespace VelneTro.Component
{
    [ValueConversion(typeof(DateTime), typeof(String))]
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Unboxing cast, so a null or non-DateTime value throws; for example, the 9th of any
            // month converts to 9.
            DateTime date = (DateTime)value;
            return date.Day;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
