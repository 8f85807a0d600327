/*
 * Describes one named trading session that can be switched on or off, with its start and end kept
 * as separate hour, minute and second integers.
 */
namespace VolatilityTrend2Lite.Models
{
    class CustomTradingTimeSetting
    {
        public bool IsEnable { get; set; }
        public string Title { get; set; }

        // 下方欄位是記錄時間
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
        public int StartSecond { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
        public int EndSecond { get; set; }
    }
}
