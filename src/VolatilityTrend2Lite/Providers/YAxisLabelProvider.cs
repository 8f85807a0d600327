/*
 * Formats Y-axis tick and cursor labels as fixed-point numbers: normally with the decimal count
 * chosen at construction, and in percent mode with two decimals and a percent sign.
 */
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;

namespace VolatilityTrend2Lite.Providers
{
    public class YAxisLabelProvider : LabelProviderBase
    {
        public bool IsPercentMode { get; set; } = false;
        private string m_strPointFormat;

        /// <summary>
        /// The decimal count becomes a standard numeric format, so the default 2 gives "F2" and 4
        /// gives "F4"; percent mode ignores it.
        /// </summary>
        public YAxisLabelProvider(int iDecimalPoint = 2)
        {
            m_strPointFormat = string.Format("F{0}", iDecimalPoint);
        }

        public override string FormatCursorLabel(IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }

        public override string FormatLabel(IComparable dataValue)
        {
            try
            {
                if (dataValue != null)
                {
                    string strResult = "";

                    if (IsPercentMode)
                        strResult = ((double)dataValue).ToString("F2") + "%";
                    else
                        strResult = ((double)dataValue).ToString(m_strPointFormat);

                    return strResult;
                }
            }
            catch
            {
            }

            // Null, or any value that is not a double and so fails the cast, ends here as an empty
            // label.
            return "";
        }
    }
}
