using Newtonsoft.Json.Linq;
using System;

namespace VolatilityTrend2Lite.Utilities
{
    static class JsonHelper
    {
        /// <summary>
        /// 安全的自 JObject 取出字串資料
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="strKey"></param>
        /// <param name="strDefault"></param>
        /// <returns></returns>
        public static string GetSafeJsonStringData(this JObject objData, string strKey, string strDefault = "")
        {
            // Only a null object or a missing key gives the default. A present value that cannot
            // convert makes the cast throw.
            if (objData != null && objData[strKey] != null)
                return (string)objData[strKey];
            return strDefault;
        }

        /// <summary>
        /// 安全的自 JObject 取出整數資料
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="strKey"></param>
        /// <param name="iDefault"></param>
        /// <returns></returns>
        public static int GetSafeJsonIntegerData(JObject objData, string strKey, int iDefault = 0)
        {
            // A present value that is not an integer makes the cast throw rather than return
            // iDefault.
            if (objData != null && objData[strKey] != null)
                return (int)objData[strKey];
            return iDefault;
        }

        /// <summary>
        /// 安全的自 JObject 取出布林資料
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="strKey"></param>
        /// <param name="bDefault"></param>
        /// <returns></returns>
        public static bool GetSafeJsonBooleanData(JObject objData, string strKey, bool bDefault = false)
        {
            if (objData != null && objData[strKey] != null)
                return (bool)objData[strKey];
            return bDefault;
        }

        /// <summary>
        /// 安全自 JObject 取出列舉資料
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objData"></param>
        /// <param name="strKey"></param>
        /// <param name="enumDefault"></param>
        /// <returns></returns>
        public static T GetSafeJsonEnumData<T>(JObject objData, string strKey, T enumDefault)
        {
            // The enum type is taken from enumDefault, so the default must not be null. Any parse
            // failure returns the default. Enum.Parse is case-sensitive and also accepts numeric
            // text.
            if (objData != null && objData[strKey] != null)
                try
                {
                    return (T)Enum.Parse(enumDefault.GetType(), (string)objData[strKey]);
                }
                catch { }
            return enumDefault;
        }

        /// <summary>
        /// 嘗試執行 JObject.Parse
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static JObject TryParseJObject(this string strJson)
        {
            try
            {
                // Null, invalid or non-object JSON all give an empty JObject, so callers cannot
                // tell bad input from "{}".
                return JObject.Parse(strJson);
            }
            catch
            {
                return new JObject();
            }
        }

        /// <summary>
        /// 嘗試執行 JArray.Parse
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static JArray TryParseJArray(string strJson)
        {
            try
            {
                // Null, invalid or non-array JSON all give an empty JArray.
                return JArray.Parse(strJson);
            }
            catch
            {
                return new JArray();
            }
        }
    }
}
