/*
 * Time spans whose numbers match the day counts in their names, so FiveDays casts to 5; each has a
 * LanguageProperty key.
 */
using VolatilityTrend2Lite.Utilities;

namespace VolatilityTrend2Lite.Enums
{
    public enum TimeAmount
    {
        [LanguageProperty(LanguageFileName.VolatilityTrend2_None)]
        None,
        [LanguageProperty(LanguageFileName.VolatilityTrend2_OneDay)]
        OneDay,
        [LanguageProperty(LanguageFileName.VolatilityTrend2_TwoDays)]
        TwoDays,
        /// <summary>
        /// Without this explicit value FiveDays would be 3 and ThirtyDays 4.
        /// </summary>
        [LanguageProperty(LanguageFileName.VolatilityTrend2_FiveDays)]
        FiveDays = 5,
        [LanguageProperty(LanguageFileName.VolatilityTrend2_ThirtyDays)]
        ThirtyDays = 30
    }
}
