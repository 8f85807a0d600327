// 替代品（stand-in）：TCoreAPI 主程式函式庫（無法取得）的小型可用替代。
// INI 檔真的讀寫；商品資訊只從商品表（INI：每個商品一個區段，鍵 TickSize、TradableTime（UTC，"HH:mm~HH:mm;…"）、
// Underlying.F、Underlying、Underlying.G）回答，路徑為 Util.InstrumentTablePath。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TCoreAPI
{
    public class InstrumentInfo
    {
        public string TickSize { get; set; }
        public string TradableTime { get; set; }
    }

    public static class Util
    {
        /// <summary>
        /// 商品表路徑
        /// </summary>
        public static string InstrumentTablePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Instruments.ini");

        public static string ReadString(string strSection, string strKey, string strDefault, string strPath, string strEncoding, int iSize)
        {
            string strResult = strDefault;
            if (File.Exists(strPath))
            {
                string strSectionNow = null;
                foreach (string strLine in File.ReadAllLines(strPath, Encoding.GetEncoding(strEncoding)).Select(str => str.Trim()))
                {
                    if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                        strSectionNow = strLine.Substring(1, strLine.Length - 2);
                    else if (strSectionNow == strSection && strLine.StartsWith(strKey + "="))
                    {
                        strResult = strLine.Substring(strKey.Length + 1);
                        break;
                    }
                }
            }
            return strResult.Length < iSize ? strResult : strResult.Substring(0, iSize - 1);
        }

        public static void WriteString(string strSection, string strKey, string strValue, string strPath, string strEncoding)
        {
            Encoding objEncoding = Encoding.GetEncoding(strEncoding);
            List<string> arrLine = File.Exists(strPath) ? File.ReadAllLines(strPath, objEncoding).ToList() : new List<string>();
            int iSection = arrLine.FindIndex(str => str.Trim() == "[" + strSection + "]");
            if (iSection < 0)
            {
                arrLine.Add("[" + strSection + "]");
                arrLine.Add(strKey + "=" + strValue);
            }
            else
            {
                int iEnd = arrLine.FindIndex(iSection + 1, str => str.Trim().StartsWith("["));
                if (iEnd < 0)
                    iEnd = arrLine.Count;
                int iKey = arrLine.FindIndex(iSection + 1, iEnd - iSection - 1, str => str.Trim().StartsWith(strKey + "="));
                if (iKey < 0)
                    arrLine.Insert(iEnd, strKey + "=" + strValue);
                else
                    arrLine[iKey] = strKey + "=" + strValue;
            }
            File.WriteAllLines(strPath, arrLine, objEncoding);
        }

        public static InstrumentInfo GetInstrumentInfo(string strSymbol)
        {
            return new InstrumentInfo()
            {
                TickSize = GetSingleInstrumentInfo("TickSize", strSymbol),
                TradableTime = GetSingleInstrumentInfo("TradableTime", strSymbol),
            };
        }

        public static string GetUnderlying_F(string strSymbol)
        {
            return GetSingleInstrumentInfo("Underlying.F", strSymbol);
        }

        public static string GetUnderlying(string strSymbol)
        {
            return GetSingleInstrumentInfo("Underlying", strSymbol);
        }

        public static string GetSingleInstrumentInfo(string strKey, string strSymbol)
        {
            return ReadString(strSymbol, strKey, "", InstrumentTablePath, "utf-8", 1024);
        }
    }
}
