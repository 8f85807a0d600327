// 替代品（stand-in）：Puzzle 主程式 SDK（載入本外掛的主程式，無法取得）的介面、資料類別，
// 與讓外掛可以執行的簡易服務實作。報價服務另見 QuoteService.cs。
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Puzzle.Predefine.Enum;

namespace Puzzle.Predefine.Command
{
    public class RelayCommand : ICommand
    {
        private readonly Action m_funExecute;

        public RelayCommand(Action funExecute)
        {
            m_funExecute = funExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object objParameter)
        {
            return true;
        }

        public void Execute(object objParameter)
        {
            m_funExecute();
        }
    }
}

namespace Puzzle.Predefine.Enum
{
    public enum QuoteTypeEnum
    {
        TCore,
    }

    public enum CallPutTypeEnum
    {
        Call,
        Put,
    }

    public enum SymbolType
    {
        S,
    }
}

namespace Puzzle.Predefine.Enum.Services.Quote
{
    public enum HistoryType
    {
        K_Line,
        Second_K_Line,
        Min_Implieka,
        Sec_Implieka,
    }
}

namespace Puzzle.Predefine.Domains
{
    /// <summary>
    /// 商品類別（選擇權類別與其商品）
    /// </summary>
    public class ClassTypeInfo
    {
        public string Code { get; set; }
        public HashSet<SettlementSymbolInfo> SymbolInfoHashSet { get; set; } = new HashSet<SettlementSymbolInfo>();
    }

    public class SettlementSymbolInfo
    {
        public string Symbol { get; set; }
    }

    public class OptionSymbolInfo : SettlementSymbolInfo
    {
        public string Month { get; set; }
        public CallPutTypeEnum CallPutType { get; set; }
        public string Strike { get; set; }
    }
}

namespace Puzzle.Predefine.Interfaces.Culture
{
    public interface ILanguageSupport
    {
        string GetString(string strKey);
    }

    /// <summary>
    /// 自外掛的語系檔（INI，[Language] 區段）讀取文字，找不到時回傳鍵值
    /// </summary>
    public class LanguageSupport : ILanguageSupport
    {
        private readonly string m_strPath;

        public LanguageSupport(string strPath)
        {
            m_strPath = strPath;
        }

        public string GetString(string strKey)
        {
            return TCoreAPI.Util.ReadString("Language", strKey, strKey, m_strPath, "utf-8", 1024);
        }
    }
}

namespace Puzzle.Predefine.Interfaces.Services
{
    public interface IGobalSetting
    {
        QuoteTypeEnum QuoteType { get; }
        string GetServerDate();
        string GetServerTime();
        string GetWidgetPermission(string strName);
    }

    /// <summary>
    /// 全域設定：伺服器時間取本機時間；看板權限一律未開通（"0"）
    /// </summary>
    public class GobalSetting : IGobalSetting
    {
        public QuoteTypeEnum QuoteType => QuoteTypeEnum.TCore;

        public string GetServerDate()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }

        public string GetServerTime()
        {
            return DateTime.Now.ToString("HH:mm:ss");
        }

        public string GetWidgetPermission(string strName)
        {
            return "0";
        }
    }
}

namespace Puzzle.Predefine.Interfaces
{
    public class SpreadSetting
    {
        public string Symbol { get; set; }
        public string SymbolName { get; set; }
        public string SymbolA { get; set; }
        public string SymbolB { get; set; }
        public string SymbolC { get; set; }
        public string Formula { get; set; }
    }

    public interface IGreeksService
    {
        void EditSpread(SpreadSetting objSetting);
    }

    /// <summary>
    /// 價差商品設定：保存設定；價差行情由報價服務的資料檔提供
    /// </summary>
    public class GreeksService : IGreeksService
    {
        private readonly Dictionary<string, SpreadSetting> m_mapSpreadSetting = new Dictionary<string, SpreadSetting>();

        public void EditSpread(SpreadSetting objSetting)
        {
            lock (m_mapSpreadSetting)
            {
                m_mapSpreadSetting[objSetting.Symbol] = objSetting;
            }
        }
    }
}

namespace Puzzle.Interfaces.Infrastructure
{
    public interface IEventPlatform
    {
        void Subscribe(Action<object> funHandler);
        void Publish(object objData = null);
    }

    public interface IEventPlatformFactory
    {
        IEventPlatform FetchEventPlatform(string strName);
    }

    /// <summary>
    /// 程序內事件平台：同名取得同一平台，發佈時在背景執行緒通知
    /// </summary>
    public class EventPlatformFactory : IEventPlatformFactory
    {
        private readonly Dictionary<string, IEventPlatform> m_mapPlatform = new Dictionary<string, IEventPlatform>();

        public IEventPlatform FetchEventPlatform(string strName)
        {
            lock (m_mapPlatform)
            {
                if (!m_mapPlatform.ContainsKey(strName))
                    m_mapPlatform[strName] = new EventPlatform();
                return m_mapPlatform[strName];
            }
        }

        private class EventPlatform : IEventPlatform
        {
            private readonly List<Action<object>> m_arrHandler = new List<Action<object>>();

            public void Subscribe(Action<object> funHandler)
            {
                lock (m_arrHandler)
                {
                    m_arrHandler.Add(funHandler);
                }
            }

            public void Publish(object objData = null)
            {
                lock (m_arrHandler)
                {
                    foreach (Action<object> funHandler in m_arrHandler)
                        Task.Run(() => funHandler(objData));
                }
            }
        }
    }
}
