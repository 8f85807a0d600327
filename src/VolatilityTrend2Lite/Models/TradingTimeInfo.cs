/*
 * One session's open and close times; CanDraw compares only their time of day.
 */
using System;

namespace VolatilityTrend2Lite.Models
{
    public class TradingTimeInfo
    {
        public DateTime OpenTime { get; set; }
        public DateTime CloseTime { get; set; }
    }
}
