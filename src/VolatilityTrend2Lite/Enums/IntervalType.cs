/*
 * Interval units; IntervalConverter writes Second as "S" and Minute as "M".
 */
using VolatilityTrend2Lite.Utilities;

namespace VolatilityTrend2Lite.Enums
{
    public enum IntervalType
    {
        [LanguageProperty(LanguageFileName.VolatilityTrend2_Second)]
        Second,
        [LanguageProperty(LanguageFileName.VolatilityTrend2_Minute)]
        Minute,
    }
}
