/*
 * Line update timing choices; OnTick is 0 and so the default.
 */
namespace VolatilityTrend2Lite.Enums
{
    public enum LineUpdateType
    {
        OnTick,
        OnBarClose,
    };
}
