/*
 * Tracks one history query's key, query index and completion flag.
 */
namespace VolatilityTrend2Lite.Models
{
    class SubHistoryInfo
    {
        public string PiecewiseKey { get; set; }
        public int QryIndex { get; set; }
        public bool IsComplete { get; set; } = false;
    }
}
