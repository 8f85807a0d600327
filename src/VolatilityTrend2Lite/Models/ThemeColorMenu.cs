/*
 * Backs one palette menu entry: its header, checked and delete-button flags, line colour setting
 * text and theme colour type.
 */
using VolatilityTrend2Lite.Enums;

namespace VolatilityTrend2Lite.Models
{
    /// <summary>
    /// 調色盤用模型
    /// </summary>
    class ThemeColorMenu
    {
        public bool IsChecked { get; set; }
        public bool IsShowDelete { get; set; }
        public string LineColorSetting { get; set; }
        public string Header { get; set; }
        public ThemeColor ThemeColorType { get; set; }
    }
}
