/*
 * Value display modes; ChartModeConverter returns None for false.
 */
namespace VolatilityTrend2Lite.Enums
{
    public enum ChartMode
    {
        None,
        Percentage,
        Changed,
    }
}
