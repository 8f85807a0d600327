/*
 * Runs the board in a bare WPF window. Main registers quote, Greeks, language, global-setting and
 * event-platform services in a container and lets the module copy them into its static fields. It
 * then loads each option line of the instrument table into one TXO class-info object. Open builds
 * a view model from a setting JSON and publishes the month list. Closing the window saves the
 * current setting to Setting.json.
 */
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces;
using Puzzle.Predefine.Interfaces.Culture;
using Puzzle.Predefine.Interfaces.Services;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Services.Quote.SolaceIntegration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using VolatilityTrend2Lite.ViewModels;
using VolatilityTrend2Lite.Views;

namespace VolatilityTrend2Lite.Example
{
    /// <summary>
    /// 扮演主程式：提供服務、開啟看板、選擇月份、回應重新整理，關閉時保存設定並釋放
    /// 用法：VolatilityTrend2Lite.Example.exe [圖表種類，預設 IV；不帶參數時若有保存的設定則沿用]
    /// </summary>
    static class Program
    {
        private static EventPlatformFactory m_objEventPlatformFactory = new EventPlatformFactory();
        private static VolatilityTrend2LiteView m_objView;
        private static VolatilityTrend2LiteViewModel m_objViewModel;
        private static ClassTypeInfo m_objClassTypeInfo = new ClassTypeInfo() { Code = "TXO" };
        /// <summary>
        /// Incremented by each Open, so the first board uses key 1 and every rebuild gets event
        /// names that no earlier view model subscribed to.
        /// </summary>
        private static int m_iUniKey = 0;

        [STAThread]
        static void Main(string[] arrArgs)
        {
            string strDir = AppDomain.CurrentDomain.BaseDirectory;
            string strSettingPath = Path.Combine(strDir, "Setting.json");
            Application objApp = new Application();
            Container objContainer = new Container();
            objContainer.RegisterInstance<IQuoteService>(new QuoteService(Path.Combine(strDir, "MarketData.csv")));
            objContainer.RegisterInstance<IGreeksService>(new GreeksService());
            objContainer.RegisterInstance<ILanguageSupport>(new LanguageSupport(Path.Combine(strDir, "Language", "VolatilityTrend2Lite.ini")));
            objContainer.RegisterInstance<IGobalSetting>(new GobalSetting());
            objContainer.RegisterInstance<IEventPlatformFactory>(m_objEventPlatformFactory);
            VolatilityTrend2LiteModule objModule = new VolatilityTrend2LiteModule();
            objModule.RegisterTypes(objContainer);
            // RegisterTypes does nothing; OnInitialized resolves all five services registered
            // above, so each must be registered before this call.
            objModule.OnInitialized(objContainer);

            // 商品表中的選擇權
            foreach (string strLine in File.ReadLines(TCoreAPI.Util.InstrumentTablePath).Where(str => str.StartsWith("[TC.O.")))
            {
                // Index 4 is the month, 5 the call/put letter (anything but C counts as a put) and
                // 6 the strike; a line with fewer than seven dot-separated parts throws here.
                string[] arrPart = strLine.Trim('[', ']').Split('.');
                m_objClassTypeInfo.SymbolInfoHashSet.Add(new OptionSymbolInfo()
                {
                    Symbol = strLine.Trim('[', ']'),
                    Month = arrPart[4],
                    CallPutType = arrPart[5] == "C" ? CallPutTypeEnum.Call : CallPutTypeEnum.Put,
                    Strike = arrPart[6],
                });
            }

            m_objView = new VolatilityTrend2LiteView();
            Window objWindow = new Window() { Title = "VolatilityTrend2Lite", Content = m_objView, Width = 1000, Height = 600 };
            // Reads m_objViewModel at close time, so the setting saved is that of the latest
            // rebuilt board; a null setting leaves any earlier file as it was.
            objWindow.Closed += (s, e) =>
            {
                JObject objSetting = m_objViewModel.GetSetting();
                if (objSetting != null)
                    File.WriteAllText(strSettingPath, objSetting.ToString());
                m_objViewModel.Dispose();
            };
            // A command-line argument wins over the saved file: only the first argument is used,
            // as the Chart value, and with no argument and no file the chart is IV.
            if (arrArgs.Length == 0 && File.Exists(strSettingPath))
                Open(JObject.Parse(File.ReadAllText(strSettingPath)));
            else
                Open(new JObject() { ["Chart"] = arrArgs.Length > 0 ? arrArgs[0] : "IV" });
            objApp.Run(objWindow);
        }

        /// <summary>
        /// 依設定建立看板，並發佈選擇的月份
        /// </summary>
        private static void Open(JObject objSetting)
        {
            m_objViewModel?.Dispose();
            m_iUniKey++;
            m_objViewModel = new VolatilityTrend2LiteViewModel();
            m_objViewModel.InitalThemeColorMenu();
            m_objViewModel.SetSetting(objSetting, m_objClassTypeInfo, m_iUniKey);
            m_objView.DataContext = m_objViewModel;

            // Dispatcher.Invoke runs the rebuild on the UI thread whichever thread raises the
            // refresh; Open then disposes this view model and subscribes again under the next key.
            m_objEventPlatformFactory.FetchEventPlatform($"VolatilityTrend2Lite.RefreshChartData-{m_iUniKey}")
                .Subscribe(obj => Application.Current.Dispatcher.Invoke(() => Open(m_objViewModel.GetSetting())));
            // Drops the first two characters of each month, so a six-character month gives four;
            // an empty symbol table publishes an empty list.
            List<string> arrMonth = m_objClassTypeInfo.SymbolInfoHashSet.Cast<OptionSymbolInfo>().Select(obj => obj.Month.Substring(2)).Distinct().ToList();
            m_objEventPlatformFactory.FetchEventPlatform($"VolatilityTrend2Lite.SelectionChanged-{m_objClassTypeInfo.Code}-{m_iUniKey}").Publish(arrMonth);
        }
    }
}
