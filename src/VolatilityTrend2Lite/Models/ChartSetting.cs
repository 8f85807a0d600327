/*
 * Wraps the collection of trading-time setting view models for a chart.
 */
using System.Collections.ObjectModel;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Models
{
    class ChartSetting
    {
        public ObservableCollection<CustomTradingTimeSettingViewModel> TradingTime { get; set; }
    }
}
