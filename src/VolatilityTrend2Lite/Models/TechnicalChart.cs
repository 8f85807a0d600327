/*
 * Groups everything one chart pane binds to: the chart model, its height, loading flag and name,
 * the series view models, per-line status items, axis marker annotations, the Y-axis label
 * provider and the series data object. It only holds references, and callers create and fill them.
 */
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System.Collections.ObjectModel;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Models
{
    class TechnicalChart
    {
        public Chart Chart { get; set; }
        public double Height { get; set; }
        public bool IsLoading { get; set; }
        public string ChartName { get; set; }
        public ObservableCollection<LineRenderableSeriesViewModel> ChartSeries { get; set; }
        public ObservableCollection<ChartLineControlViewModel> LineStatusItem { get; set; }
        public ObservableCollection<AxisMarkerAnnotationViewModel> Annotations { get; set; }
        public LabelProviderBase YAxisLabelProvider { get; set; }
        public ChartDataObject SeriesData { get; set; }
    }
}
