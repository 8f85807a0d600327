using System.Windows.Media;
using VolatilityTrend2Lite.Enums;

namespace VolatilityTrend2Lite.Models
{
    /// <summary>
    /// Style choices for one line. Plain auto-properties, so changes raise no notification and
    /// nothing is validated; for example, LineThickness may be zero.
    /// </summary>
    public class StyleSetting
    {
        /// <summary>
        /// 線段顏色 (A,R,G,B)
        /// </summary>
        public SolidColorBrush LineColor { get; set; }
        /// <summary>
        /// 線段是否顯示
        /// </summary>
        public bool LineVisible { get; set; }
        /// <summary>
        /// 線段資料點是否顯示
        /// </summary>
        public bool ShowLineMarker { get; set; }
        /// <summary>
        /// 線寬
        /// </summary>
        public int LineThickness { get; set; }
        /// <summary>
        /// 線型態
        /// </summary>
        public LineType LineTypeSelected { get; set; }
        /// <summary>
        /// 線更新方式
        /// </summary>
        public LineUpdateType LineUpdateTypeSelected { get; set; }
    }
}
