/*
 * Attribute allowed only on fields, at most once per field, that carries one key string set by the
 * constructor and readable from outside as LanguageKey.
 */
using System;

namespace VolatilityTrend2Lite.Utilities
{
    /// <summary>
    /// 列舉欄位對應的語系檔鍵值
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    class LanguagePropertyAttribute : Attribute
    {
        public string LanguageKey { get; private set; }

        public LanguagePropertyAttribute(string strLanguageKey)
        {
            LanguageKey = strLanguageKey;
        }
    }
}
