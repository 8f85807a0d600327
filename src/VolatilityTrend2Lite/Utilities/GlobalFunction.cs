/*
 * Collects static helpers used around the charts. They read settings with defaults, turn market
 * date and time integers into local DateTime values, split dot-separated symbols and format prices
 * by tick size. Others test whether a time falls inside trading sessions, build hedge symbols,
 * round times up to the minute, read server time and pick a readable text colour. GetTimeNow
 * depends on the module's global setting object, and CanDraw locks the session list it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;

namespace VolatilityTrend2Lite.Utilities
{
    static class GlobalFunction
    {
        /// <summary>
        /// 安全的取得設定檔資料
        /// </summary>
        /// <param name="mapSetting"></param>
        /// <param name="strKey"></param>
        /// <param name="strDefault"></param>
        /// <returns></returns>
        public static string GetSafeMapData(Dictionary<string, string> mapSetting, string strKey, string strDefault)
        {
            // A missing key yields the default; a null map throws.
            if (mapSetting.ContainsKey(strKey))
                return mapSetting[strKey];
            return strDefault;
        }

        /// <summary>
        /// 轉換到期月顯示格式
        /// </summary>
        /// <param name="strMonth"></param>
        /// <returns></returns>
        public static string ConvertMonthToDisplay(string strMonth)
        {
            // 保護處理
            if (string.IsNullOrEmpty(strMonth) || strMonth.Length < 2)
                return "";
            // Drops the first two characters, so a six-character value keeps its last four and a
            // two-character value becomes empty.
            return strMonth.Substring(2, strMonth.Length - 2);
        }

        /// <summary>
        /// 取得本地時間
        /// </summary>
        /// <param name="iDate"></param>
        /// <param name="iTime"></param>
        /// <param name="objDateTime"></param>
        /// <returns></returns>
        public static bool GetLocalTime(int iDate, int iTime, out DateTime objDateTime)
        {
            try
            {
                // 當行情沒有日期時間的資訊，就不做時區轉換
                // 正常日期時間都不是 0
                if (iDate != 0 || iTime != 0)
                {
                    // iDate is expected as an 8-digit yyyyMMdd value and becomes yyyy/MM/dd. A
                    // shorter value passes through unchanged, and if it fails to parse the catch
                    // turns that into a false result.
                    string strDate = iDate.ToString();
                    // iTime is split as hhmmss, so 93005 becomes 09:30:05.
                    string strTime = "";

                    // 日期處理區
                    if (strDate.Length >= 8)
                        strDate = strDate.Substring(0, 4) + "/" + strDate.Substring(4, 2) + "/" + strDate.Substring(6, 2);

                    // 時間處理區
                    strTime = string.Format("{0:00}:{1:00}:{2:00}", ((iTime / 10000) % 100), ((iTime / 100) % 100), (iTime % 100));

                    // 行情時間轉為顯示時間
                    DateTime objUTCDateTime = DateTime.SpecifyKind(DateTime.Parse(strDate + " " + strTime), DateTimeKind.Utc);
                    // The parsed value is marked as UTC and then converted to the machine's local
                    // zone.
                    objDateTime = objUTCDateTime.ToLocalTime();

                    return true;
                }
            }
            catch (Exception)
            {
            }

            // Both inputs zero, or any parse failure, lands here: the out value is the current
            // local time and the result is false.
            objDateTime = DateTime.Now;
            return false;
        }

        /// <summary>
        /// 解析TCore 商品名稱
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <returns></returns>
        public static TCoreSymbolInfo ParseTCoreSymbol(string strSymbol)
        {
            // Null or empty input returns null rather than an empty result.
            if (string.IsNullOrEmpty(strSymbol))
                return null;

            TCoreSymbolInfo objResult = new TCoreSymbolInfo();
            // Part 0 is never stored; parts 1 to 5 fill Type, Exchange, Variety, Month and
            // CallPut, and any missing part stays null.
            string[] arrPreSplit = strSymbol.Split('.');

            if (arrPreSplit.Length > 1)
                objResult.Type = arrPreSplit[1];

            if (arrPreSplit.Length > 2)
                objResult.Exchange = arrPreSplit[2];

            if (arrPreSplit.Length > 3)
                objResult.Variety = arrPreSplit[3];

            if (arrPreSplit.Length > 4)
                objResult.Month = arrPreSplit[4];

            if (arrPreSplit.Length > 5)
                objResult.CallPut = arrPreSplit[5];

            if (arrPreSplit.Length > 6)
            {
                // The strike is the whole rest of the symbol after ".C." or ".P.", so a strike
                // that contains dots stays intact. Example: "s.t.x.v.m.C.100.5" splits into eight
                // parts and part 6 is "100". ".C.100" is found, and skipping the three characters
                // ".C." gives "100.5".
                int iStrikeIndex = strSymbol.IndexOf(".C." + arrPreSplit[6]);
                if (iStrikeIndex == -1)
                    iStrikeIndex = strSymbol.IndexOf(".P." + arrPreSplit[6]);

                iStrikeIndex += 3;
                objResult.Strike = strSymbol.Substring(iStrikeIndex);
            }

            return objResult;
        }

        /// <summary>
        /// 依據最小跳動單位來轉換顯示值
        /// </summary>
        /// <param name="dValue"></param>
        /// <param name="dTickSize"></param>
        /// <returns></returns>
        public static string ConvertValueByTickSize(decimal dValue, decimal dTickSize)
        {
            // The decimal count is the number of digits after the point in the tick size's text. A
            // tick of 0.05 gives 2, so 12.3 shows as "12.30", and a tick of 1 gives 0. A decimal
            // keeps trailing zeros, so 0.050m counts as 3.
            string[] arrTickSize = dTickSize.ToString().Split('.');
            string strResult;
            int iDecimalPoint = 0;

            // 處理小數點
            if (arrTickSize.Length > 1)
                iDecimalPoint = arrTickSize[1].Length;

            strResult = dValue.ToString($"f{iDecimalPoint}");
            return strResult;
        }
        
        /// <summary>
        /// 判斷有沒有交易時間
        /// </summary>
        /// <param name="arrTradingTimeInfo"></param>
        /// <param name="daTime"></param>
        /// <returns></returns>
        public static bool CanDraw(List<TradingTimeInfo> arrTradingTimeInfo, DateTime daTime)
        {
            // Locks the list itself, so code that changes it under the same lock cannot do so
            // mid-scan.
            lock (arrTradingTimeInfo)
            {
                for (int i = 0; i < arrTradingTimeInfo.Count; i++)
                {
                    int iStartTimeNumber = (arrTradingTimeInfo[i].OpenTime.Hour * 10000) + (arrTradingTimeInfo[i].OpenTime.Minute * 100) + arrTradingTimeInfo[i].OpenTime.Second;
                    int iEndTimeNumber = (arrTradingTimeInfo[i].CloseTime.Hour * 10000) + (arrTradingTimeInfo[i].CloseTime.Minute * 100) + arrTradingTimeInfo[i].CloseTime.Second;
                    // Times are compared as hhmmss integers, so only time of day matters and the
                    // date is ignored; an empty list returns false.
                    int iNowTimeNumber = (daTime.Hour * 10000) + (daTime.Minute * 100) + daTime.Second;

                    // Same-day session: the opening second is excluded and the closing second
                    // included. With 084500 to 134500, 08:45:00 is false and 13:45:00 is true.
                    if (iStartTimeNumber < iEndTimeNumber)
                    {
                        if (iStartTimeNumber < iNowTimeNumber && iNowTimeNumber <= iEndTimeNumber)
                            return true;
                    }
                    else
                    {
                        // Overnight session, where the start is not before the end: any time after
                        // the start or up to the end matches. If start equals end, every time
                        // matches.
                        if (iStartTimeNumber < iNowTimeNumber || iNowTimeNumber <= iEndTimeNumber)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// 取得避險商品代號
        /// </summary>
        /// <param name="strSymbolF"></param>
        /// <param name="strUnderlying"></param>
        /// <returns></returns>
        public static string GetUSymbol(string strSymbolF, string strUnderlying)
        {
            // 波動率連動若為 TC.S，則使用模擬 U_ 結果
            // 不然就插入 U_ 開頭，避險行情
            if (strUnderlying.Contains("TC.S."))
            {
                // An underlying that contains "TC.S." keeps the symbol as given.
                return strSymbolF;
            }
            else
            {
                // Otherwise "U_" is inserted at index 5 unless the symbol already contains "U_"
                // anywhere, so "ABCDEFG" becomes "ABCDEU_FG"; a symbol shorter than five
                // characters makes Insert throw.
                if (strSymbolF.IndexOf("U_") == -1)
                {
                    strSymbolF = strSymbolF.Insert(5, "U_");
                    return strSymbolF;
                }
                else
                {
                    return strSymbolF;
                }
            }
        }

        /// <summary>
        /// 將某個時間取整數時間
        /// </summary>
        /// <param name="daTime"></param>
        /// <returns></returns>
        public static DateTime ConvertToMinTime(DateTime daTime)
        {
            // 將到秒的時間，都轉為取到分
            if (daTime.Second != 0)
            {
                // Any nonzero second rounds up to the next whole minute, so 09:30:15 becomes
                // 09:31:00 and 09:30:00 is left alone; milliseconds are not touched.
                daTime = daTime.AddSeconds(daTime.Second * -1);
                daTime = daTime.AddMinutes(1);
            }

            return daTime;
        }

        /// <summary>
        /// 以 TCore 的時間為主，取得現在時間
        /// </summary>
        /// <returns></returns>
        public static DateTime GetTimeNow()
        {
            // 不該使用本機時間作為取圖表的結束時間，以交易所的時間取才準確
            string strDate = VolatilityTrend2LiteModule.m_objIGobalSetting.GetServerDate();
            string strTime = VolatilityTrend2LiteModule.m_objIGobalSetting.GetServerTime();

            // The server date is expected as yyyyMMdd; it becomes yyyy/MM/dd joined to the server
            // time text, and a malformed value makes Substring or Parse throw.
            return DateTime.Parse(strDate.Substring(0, 4) + "/" + strDate.Substring(4, 2) + "/" + strDate.Substring(6, 2) + " " + strTime);
        }

        /// <summary>
        /// 依據背景色來決定前景色
        /// </summary>
        /// <param name="daBackground"></param>
        /// <returns></returns>
        public static Color CalculateForegroundColor(Color daBackground)
        {
            // Each channel is scaled to 0..1 and raised to the power 2.2 to approximate linear
            // light, then weighted into a relative luminance. White is returned only when that sum
            // reaches 1.00; otherwise the result is Black.
            double dR = Math.Pow(daBackground.R / 255.0, 2.2);
            double dG = Math.Pow(daBackground.G / 255.0, 2.2);
            double dB = Math.Pow(daBackground.B / 255.0, 2.2);
            double dContrast = 0.2126 * dR + 0.7151 * dG + 0.0721 * dB;

            if (dContrast >= 1.00)
                return Colors.White;

            return Colors.Black;
        }
    }
}
