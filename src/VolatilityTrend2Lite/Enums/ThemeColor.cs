/*
 * Theme choices, each with a LanguageProperty key; None is 0, so an unset ThemeColor reads as
 * None.
 */
using VolatilityTrend2Lite.Utilities;

namespace VolatilityTrend2Lite.Enums
{
    public enum ThemeColor
    {
        [LanguageProperty(LanguageFileName.VolatilityTrend2_None)]
        None,
        [LanguageProperty(LanguageFileName.VolatilityTrend2_Dark)]
        Dark,
        [LanguageProperty(LanguageFileName.VolatilityTrend2_Light)]
        Light
    }
}
