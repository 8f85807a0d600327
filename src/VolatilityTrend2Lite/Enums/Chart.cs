/*
 * Chart kinds; each chart class above assigns its own value.
 */
namespace VolatilityTrend2Lite.Enums
{
    public enum Chart
    {        
        None,
        ATMSTD,
        ATMSTDTV,
        CalculateUnderlying,
        CPSkew,
        IV,
        Spread,
        Underlying
    }
}
