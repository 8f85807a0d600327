/*
 * Checks how the axis label providers format times and values for labels and for the cursor.
 */
using System;
using VolatilityTrend2Lite.Providers;
using Xunit;

namespace VolatilityTrend2Lite.Tests
{
    public class LabelProviderTests
    {
        [Fact]
        public void XAxisLeavesThePre1980PlaceholderBlank()
        {
            XAxisLabelProvider objProvider = new XAxisLabelProvider();

            // A pre-1980 time formats as empty text, while the cursor label uses yyyy/MM/dd
            // HH:mm:ss.
            Assert.Equal("", objProvider.FormatLabel(new DateTime(1979, 12, 31, 9, 0, 0)));
            Assert.Equal("2026/12/10 09:01:00", objProvider.FormatCursorLabel(new DateTime(2026, 12, 10, 9, 1, 0)));
        }

        [Fact]
        public void YAxisShowsTheDecimalsOrAPercent()
        {
            // The argument 3 gives three decimals (F3). Percent mode switches to two decimals and
            // appends a percent sign.
            YAxisLabelProvider objProvider = new YAxisLabelProvider(3);

            Assert.Equal(1.5.ToString("F3"), objProvider.FormatLabel(1.5));
            objProvider.IsPercentMode = true;
            Assert.Equal(1.5.ToString("F2") + "%", objProvider.FormatCursorLabel(1.5));
        }
    }
}
