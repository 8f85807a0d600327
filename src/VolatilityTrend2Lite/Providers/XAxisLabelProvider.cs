/*
 * Formats X-axis tick and cursor labels as yyyy/MM/dd HH:mm:ss, and leaves null values and years
 * before 1980 blank.
 */
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;

namespace VolatilityTrend2Lite.Providers
{
    /// <summary>
    /// X 軸日期時間標示
    /// </summary>
    public class XAxisLabelProvider : LabelProviderBase
    {
        public override string FormatCursorLabel(IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }

        public override string FormatLabel(IComparable dataValue)
        {
            if (dataValue != null)
            {
                // The value must be a DateTime or the cast throws; an unset DateTime has year 1,
                // so it shows nothing.
                if (((DateTime)dataValue).Year < 1980)
                    return "";
                else
                    return ((DateTime)dataValue).ToString("yyyy/MM/dd HH:mm:ss");
            }
            else
            {
                return "";
            }
        }
    }
}
