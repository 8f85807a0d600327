/*
 * Maps a TimeAmount to true when it equals the converter parameter, and maps true back to that
 * parameter and false to TimeAmount.None; the parameter must be a boxed TimeAmount, not a string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VolatilityTrend2Lite.Enums;

namespace VolatilityTrend2Lite.Converters
{
    internal class TimeAmountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((TimeAmount)value == (TimeAmount)parameter)
                return true;
            else
                return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
                return parameter;
            return TimeAmount.None;
        }
    }
}
