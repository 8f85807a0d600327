/*
 * Pairs one computed line value with the trade time it belongs to.
 */
using Prism.Mvvm;
using System;

namespace VolatilityTrend2Lite.Models
{
    /// <summary>
    /// 計算後的線數值
    /// </summary>
    public class LineData
    {
        public DateTime TradeingTime { get; set; }
        public double Value { get; set; }
    }
}
