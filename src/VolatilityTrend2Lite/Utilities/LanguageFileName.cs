/*
 * Holds eighteen string constants used as key strings, each value being "VolatilityTrend2."
 * followed by the part of the constant's name after its underscore, so VolatilityTrend2_FiveDays
 * holds "VolatilityTrend2.FiveDays". The class is static and, having no access modifier, internal,
 * so only this assembly can see it. Because the members are const, their values are copied into
 * the code that reads them when that code is compiled.
 */
namespace VolatilityTrend2Lite.Utilities
{
    /// <summary>
    /// 語系檔鍵值
    /// </summary>
    static class LanguageFileName
    {
        /// <summary>
        /// Entries are listed in alphabetical order of name, and a new key should follow the same
        /// prefix-plus-name pattern as the rest.
        /// </summary>
        public const string VolatilityTrend2_ATMSTD = "VolatilityTrend2.ATMSTD";
        public const string VolatilityTrend2_ATMSTDTV = "VolatilityTrend2.ATMSTDTV";
        public const string VolatilityTrend2_CalculateUnderlying = "VolatilityTrend2.CalculateUnderlying";
        public const string VolatilityTrend2_CallAndPutSkew = "VolatilityTrend2.CallAndPutSkew";
        public const string VolatilityTrend2_Dark = "VolatilityTrend2.Dark";
        public const string VolatilityTrend2_FiveDays = "VolatilityTrend2.FiveDays";
        public const string VolatilityTrend2_Greeks = "VolatilityTrend2.Greeks";
        public const string VolatilityTrend2_IV = "VolatilityTrend2.IV";
        public const string VolatilityTrend2_Light = "VolatilityTrend2.Light";
        public const string VolatilityTrend2_Minute = "VolatilityTrend2.Minute";
        public const string VolatilityTrend2_None = "VolatilityTrend2.None";
        public const string VolatilityTrend2_Normal = "VolatilityTrend2.Normal";
        public const string VolatilityTrend2_OneDay = "VolatilityTrend2.OneDay";
        public const string VolatilityTrend2_Second = "VolatilityTrend2.Second";
        public const string VolatilityTrend2_Spread = "VolatilityTrend2.Spread";
        public const string VolatilityTrend2_ThirtyDays = "VolatilityTrend2.ThirtyDays";
        public const string VolatilityTrend2_TwoDays = "VolatilityTrend2.TwoDays";
        public const string VolatilityTrend2_Underlying = "VolatilityTrend2.Underlying";
    }
}
