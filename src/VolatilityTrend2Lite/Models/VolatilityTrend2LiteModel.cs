/*
 * Settings bag of auto-properties with no logic, holding crosshair and menu visibility flags, lock
 * and export state, the visible index range, axis label providers, the theme menu, the active
 * chart view model and the interval, time-span and mode selections.
 */
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Data.Model;
using System.Collections.ObjectModel;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Providers;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Models
{
    public class VolatilityTrend2LiteModel
    {
        public int Interval { get; set; }

        public bool ChartHorizontalLineVisible { get; set; }
        public bool ChartVerticalLineVisible { get; set; }
        public bool ChartCrossLineVisible { get; set; }
        public bool IsShowOutputMenu { get; set; }
        public bool IsShowSecInterval { get; set; }
        public bool IsShowFiveDay { get; set; }
        public bool IsShowThirtyDay { get; set; }
        public bool IsShowGoToLastPoint { get; set; }

        public bool IsLockScreen { get; set; }
        public bool IsExporting { get; set; }

        /// <summary>
        /// Reference-type properties such as this range stay null until assigned; nothing here
        /// creates them.
        /// </summary>
        public IndexRange VisibleRange { get; set; }
                
        public XAxisLabelProvider XAxisLabelProvider { get; set; }
        public LabelProviderBase YAxisLabelProvider { get; set; }
        
        /// <summary>
        /// The collection is not created here; it is null until set.
        /// </summary>
        public ObservableCollection<ThemeColorMenuViewModel> ThemeColorMenu { get; set; }

        /// <summary>
        /// Holds any chart deriving from TechnicalChartViewModel.
        /// </summary>
        public TechnicalChartViewModel TechnicalChart { get; set; }

        public IntervalType IntervalType { get; set; }
        public TimeAmount TimeAmount { get; set; }
        public ChartMode Mode { get; set; }
    }
}
