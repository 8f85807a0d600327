// 替代品（stand-in）：Puzzle/TCore 報價伺服器（無法取得）的小型可用替代。
// 只依提供給它的行情資料檔回答，不產生任何數值。資料檔每列：
//   Q,商品,日期(UTC yyyyMMdd),時間(UTC HHmmss),成交價          （"-" 表示無）
//   G,商品,日期(UTC yyyyMMdd),時間(UTC HHmmss),IV,CSkew,PSkew,CallD,PutD
// 啟動時已有的列作為歷史；執行中附加到檔尾的列，當成即時行情送給已訂閱的商品（也併入歷史）。
// 歷史查詢以「查詢序號」分頁：序號 0 為最新的一日，1 為前一日……，沒有更舊的資料時筆數為 0。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Enum.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Services.Quote;

namespace Puzzle.Predefine.Domains.Services.Quote
{
    public class QuoteData
    {
        public QuoteData(string strSymbol, SymbolType enumSymbolType)
        {
            Symbol = strSymbol;
        }

        public string Symbol { get; set; }
        public int TradeDate { get; set; }
        public int FilledTime { get; set; }
        public long TradingPrice { get; set; }
    }

    public class GreeksData
    {
        public GreeksData(string strSymbol)
        {
            Symbol = strSymbol;
        }

        public string Symbol { get; set; }
        public int TradingDay { get; set; }
        public int TradingHours { get; set; }
        public double Volatility { get; set; }
        public string CallD { get; set; }
        public string PutD { get; set; }
        public string VolatilityString { get; set; }
        public string CSkewString { get; set; }
        public string PSkewString { get; set; }
    }
}

namespace Puzzle.Predefine.Services.Quote
{
    /// <summary>
    /// 秒歷史報價
    /// </summary>
    public class SecData
    {
        public int Date { get; set; }
        public int FilledTime { get; set; }
        public long TradingPrice { get; set; }
    }

    /// <summary>
    /// 分K歷史報價
    /// </summary>
    public class MinKData
    {
        public int Date { get; set; }
        public int Time { get; set; }
        public long Close { get; set; }
    }

    /// <summary>
    /// 秒歷史 Greeks
    /// </summary>
    public class SecGreeksData
    {
        public int Date { get; set; }
        public int Time { get; set; }
        public double Volatility { get; set; }
        public string CallD { get; set; }
        public string PutD { get; set; }
        public string VolatilityString { get; set; }
        public string CSkewString { get; set; }
        public string PSkewString { get; set; }
    }

    /// <summary>
    /// 分歷史 Greeks
    /// </summary>
    public class MinGreeksData
    {
        public int Date { get; set; }
        public int Time { get; set; }
        public double IV { get; set; }
        public string CallD { get; set; }
        public string PutD { get; set; }
        public string IVString { get; set; }
        public string CSkewString { get; set; }
        public string PSkewString { get; set; }
    }
}

namespace Puzzle.Predefine.Interfaces.Services.Quote
{
    /// <summary>
    /// 歷史資料通知：商品、起始時間、查詢序號、筆數、分段鍵
    /// </summary>
    public delegate void HistoryDataHandler(string strSymbol, int iStartTime, int iEndTime, int iItemCount, string strPiecewiseKey);

    public interface IQuoteService
    {
        event HistoryDataHandler On1SecData;
        event HistoryDataHandler OnMinKData;
        event HistoryDataHandler On1SecGreeksData;
        event HistoryDataHandler OnMinGreeksData;
        event Action<string, QuoteData> OnQuoteData;
        event Action<string, GreeksData> OnGreeksData;

        void SubSymbol(string strSymbol);
        void UnSubSymbol(string strSymbol);
        void SubGreeks(string strSymbol, string strGreeksName);
        void UnSubGreeks(string strSymbol, string strGreeksName);

        void Sub1Sec(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);
        void UnSub1Sec(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);
        void SubMinK(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);
        void UnSubMinK(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);
        void Sub1SecGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);
        void UnSub1SecGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);
        void SubMinGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);
        void UnSubMinGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey);

        SecData Get1SecData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey);
        MinKData GetMinKData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey);
        SecGreeksData Get1SecGreeksData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey);
        MinGreeksData GetMinGreeksData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey);

        void RemoveHistoryCache(HistoryType enumType, string strSymbol);
    }
}

namespace Puzzle.Services.Quote.SolaceIntegration
{
    /// <summary>
    /// 以行情資料檔回答的報價服務
    /// </summary>
    public class QuoteService : IQuoteService
    {
        private const decimal TCORE_PRICE = 10000000000m;
        private readonly string m_strDataPath;
        private long m_lFilePosition = 0;
        private readonly List<string[]> m_arrRow = new List<string[]>();
        private readonly HashSet<string> m_arrSubscribed = new HashSet<string>();
        private readonly HashSet<string> m_arrPendingHistory = new HashSet<string>();
        private readonly Dictionary<string, List<List<string[]>>> m_mapHistoryCache = new Dictionary<string, List<List<string[]>>>();

        public event HistoryDataHandler On1SecData;
        public event HistoryDataHandler OnMinKData;
        public event HistoryDataHandler On1SecGreeksData;
        public event HistoryDataHandler OnMinGreeksData;
        public event Action<string, QuoteData> OnQuoteData;
        public event Action<string, GreeksData> OnGreeksData;

        public QuoteService(string strDataPath)
        {
            m_strDataPath = strDataPath;
            ReadNewRows();
            Thread objThread = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(1000);
                    foreach (string[] arrRow in ReadNewRows())
                        Publish(arrRow);
                }
            });
            objThread.IsBackground = true;
            objThread.Start();
        }

        #region 即時行情

        public void SubSymbol(string strSymbol) => SetSubscribed("Q," + strSymbol, true);
        public void UnSubSymbol(string strSymbol) => SetSubscribed("Q," + strSymbol, false);
        public void SubGreeks(string strSymbol, string strGreeksName) => SetSubscribed("G," + strSymbol, true);
        public void UnSubGreeks(string strSymbol, string strGreeksName) => SetSubscribed("G," + strSymbol, false);

        private void SetSubscribed(string strKey, bool bIsSubscribed)
        {
            lock (m_arrSubscribed)
            {
                if (bIsSubscribed)
                    m_arrSubscribed.Add(strKey);
                else
                    m_arrSubscribed.Remove(strKey);
            }
        }

        /// <summary>
        /// 把新到的一列送給訂閱者
        /// </summary>
        private void Publish(string[] arrRow)
        {
            lock (m_arrSubscribed)
            {
                if (!m_arrSubscribed.Contains(arrRow[0] + "," + arrRow[1]))
                    return;
            }

            if (arrRow[0] == "Q")
            {
                QuoteData objData = new QuoteData(arrRow[1], SymbolType.S) { TradeDate = int.Parse(arrRow[2]), FilledTime = int.Parse(arrRow[3]), TradingPrice = ParsePrice(arrRow[4]) };
                OnQuoteData?.Invoke(arrRow[1], objData);
            }
            else
            {
                GreeksData objData = new GreeksData(arrRow[1])
                {
                    TradingDay = int.Parse(arrRow[2]),
                    TradingHours = int.Parse(arrRow[3]),
                    Volatility = ParseDouble(arrRow[4]),
                    VolatilityString = arrRow[4],
                    CSkewString = arrRow[5],
                    PSkewString = arrRow[6],
                    CallD = arrRow[7],
                    PutD = arrRow[8],
                };
                OnGreeksData?.Invoke(arrRow[1], objData);
            }
        }

        #endregion

        #region 歷史行情

        public void Sub1Sec(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => SubHistory(HistoryType.Second_K_Line, strSymbol, iStartTime, iEndTime, strPiecewiseKey);
        public void UnSub1Sec(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => UnSubHistory(HistoryType.Second_K_Line, strSymbol, iEndTime, strPiecewiseKey);
        public void SubMinK(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => SubHistory(HistoryType.K_Line, strSymbol, iStartTime, iEndTime, strPiecewiseKey);
        public void UnSubMinK(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => UnSubHistory(HistoryType.K_Line, strSymbol, iEndTime, strPiecewiseKey);
        public void Sub1SecGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => SubHistory(HistoryType.Sec_Implieka, strSymbol, iStartTime, iEndTime, strPiecewiseKey);
        public void UnSub1SecGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => UnSubHistory(HistoryType.Sec_Implieka, strSymbol, iEndTime, strPiecewiseKey);
        public void SubMinGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => SubHistory(HistoryType.Min_Implieka, strSymbol, iStartTime, iEndTime, strPiecewiseKey);
        public void UnSubMinGreeks(string strSymbol, int iStartTime, int iEndTime, string strPiecewiseKey) => UnSubHistory(HistoryType.Min_Implieka, strSymbol, iEndTime, strPiecewiseKey);

        public SecData Get1SecData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey)
        {
            string[] arrRow = GetHistoryRow(HistoryType.Second_K_Line, strSymbol, iEndTime, iIndex);
            return arrRow == null ? null : new SecData() { Date = int.Parse(arrRow[2]), FilledTime = int.Parse(arrRow[3]), TradingPrice = ParsePrice(arrRow[4]) };
        }

        public MinKData GetMinKData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey)
        {
            string[] arrRow = GetHistoryRow(HistoryType.K_Line, strSymbol, iEndTime, iIndex);
            return arrRow == null ? null : new MinKData() { Date = int.Parse(arrRow[2]), Time = int.Parse(arrRow[3]), Close = ParsePrice(arrRow[4]) };
        }

        public SecGreeksData Get1SecGreeksData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey)
        {
            string[] arrRow = GetHistoryRow(HistoryType.Sec_Implieka, strSymbol, iEndTime, iIndex);
            return arrRow == null ? null : new SecGreeksData()
            {
                Date = int.Parse(arrRow[2]),
                Time = int.Parse(arrRow[3]),
                Volatility = ParseDouble(arrRow[4]),
                VolatilityString = arrRow[4],
                CSkewString = arrRow[5],
                PSkewString = arrRow[6],
                CallD = arrRow[7],
                PutD = arrRow[8],
            };
        }

        public MinGreeksData GetMinGreeksData(string strSymbol, int iStartTime, int iEndTime, int iIndex, string strPiecewiseKey)
        {
            string[] arrRow = GetHistoryRow(HistoryType.Min_Implieka, strSymbol, iEndTime, iIndex);
            return arrRow == null ? null : new MinGreeksData()
            {
                Date = int.Parse(arrRow[2]),
                Time = int.Parse(arrRow[3]),
                IV = ParseDouble(arrRow[4]),
                IVString = arrRow[4],
                CSkewString = arrRow[5],
                PSkewString = arrRow[6],
                CallD = arrRow[7],
                PutD = arrRow[8],
            };
        }

        public void RemoveHistoryCache(HistoryType enumType, string strSymbol)
        {
            lock (m_mapHistoryCache)
            {
                m_mapHistoryCache.Remove(enumType + "," + strSymbol);
            }
        }

        /// <summary>
        /// 受理歷史查詢，於背景回報該頁筆數（回傳查詢序號作為 iEndTime）
        /// </summary>
        private void SubHistory(HistoryType enumType, string strSymbol, int iStartTime, int iQryIndex, string strPiecewiseKey)
        {
            string strRequest = $"{enumType},{strSymbol},{iQryIndex},{strPiecewiseKey}";
            lock (m_arrPendingHistory)
            {
                m_arrPendingHistory.Add(strRequest);
            }

            Task.Run(() =>
            {
                List<List<string[]>> arrPage = GetHistoryPages(enumType, strSymbol);
                int iItemCount = iQryIndex < arrPage.Count ? arrPage[iQryIndex].Count : 0;
                lock (m_arrPendingHistory)
                {
                    if (!m_arrPendingHistory.Remove(strRequest))
                        return;
                }

                switch (enumType)
                {
                    case HistoryType.Second_K_Line:
                        On1SecData?.Invoke(strSymbol, iStartTime, iQryIndex, iItemCount, strPiecewiseKey);
                        break;
                    case HistoryType.K_Line:
                        OnMinKData?.Invoke(strSymbol, iStartTime, iQryIndex, iItemCount, strPiecewiseKey);
                        break;
                    case HistoryType.Sec_Implieka:
                        On1SecGreeksData?.Invoke(strSymbol, iStartTime, iQryIndex, iItemCount, strPiecewiseKey);
                        break;
                    case HistoryType.Min_Implieka:
                        OnMinGreeksData?.Invoke(strSymbol, iStartTime, iQryIndex, iItemCount, strPiecewiseKey);
                        break;
                }
            });
        }

        private void UnSubHistory(HistoryType enumType, string strSymbol, int iQryIndex, string strPiecewiseKey)
        {
            lock (m_arrPendingHistory)
            {
                m_arrPendingHistory.Remove($"{enumType},{strSymbol},{iQryIndex},{strPiecewiseKey}");
            }
        }

        private string[] GetHistoryRow(HistoryType enumType, string strSymbol, int iQryIndex, int iIndex)
        {
            List<List<string[]>> arrPage = GetHistoryPages(enumType, strSymbol);
            if (iQryIndex < 0 || iQryIndex >= arrPage.Count || iIndex < 0 || iIndex >= arrPage[iQryIndex].Count)
                return null;
            return arrPage[iQryIndex][iIndex];
        }

        /// <summary>
        /// 依資料檔整理歷史：秒取每秒最後一筆、分取每分鐘（進位到整分）最後一筆，再依日期由新到舊分頁
        /// </summary>
        private List<List<string[]>> GetHistoryPages(HistoryType enumType, string strSymbol)
        {
            string strCacheKey = enumType + "," + strSymbol;
            lock (m_mapHistoryCache)
            {
                if (m_mapHistoryCache.ContainsKey(strCacheKey))
                    return m_mapHistoryCache[strCacheKey];

                string strKind = (enumType == HistoryType.K_Line || enumType == HistoryType.Second_K_Line) ? "Q" : "G";
                bool bIsMinute = enumType == HistoryType.K_Line || enumType == HistoryType.Min_Implieka;
                SortedDictionary<DateTime, string[]> mapBar = new SortedDictionary<DateTime, string[]>();
                lock (m_arrRow)
                {
                    foreach (string[] arrRow in m_arrRow.Where(arr => arr[0] == strKind && arr[1] == strSymbol))
                    {
                        DateTime daTime = DateTime.ParseExact(arrRow[2] + arrRow[3].PadLeft(6, '0'), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                        if (bIsMinute && daTime.Second != 0)
                            daTime = daTime.AddSeconds(-daTime.Second).AddMinutes(1);
                        string[] arrBar = (string[])arrRow.Clone();
                        arrBar[2] = daTime.ToString("yyyyMMdd");
                        arrBar[3] = daTime.ToString("HHmmss");
                        mapBar[daTime] = arrBar;
                    }
                }

                List<List<string[]>> arrPage = mapBar.GroupBy(obj => obj.Key.Date).OrderByDescending(obj => obj.Key).Select(obj => obj.Select(objPair => objPair.Value).ToList()).ToList();
                m_mapHistoryCache[strCacheKey] = arrPage;
                return arrPage;
            }
        }

        #endregion

        /// <summary>
        /// 讀取資料檔新增的完整列
        /// </summary>
        private List<string[]> ReadNewRows()
        {
            List<string[]> arrNewRow = new List<string[]>();
            using (FileStream objStream = new FileStream(m_strDataPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                objStream.Seek(m_lFilePosition, SeekOrigin.Begin);
                byte[] arrBuffer = new byte[objStream.Length - m_lFilePosition];
                objStream.Read(arrBuffer, 0, arrBuffer.Length);
                int iLastNewLine = Array.LastIndexOf(arrBuffer, (byte)'\n');
                if (iLastNewLine < 0)
                    return arrNewRow;
                m_lFilePosition += iLastNewLine + 1;

                foreach (string strLine in Encoding.UTF8.GetString(arrBuffer, 0, iLastNewLine).Split('\n'))
                {
                    string[] arrRow = strLine.Trim().Split(',');
                    if ((arrRow[0] == "Q" && arrRow.Length >= 5) || (arrRow[0] == "G" && arrRow.Length >= 9))
                        arrNewRow.Add(arrRow);
                }
            }

            lock (m_arrRow)
            {
                m_arrRow.AddRange(arrNewRow);
            }
            return arrNewRow;
        }

        private static long ParsePrice(string strValue)
        {
            return strValue == "-" ? long.MinValue : (long)(decimal.Parse(strValue, CultureInfo.InvariantCulture) * TCORE_PRICE);
        }

        private static double ParseDouble(string strValue)
        {
            return strValue == "-" ? double.NaN : double.Parse(strValue, CultureInfo.InvariantCulture);
        }
    }
}
