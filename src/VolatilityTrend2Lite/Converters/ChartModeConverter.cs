/*
 * Turns a ChartMode into a bool that is true when it equals the converter parameter, and back into
 * that parameter on true or ChartMode.None on false; the parameter must be a boxed ChartMode, not
 * a string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VolatilityTrend2Lite.Enums;

namespace VolatilityTrend2Lite.Converters
{
    internal class ChartModeConverter : IValueConverter
    {                
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ChartMode)value == (ChartMode)parameter;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
                return parameter;
            return ChartMode.None;
        }
    }
}
