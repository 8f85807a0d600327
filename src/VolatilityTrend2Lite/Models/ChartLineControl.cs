/*
 * Plain holder for one chart line's display state: its brush, name, value text, thickness, line
 * and annotation visibility, and line and update types.
 */
using Prism.Mvvm;
using System.Windows.Media;
using VolatilityTrend2Lite.Enums;

namespace VolatilityTrend2Lite.Models
{
    public class ChartLineControl
    {
        public SolidColorBrush LineColor { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int LineThickness { get; set; }
        public bool IsLineVisible { get; set; }
        public bool IsAnnotationVisible { get; set; }
        public LineType LineType { get; set; }
        public LineUpdateType LineUpdateType { get; set; }
    }
}
