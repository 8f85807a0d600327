/*
 * Chart categories, each tagged with a LanguageProperty naming a LanguageFileName entry.
 */
using VolatilityTrend2Lite.Utilities;

namespace VolatilityTrend2Lite.Enums
{
    public enum ChartType
    {
        [LanguageProperty(LanguageFileName.VolatilityTrend2_Normal)]
        Normal,
        [LanguageProperty(LanguageFileName.VolatilityTrend2_Greeks)]
        Greeks
    }
}
