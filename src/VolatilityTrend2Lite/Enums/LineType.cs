/*
 * Line style choices; Solid is 0 and so the default.
 */
namespace VolatilityTrend2Lite.Enums
{
    public enum LineType
    {
        Solid,
        Dash,
        Dot,
        DashDot,
    }
}
