/*
 * Drives one volatility-trend chart widget: it builds one of the seven chart kinds handled below
 * for an instrument class, works out the trading sessions that bound plotted times, and feeds the
 * chart with history and live quote and Greeks data from the quote service. History callbacks
 * convert and filter points and add them to the chart directly. Live callbacks only copy incoming
 * data into one of three queues, and three long-running loops drain those queues, so chart updates
 * happen off the service's callback thread. Initial, normally reached through SetSetting, must run
 * first: it builds the chart, attaches the quote handlers and subscribes OnMonthUpdated, which
 * then creates one line per selected month and restores the saved view settings. Range changes
 * from the view, the live loops and the fixed-day choices all pass through UpdateVisibleRange and
 * AdjustSciChartVisibleRange, and Dispose stops the loops and detaches the six quote handlers that
 * Initial attaches.
 */
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using Puzzle.Predefine.Command;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces.Culture;
using Puzzle.Predefine.Interfaces.Services;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Services.Quote;
using Puzzle.Services.Quote.SolaceIntegration;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TCoreAPI;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Charts;
using VolatilityTrend2Lite.Providers;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.Views;
using System.Windows.Threading;
using System.Windows.Controls;

namespace VolatilityTrend2Lite.ViewModels
{
    public class VolatilityTrend2LiteViewModel : BindableBase
    {
        #region ====CollectionChanged or PropertyChanged====

        /// <summary>
        /// 自訂圖表設定
        /// </summary>
        private ChartSettingViewModel m_objChartSetting = null;

        /// <summary>
        /// 圖表
        /// </summary>
        private CalculateUnderlyingChart m_objCalculateUnderlyingChart = null;
        /// <summary>
        /// Only the field matching the chart kind chosen in Initial is ever created, and it is also
        /// assigned to TechnicalChart. OnMonthUpdated calls CreateLine through this typed reference
        /// because each chart kind takes different symbol arguments.
        /// </summary>
        private UnderlyingChart m_objUnderlyingChart = null;
        private IVChart m_objIVChart = null;
        private CPSkewChart m_objCPSkewChart = null;
        private SpreadChart m_objSpreadChart = null;
        private ATMSTDChart m_objATMSTDChart = null;
        private ATMSTDTVChart m_objATMSTDTVChart = null;

        #endregion ====CollectionChanged or PropertyChanged====

        #region ====Field====

        /// <summary>
        /// 主題色選單
        /// </summary>
        public ObservableCollection<ThemeColorMenuViewModel> ThemeColorMenu
        {
            get
            {
                return m_objModel.ThemeColorMenu;
            }
            set
            {
                if (m_objModel.ThemeColorMenu == value) return;
                m_objModel.ThemeColorMenu = value;

                RaisePropertyChanged(nameof(ThemeColorMenu));
            }
        }

        /// <summary>
        /// 圖表
        /// </summary>
        public TechnicalChartViewModel TechnicalChart
        {
            get
            {
                return m_objModel.TechnicalChart;
            }
            set
            {
                if (m_objModel.TechnicalChart == value) return;
                m_objModel.TechnicalChart = value;

                RaisePropertyChanged(nameof(TechnicalChart));
            }
        }

        /// <summary>
        /// XAxis標題產生器
        /// </summary>
        public XAxisLabelProvider XAxisLabelProvider
        {
            get
            {
                return m_objModel.XAxisLabelProvider;
            }
            set
            {
                if (m_objModel.XAxisLabelProvider == value) return;
                m_objModel.XAxisLabelProvider = value;

                RaisePropertyChanged(nameof(XAxisLabelProvider));
            }
        }

        /// <summary>
        /// 目前視窗範圍
        /// </summary>
        public IRange VisibleRange
        {
            get
            {
                // A fresh IndexRange is built from the model on every read. The view therefore
                // never holds the model's own range object, which AutoMoveVisibleRange and
                // OnMonthUpdated use as a lock.
                return RangeFactory.NewRange(typeof(IndexRange), m_objModel.VisibleRange.Min, m_objModel.VisibleRange.Max);
            }
            set
            {
                // There is no equality check, so every assignment, including those made by
                // UpdateVisibleRange, goes through OnVisibleRange. That method either cancels a
                // fixed-day window during mouse interaction or clamps the range in
                // AdjustSciChartVisibleRange. The incoming Min and Max are truncated to int first.
                OnVisibleRange((int)value.Min, (int)value.Max);
                RaisePropertyChanged(nameof(VisibleRange));
            }
        }

        /// <summary>
        /// 圖表是否顯示垂直懸停線
        /// </summary>
        public bool ChartVerticalLineVisible
        {
            get
            {
                return m_objModel.ChartVerticalLineVisible;
            }
            set
            {
                if (m_objModel.ChartVerticalLineVisible == value) return;
                m_objModel.ChartVerticalLineVisible = value;

                RaisePropertyChanged(nameof(ChartVerticalLineVisible));
            }
        }

        /// <summary>
        /// 圖表是否顯示水平懸停線
        /// </summary>
        public bool ChartHorizontalLineVisible
        {
            get
            {
                return m_objModel.ChartHorizontalLineVisible;
            }
            set
            {
                if (m_objModel.ChartHorizontalLineVisible == value) return;
                m_objModel.ChartHorizontalLineVisible = value;

                RaisePropertyChanged(nameof(ChartHorizontalLineVisible));
            }
        }

        /// <summary>
        /// 圖表十字線是否顯示
        /// </summary>
        public bool ChartCrossLineVisible
        {
            get
            {
                return m_objModel.ChartCrossLineVisible;
            }
            set
            {
                if (m_objModel.ChartCrossLineVisible == value) return;
                m_objModel.ChartCrossLineVisible = value;

                RaisePropertyChanged(nameof(ChartCrossLineVisible));
            }
        }

        /// <summary>
        /// 是否顯示 5 日設定
        /// </summary>
        public bool IsShowFiveDay
        {
            get
            {
                return m_objModel.IsShowFiveDay;
            }
            set
            {
                if (m_objModel.IsShowFiveDay == value) return;
                m_objModel.IsShowFiveDay = value;

                RaisePropertyChanged(nameof(IsShowFiveDay));
            }
        }

        /// <summary>
        /// 是否顯示 30 日設定
        /// </summary>
        public bool IsShowThirtyDay
        {
            get
            {
                return m_objModel.IsShowThirtyDay;
            }
            set
            {
                if (m_objModel.IsShowThirtyDay == value) return;
                m_objModel.IsShowThirtyDay = value;

                RaisePropertyChanged(nameof(IsShowThirtyDay));
            }
        }

        /// <summary>
        /// 是否顯示秒級單位
        /// </summary>
        public bool IsShowSecInterval
        {
            get
            {
                return m_objModel.IsShowSecInterval;
            }
            set
            {
                if (m_objModel.IsShowSecInterval == value) return;
                m_objModel.IsShowSecInterval = value;

                RaisePropertyChanged(nameof(IsShowSecInterval));
            }
        }

        /// <summary>
        /// 是否顯示最後一個點的按鈕
        /// </summary>
        public bool IsShowGoToLastPoint
        {
            get
            {
                return m_objModel.IsShowGoToLastPoint;
            }
            set
            {
                if (m_objModel.IsShowGoToLastPoint == value) return;
                m_objModel.IsShowGoToLastPoint = value;

                RaisePropertyChanged(nameof(IsShowGoToLastPoint));
            }
        }

        /// <summary>
        /// 是否顯示匯出按鈕
        /// </summary>
        public bool IsShowOutputMenu
        {
            get
            {
                return m_objModel.IsShowOutputMenu;
            }
            set
            {
                if (m_objModel.IsShowOutputMenu == value) return;

                // Only true is ever stored, so once export is permitted it stays on. Assigning
                // false leaves the model unchanged but still raises the notification, which means
                // the constructor's assignment of false never changes the model.
                if (value) m_objModel.IsShowOutputMenu = value;
                RaisePropertyChanged(nameof(IsShowOutputMenu));
            }
        }

        /// <summary>
        /// 是否鎖住UI
        /// </summary>
        public bool IsLockScreen
        {
            get
            {
                return m_objModel.IsLockScreen;
            }
            set
            {
                if (m_objModel.IsLockScreen == value) return;
                m_objModel.IsLockScreen = value;

                RaisePropertyChanged(nameof(IsLockScreen));
            }
        }

        /// <summary>
        /// 是否匯出資料中
        /// </summary>
        public bool IsExporting
        {
            get
            {
                return m_objModel.IsExporting;
            }
            set
            {
                if (m_objModel.IsExporting == value) return;
                m_objModel.IsExporting = value;

                RaisePropertyChanged(nameof(IsExporting));
            }
        }

        /// <summary>
        /// 資料期間
        /// </summary>
        public int Interval
        {
            get
            {
                return m_objModel.Interval;
            }
            set
            {
                // Interval and IntervalType store and notify without an equality check. Neither
                // re-buckets the chart on its own; that is left to UpdateChartInterval.
                m_objModel.Interval = value;

                RaisePropertyChanged(nameof(Interval));
            }
        }

        /// <summary>
        /// 資料間隔單位
        /// </summary>
        public IntervalType IntervalType
        {
            get
            {
                return m_objModel.IntervalType;
            }
            set
            {
                m_objModel.IntervalType = value;

                RaisePropertyChanged(nameof(IntervalType));
            }
        }

        /// <summary>
        /// 固定天數，指示尺單位
        /// </summary>
        public TimeAmount TimeAmount
        {
            get
            {
                return m_objModel.TimeAmount;
            }
            set
            {
                if (m_objModel.TimeAmount == value) return;
                m_objModel.TimeAmount = value;
                // OnTimeAmount first reapplies the current range, so AdjustSciChartVisibleRange
                // recomputes the start from the chart's day index. The chart is then asked whether
                // the new visible start lacks data.
                OnTimeAmount();
                ProcessInsufficientData();

                RaisePropertyChanged(nameof(TimeAmount));
            }
        }

        /// <summary>
        /// 顯示模式
        /// </summary>
        public ChartMode Mode
        {
            get
            {
                return m_objModel.Mode;
            }
            set
            {
                if (m_objModel.Mode == value) return;
                m_objModel.Mode = value;
                // The model is updated before OnModeChanged runs because that method reads Mode
                // back when it pushes the mode to the chart on the UI thread.
                OnModeChanged();

                RaisePropertyChanged(nameof(Mode));
            }
        }

        /// <summary>
        /// 更新圖表資料的Command
        /// </summary>
        ICommand m_objRefreshChartDataCommand;
        /// <summary>
        /// The command is bound with a string parameter that OnRefreshChartData passes to
        /// bool.Parse, so the view must send text such as True or False. Any other text throws, and
        /// the exception is only logged.
        /// </summary>
        public ICommand RefreshChartDataCommand
        {
            get
            {
                return m_objRefreshChartDataCommand;
            }
        }

        /// <summary>
        /// 匯出圖表資料的Command
        /// </summary>
        RelayCommand m_objExportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                return m_objExportDataCommand;
            }
        }

        /// <summary>
        /// 圖表屬性切換的Command
        /// </summary>
        ICommand m_objGraphPropertyChangedCommand;
        public ICommand GraphPropertyChangedCommand
        {
            get
            {
                return m_objGraphPropertyChangedCommand;
            }
        }

        /// <summary>
        /// 顯示最後一點的Command
        /// </summary>
        RelayCommand m_objGoToLastPointCommand;
        public ICommand GoToLastPointCommand
        {
            get
            {
                return m_objGoToLastPointCommand;
            }
        }


        #region Chart Event
        /// <summary>
        /// ChartMouseMove的Command
        /// </summary>
        RelayCommand m_objChartMouseMoveCommand;
        public ICommand ChartMouseMoveCommand
        {
            get
            {
                return m_objChartMouseMoveCommand;
            }
        }

        /// <summary>
        /// ChartMouseLeave的Command
        /// </summary>
        RelayCommand m_objChartMouseLeaveCommand;
        public ICommand ChartMouseLeaveCommand
        {
            get
            {
                return m_objChartMouseLeaveCommand;
            }
        }

        /// <summary>
        /// ChartMouseDown 的Command
        /// </summary>
        RelayCommand m_objChartMouseDownCommand;
        public ICommand ChartMouseDownCommand
        {
            get
            {
                return m_objChartMouseDownCommand;
            }
        }

        /// <summary>
        /// ChartMouseUp 的Command
        /// </summary>
        RelayCommand m_objChartMouseUpCommand;
        public ICommand ChartMouseUpCommand
        {
            get
            {
                return m_objChartMouseUpCommand;
            }
        }
        #endregion

        /// <summary>
        /// 實作ICommand，主題色切換
        /// </summary>
        DelegateCommand<ThemeColorMenuViewModel> m_objThemeColorMenuClickCommand;

        #region Button On Chart Event
        /// <summary>
        /// 自訂圖表設定開啟按鈕
        /// </summary>
        RelayCommand m_objOpenChartSettingCommand;
        public ICommand OpenChartSettingCommand
        {
            get
            {
                return m_objOpenChartSettingCommand;
            }
        }
        #endregion

        #region ====Event====
        /// <summary>
        /// ShowLastPoint asks this event for the chart control's size to decide how many points
        /// fit. With no handler it assumes 300 by 300. With several handlers, only the last
        /// handler's return value is used.
        /// </summary>
        public event Func<Size> OnGetControllerSize;
        #endregion ====Event====
        #endregion ====Field====

        #region ====變數宣告====

        /// <summary>
        /// MinVisibleRange 最小顯示範圍
        /// </summary>
        private readonly int m_iMinVisibleRange = 30;

        /// <summary>
        /// 標的物類別名稱
        /// </summary>
        private string m_strVarietyNameCode = "";

        /// <summary>
        /// 標的現貨
        /// </summary>
        private string m_strUnderlyingSymbol = "";

        /// <summary>
        /// 圖表資料
        /// </summary>
        private VolatilityTrend2LiteModel m_objModel = new VolatilityTrend2LiteModel();

        /// <summary>
        /// 管理交易時間表
        /// </summary>
        private List<TradingTimeInfo> m_arrTradingTimeInfo = new List<TradingTimeInfo>();

        /// <summary>
        /// 看板設定（上次關掉的設定）
        /// </summary>
        private JObject m_objWidgetSetting = null;

        ///tcore報價服務
        private IQuoteService m_objQuoteService = VolatilityTrend2LiteModule.m_objQuoteService;

        /// <summary>
        /// 全域設定檔
        /// </summary>
        private IGobalSetting m_objIGobalSetting = VolatilityTrend2LiteModule.m_objIGobalSetting;

        /// <summary>
        /// I語系支援
        /// </summary>
        ILanguageSupport m_objLanguageSupport = VolatilityTrend2LiteModule.m_objLanguageSupport;

        /// <summary>
        /// 區分標的物用
        /// </summary>
        private int m_iUniKey = 0;
        /// <summary>
        /// Set on mouse-down and cleared on mouse-up or when the fixed-day window changes. Together
        /// with m_bIsMouseScrolling it tells OnVisibleRange that a range change comes from the
        /// user, and such a change cancels any fixed-day window instead of being applied.
        /// </summary>
        private bool m_bIsMouseDown = false;
        private bool m_bIsMouseScrolling = false;
        /// <summary>
        /// Set only by Dispose. The three queue loops test it while waiting and return at their
        /// next check, leaving anything still queued unprocessed.
        /// </summary>
        private bool m_bIsCloseThread = false;
        /// <summary>
        /// Holds the last month list received by OnMonthUpdated. OnIntervalChanged republishes it
        /// to reload history when the interval type changes. It stays null until the first month
        /// selection arrives.
        /// </summary>
        private List<string> m_arrMonthBak = null;

        /// <summary>
        /// Greeks資料佇列
        /// </summary>
        private Queue<GreeksData> m_quGreeksData = new Queue<GreeksData>();

        /// <summary>
        /// OnSpreadQuote fills this queue with spread-type quotes, and only ProcessSpreadQuote
        /// drains it. Enqueue and Dequeue both lock on the queue object itself.
        /// </summary>
        private Queue<QuoteData> m_quSpreadQuoteData = new Queue<QuoteData>();

        /// <summary>
        /// Holds quotes whose parsed symbol type is S or F. ProcessQuote consumes them for the two
        /// underlying chart kinds.
        /// </summary>
        private Queue<QuoteData> m_quQuoteData = new Queue<QuoteData>();

        /// <summary>
        /// Keys are a display month plus ".C" or ".P". Each value is an option symbol whose
        /// call-or-put and strike segment has been replaced by a call or put ATM marker, built in
        /// InitialMonthSymbol.
        /// </summary>
        private Dictionary<string, string> m_mapATMSymbol = new Dictionary<string, string>();

        /// <summary>
        /// The G, F and plain underlying maps are keyed by display month and filled together in
        /// InitialMonthSymbol. OnMonthUpdated looks up each selected month in them, so a month that
        /// the class info did not contain throws there.
        /// </summary>
        private Dictionary<string, string> m_mapUnderlyingG = new Dictionary<string, string>();

        private Dictionary<string, string> m_mapUnderlyingF = new Dictionary<string, string>();

        private Dictionary<string, string> m_mapUnderlying = new Dictionary<string, string>();

        /// <summary>
        /// The channel name includes both the variety code and the unique key, so only this widget
        /// instance hears its month selections. Initial subscribes OnMonthUpdated to it, and
        /// OnIntervalChanged republishes the stored months on it.
        /// </summary>
        private Puzzle.Interfaces.Infrastructure.IEventPlatform m_objSelectionChangedEventPlatform = null;
        /// <summary>
        /// The channel is named by the unique key alone. This class only publishes on it, from
        /// OnRefreshChartData and after the chart settings dialog is accepted.
        /// </summary>
        private Puzzle.Interfaces.Infrastructure.IEventPlatform m_objRefreshChartDataEventPlatform = null;
        #endregion ====變數宣告====

        #region ====基礎方法====
        /// <summary>
        /// 建構函式
        /// </summary>
        public VolatilityTrend2LiteViewModel()
        {
            //Init field
            this.ChartVerticalLineVisible = true;
            // Every flag is set through its property so that the model and the bindings agree. The
            // constructor then creates the settings view model and the commands, starts with a
            // 30-point window at a 1-minute interval and no fixed days, applies the permission
            // switches, and finally starts the queue loops.
            this.ChartHorizontalLineVisible = true;
            this.ChartCrossLineVisible = true;
            this.IsShowFiveDay = false;
            this.IsShowThirtyDay = false;
            this.IsShowSecInterval = false;
            this.m_bIsMouseDown = false;
            this.m_bIsMouseScrolling = false;
            this.IsShowGoToLastPoint = false;
            this.IsShowOutputMenu = false;
            this.IsLockScreen = false;
            this.IsExporting = false;

            this.m_objChartSetting = new ChartSettingViewModel();


            //Init Command
            this.m_objGraphPropertyChangedCommand = new DelegateCommand<string>(this.OnGraphPropertyChanged);
            this.m_objRefreshChartDataCommand = new DelegateCommand<string>(this.OnRefreshChartData);
            this.m_objThemeColorMenuClickCommand = new DelegateCommand<ThemeColorMenuViewModel>(this.OnThemeColorMenuClicked);
            this.m_objExportDataCommand = new RelayCommand(this.OnExportData);
            this.m_objGoToLastPointCommand = new RelayCommand(OnGoToLastPoint);
            this.m_objChartMouseMoveCommand = new RelayCommand(this.OnChartMouseMove);
            this.m_objChartMouseLeaveCommand = new RelayCommand(this.OnChartMouseLeave);
            this.m_objChartMouseDownCommand = new RelayCommand(this.OnChartMouseDown);
            this.m_objChartMouseUpCommand = new RelayCommand(this.OnChartMouseUp);
            //Button On Chart
            this.m_objOpenChartSettingCommand = new RelayCommand(this.OnOpenChartSetting);

            //Init Field
            m_objModel.VisibleRange = new IndexRange(0, m_iMinVisibleRange);
            // The model's range is set directly rather than through VisibleRange. That setter
            // would run AdjustSciChartVisibleRange, which needs TechnicalChart, and no chart
            // exists yet.
            this.XAxisLabelProvider = new XAxisLabelProvider();
            Interval = 1;
            IntervalType = IntervalType.Minute;
            TimeAmount = TimeAmount.None;
            // Permission values are compared with the text "1". Any other value leaves the seconds
            // interval and the export menu hidden.
            var strAllowSec = m_objIGobalSetting.GetWidgetPermission("VolatilityTrend2-AllowSec");
            var strAllowOutputData = m_objIGobalSetting.GetWidgetPermission("VolatilityTrend2-AllowOutputData");
            WriteLog(string.Format("[permission] AllowSec:{0}, AllowOutputData:{1}, QuoteType:{2}", strAllowSec, strAllowOutputData, m_objIGobalSetting.QuoteType));

            // The five-day and thirty-day windows are offered only with the TCore quote type.
            // UpdateChartInterval later limits the thirty-day option to minute intervals.
            if (m_objIGobalSetting.QuoteType == Puzzle.Predefine.Enum.QuoteTypeEnum.TCore)
            {
                IsShowFiveDay = true;
                IsShowThirtyDay = true;
            }
            if (strAllowSec == "1")
                IsShowSecInterval = true;
            if (strAllowOutputData == "1")
            {
                IsShowOutputMenu = true;
            }
            //註冊資料計算
            Task.Factory.StartNew(ProcessGreeksData, System.Threading.Tasks.TaskCreationOptions.LongRunning);
            // Each of the three long-running tasks waits on one queue until data arrives or
            // Dispose raises the close flag. The loops touch TechnicalChart only after dequeuing,
            // and the handlers that fill the queues are attached in Initial after the chart
            // exists, so the loops can start before any chart is built.
            Task.Factory.StartNew(ProcessSpreadQuote, System.Threading.Tasks.TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(ProcessQuote, System.Threading.Tasks.TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 初始化ThemeColorMenu，需要讀取多語言
        /// </summary>
        public void InitalThemeColorMenu()
        {
            // Rebuilds the menu with exactly two entries, Dark and then Light, which share one
            // click command. SetSetting relies on this order when it restores checked states at
            // index 0 and 1. Initial needs the menu filled before it can apply the saved theme.
            try
            {
                ThemeColorMenu = new ObservableCollection<ThemeColorMenuViewModel>();
                ThemeColorMenuViewModel objTheme = new ThemeColorMenuViewModel();

                objTheme.Header = VolatilityTrend2LiteModule.m_objLanguageSupport.GetString("VolatilityTrend2Lite.DarkColor");
                objTheme.ThemeColorType = ThemeColor.Dark;
                objTheme.ClickCommand = this.m_objThemeColorMenuClickCommand;
                ThemeColorMenu.Add(objTheme);

                objTheme = new ThemeColorMenuViewModel();
                objTheme.Header = VolatilityTrend2LiteModule.m_objLanguageSupport.GetString("VolatilityTrend2Lite.LightColor");
                objTheme.ThemeColorType = ThemeColor.Light;
                objTheme.ClickCommand = this.m_objThemeColorMenuClickCommand;
                ThemeColorMenu.Add(objTheme);
            }
            catch (Exception e)
            {
                WriteLog(string.Format($"{e}"), true, nameof(InitalThemeColorMenu));
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // The close flag is raised first so the queue loops exit on their next check. Then the
            // six quote handlers attached in Initial and the chart's setting handler are removed,
            // and the chart is disposed. Any failure is only logged.
            try
            {
                m_bIsCloseThread = true;
                m_objQuoteService.On1SecGreeksData -= OnHistoryGreeksBySec;
                m_objQuoteService.OnMinGreeksData -= OnHistoryGreeksByMin;
                m_objQuoteService.On1SecData -= OnHistoryQuoteBySec;
                m_objQuoteService.OnMinKData -= OnHistoryQuoteByMin;
                m_objQuoteService.OnGreeksData -= OnGreeksData;
                m_objQuoteService.OnQuoteData -= OnSpreadQuote;
                TechnicalChart.SettingChanged -= OnChartSettingChanged;
                TechnicalChart.Dispose();
            }
            catch (Exception e)
            {
                WriteLog(string.Format($"{e}"), true, nameof(Dispose));
            }
        }

        /// <summary>
        /// 取得spread報價檔位
        /// </summary>
        /// <param name="objInfo"></param>
        private int GetSpreadTickSize(ClassTypeInfo objInfo)
        {
            // Returns the number of decimal places to display, taken from the smaller of the tick
            // sizes of a symbol's F-underlying and its underlying. Every path inside the loop
            // returns, so only the first symbol in the set decides the result; an empty set or an
            // exception gives 0. For example, tick sizes 0.05 and 0.01 pick 0.01, whose text
            // splits into "0" and "01", giving 2.
            try
            {
                foreach (SettlementSymbolInfo objSymbol in objInfo.SymbolInfoHashSet)
                {
                    string strULUSymbol = VolatilityTrend2Lite.Utilities.GlobalFunction.GetUSymbol(TCoreAPI.Util.GetUnderlying_F(objSymbol.Symbol), TCoreAPI.Util.GetUnderlying(objSymbol.Symbol));
                    string strULSymbol = TCoreAPI.Util.GetUnderlying(objSymbol.Symbol);
                    string strTickSize;
                    decimal decF_TickSize;
                    // A tick size that fails to parse becomes 0. Zero is never larger than a valid
                    // tick size, so it wins the comparison below and yields 0 decimal places.
                    decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(strULUSymbol).TickSize, out decF_TickSize);
                    decimal decULTickSize;
                    decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(strULSymbol).TickSize, out decULTickSize);
                    //個別帶入兩者Ticksize後，取較小值作為圖表檔位
                    if (decF_TickSize >= decULTickSize)
                    {
                        strTickSize = decULTickSize.ToString();
                    }
                    else
                    {
                        strTickSize = decF_TickSize.ToString();
                    }

                    WriteLog($"Symbol:{objSymbol.Symbol}, TickSize:{decULTickSize}, F_TickSize:{decF_TickSize}");
                    if (strTickSize.Split('.').Length == 2)
                        return strTickSize.Split('.')[1].Length;
                    else if (strTickSize.Split('.').Length == 1)
                        return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(string.Format($"{e}"), true, nameof(GetSpreadTickSize));
            }

            return 0;
        }

        /// <summary>
        /// 初始化圖表
        /// </summary>
        /// <param name="enumChart"></param>
        /// <param name="objInfo"></param>
        /// <param name="iUniKey"></param>
        private void Initial(Chart enumChart, ClassTypeInfo objInfo, int iUniKey)
        {
            // Builds the chart for the requested kind and wires up its data sources, and the steps
            // must run in this order. Trading sessions are worked out before the chart is created
            // because every chart constructor takes them. The quote handlers are attached only
            // after the chart exists because every handler reads TechnicalChart.
            try
            {
                //設定主題色
                string strThemeColor = TCoreAPI.Util.ReadString("VolatilityTrend2", "ThemeColorType", "Dark", VolatilityTrend2Lite.Utilities.GlobalDefine.USER_SETTING_PATH, "utf-8", 1024);
                ThemeColor objThemeColor;
                if (!Enum.TryParse(strThemeColor, out objThemeColor))
                    objThemeColor = ThemeColor.Dark;

                // Mode is cleared before the chart is rebuilt. RestoreSetting applies the saved
                // mode later, once the month lines exist.
                Mode = ChartMode.None;
                m_strVarietyNameCode = objInfo.Code;
                m_iUniKey = iUniKey;

                WriteLog();

                // With no symbols, Initial stops here. No chart is built, no quote handlers are
                // attached and the month channel is never subscribed, so this instance never
                // receives month selections.
                if (objInfo.SymbolInfoHashSet.Count == 0)
                {
                    WriteLog("SymbolInfoHashSet is empty");
                    return;
                }

                // The first symbol in the set supplies the instrument whose tradable time defines
                // the exchange sessions in GetTradingTime.
                var objSettlementSymbolInfo = objInfo.SymbolInfoHashSet.ToList()[0] as Puzzle.Predefine.Domains.SettlementSymbolInfo;
                m_strUnderlyingSymbol = objSettlementSymbolInfo.Symbol;
                InitialMonthSymbol(objInfo);
                //交易時間
                m_arrTradingTimeInfo = GetTradingTime();
                // The settings dialog receives the exchange sessions before any custom times are
                // applied. GetCustomTradingTime then intersects the enabled custom ranges with
                // those sessions. A null result, meaning nothing enabled, no overlap or an error,
                // keeps the exchange sessions.
                m_objChartSetting.SetTimeRange(m_arrTradingTimeInfo);

                List<TradingTimeInfo> arrCustomTradingTime = GetCustomTradingTime();
                m_arrTradingTimeInfo = arrCustomTradingTime ?? m_arrTradingTimeInfo;
                // The chart object is created synchronously on the UI thread, so TechnicalChart is
                // already assigned when the subscriptions below run.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        int intDefaultPoint = GetSpreadTickSize(objInfo);

                        // Price-based charts use the decimal places derived from the tick size,
                        // while the ATM standard deviation, IV and skew charts are fixed at 2. The
                        // IV and skew charts are built as Greeks charts and receive Greeks data;
                        // the others receive quote data. An unknown kind returns from the lambda
                        // only and leaves TechnicalChart as it was.
                        switch (enumChart)
                        {
                            case Chart.CalculateUnderlying:
                                m_objCalculateUnderlyingChart = new CalculateUnderlyingChart(m_strVarietyNameCode, m_iUniKey, intDefaultPoint, m_arrTradingTimeInfo, ChartType.Normal, IntervalType);
                                TechnicalChart = m_objCalculateUnderlyingChart;
                                break;
                            case Chart.Underlying:
                                m_objUnderlyingChart = new UnderlyingChart(m_strVarietyNameCode, m_iUniKey, intDefaultPoint, m_arrTradingTimeInfo, ChartType.Normal, IntervalType);
                                TechnicalChart = m_objUnderlyingChart;
                                break;
                            case Chart.ATMSTD:
                                m_objATMSTDChart = new ATMSTDChart(m_strVarietyNameCode, m_iUniKey, 2, m_arrTradingTimeInfo, ChartType.Normal, IntervalType);
                                TechnicalChart = m_objATMSTDChart;
                                break;
                            case Chart.ATMSTDTV:
                                m_objATMSTDTVChart = new ATMSTDTVChart(m_strVarietyNameCode, m_iUniKey, 2, m_arrTradingTimeInfo, ChartType.Normal, IntervalType);
                                TechnicalChart = m_objATMSTDTVChart;
                                break;
                            case Chart.IV:
                                m_objIVChart = new IVChart(m_strVarietyNameCode, m_iUniKey, 2, m_arrTradingTimeInfo, ChartType.Greeks, IntervalType);
                                TechnicalChart = m_objIVChart;
                                break;
                            case Chart.CPSkew:
                                m_objCPSkewChart = new CPSkewChart(m_strVarietyNameCode, m_iUniKey, 2, m_arrTradingTimeInfo, ChartType.Greeks, IntervalType);
                                TechnicalChart = m_objCPSkewChart;
                                break;
                            case Chart.Spread:
                                m_objSpreadChart = new SpreadChart(m_strVarietyNameCode, m_iUniKey, intDefaultPoint, m_arrTradingTimeInfo, ChartType.Normal, IntervalType);
                                TechnicalChart = m_objSpreadChart;
                                break;
                            default:
                                return;
                        }
                        //啟動時如果無讀取到自定義交易時間加上直接點選看盤會對沒完成init的數值作計算，導致歸零，故在此暫存true至資料判斷完成才放開UI
                        IsLockScreen = true;
                        // Whenever the chart reports a change to its own settings, both theme
                        // entries are unchecked because the colours no longer match a preset.
                        TechnicalChart.SettingChanged += OnChartSettingChanged;
                    }
                    catch (Exception e)
                    {
                        WriteLog(string.Format($"{e}"), true, nameof(Initial));
                    }

                });
                m_objQuoteService.On1SecGreeksData += OnHistoryGreeksBySec;
                m_objQuoteService.OnMinGreeksData += OnHistoryGreeksByMin;
                m_objQuoteService.On1SecData += OnHistoryQuoteBySec;
                m_objQuoteService.OnMinKData += OnHistoryQuoteByMin;
                m_objQuoteService.OnGreeksData += OnGreeksData;
                m_objQuoteService.OnQuoteData += OnSpreadQuote;

                // Applies the theme saved in the user settings file by checking and clicking the
                // matching menu entry. The click recolours the chart and writes the choice back to
                // the file. A saved value that does not parse falls back to Dark.
                for (int i = 0; i < ThemeColorMenu.Count; i++)
                {
                    if (ThemeColorMenu[i].ThemeColorType == objThemeColor)
                    {
                        ThemeColorMenu[i].IsChecked = true;
                        ThemeColorMenu[i].Click();
                        break;
                    }
                }

                //註冊切換月份事件
                this.m_objSelectionChangedEventPlatform = VolatilityTrend2LiteModule.m_objEventPlatformFactory.FetchEventPlatform($"VolatilityTrend2Lite.SelectionChanged-{m_strVarietyNameCode}-{m_iUniKey}");
                this.m_objSelectionChangedEventPlatform.Subscribe(OnMonthUpdated);
                //註冊重新更新圖表
                this.m_objRefreshChartDataEventPlatform = VolatilityTrend2LiteModule.m_objEventPlatformFactory.FetchEventPlatform($"VolatilityTrend2Lite.RefreshChartData-{m_iUniKey}");
            }
            catch (Exception e)
            {
                WriteLog(string.Format($"{e}"), true, nameof(Initial));
            }
        }

        /// <summary>
        /// 當客戶端開啟或使用者設定跟上次不同時觸發
        /// </summary>
        private void OnChartSettingChanged()
        {
            ClearThemeColorMenuItemChecked();
        }

        /// <summary>
        /// 初始化月份的選擇的Symbol
        /// </summary>
        /// <param name="objInfo"></param>
        private void InitialMonthSymbol(ClassTypeInfo objInfo)
        {
            // Walks the option symbols and records lookup entries each time the display month
            // differs from the previous symbol's, so a run of symbols in one month is handled
            // once. Each entry maps the month to its F, G and plain underlyings and to call and
            // put ATM symbols. For example, an option whose strike prints as 100 and whose symbol
            // contains C.100 gets C.ATM or P.ATM in that place. A set element that is not an
            // OptionSymbolInfo throws on the cast and stops the walk.
            try
            {
                string strMonth = "";
                foreach (OptionSymbolInfo objOptionInfo in objInfo.SymbolInfoHashSet)
                {
                    string strMon = VolatilityTrend2Lite.Utilities.GlobalFunction.ConvertMonthToDisplay(objOptionInfo.Month);
                    if (strMonth != strMon)
                    {
                        string strCPType = (objOptionInfo.CallPutType == CallPutTypeEnum.Call) ? "C" : "P";
                        strMonth = strMon;
                        m_mapATMSymbol[strMonth + ".C"] = objOptionInfo.Symbol.Replace(strCPType + "." + objOptionInfo.Strike, "C.ATM");
                        m_mapATMSymbol[strMonth + ".P"] = objOptionInfo.Symbol.Replace(strCPType + "." + objOptionInfo.Strike, "P.ATM");
                        m_mapUnderlyingF[strMonth] = TCoreAPI.Util.GetUnderlying_F(objOptionInfo.Symbol);
                        m_mapUnderlyingG[strMonth] = TCoreAPI.Util.GetSingleInstrumentInfo("Underlying.G", objOptionInfo.Symbol);
                        m_mapUnderlying[strMonth] = TCoreAPI.Util.GetUnderlying(objOptionInfo.Symbol);
                        WriteLog("set " + objOptionInfo.Symbol + " -> " + strMonth + " -> " + m_mapUnderlyingF[strMonth] + " -> " + m_mapATMSymbol[strMonth + ".C"] + " -> " + m_mapATMSymbol[strMonth + ".P"]);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(string.Format($"{e}"), true, nameof(InitialMonthSymbol));
            }
        }

        /// <summary>
        /// 取得自訂交易時間
        /// </summary>
        private List<TradingTimeInfo> GetCustomTradingTime()
        {
            // Turns the enabled custom times into date-time ranges for today and merges ranges
            // that overlap. The merged ranges are intersected with the exchange sessions in
            // m_arrTradingTimeInfo, and the pieces are returned sorted by opening time. The method
            // returns null when nothing remains or an error occurs, and Initial treats that as a
            // signal to use the exchange sessions.
            try
            {
                List<TradingTimeInfo> arrTempAllTradingTimeInfo = new List<TradingTimeInfo>();
                List<TradingTimeInfo> arrTempAllOverlapTradingTimeInfo = new List<TradingTimeInfo>();

                foreach (var item in m_objChartSetting.TradingTime)
                {
                    WriteLog($"IsEnable:{item.IsEnable}, Title:{item.Title} " +
                        $"{item.StartHour}:{item.StartMinute}:{item.StartSecond} ~ " + $"{item.EndHour}:{item.EndMinute}:{item.EndSecond}", false, nameof(GetCustomTradingTime));
                    if (item.IsEnable)
                    {
                        var dtmNow = GlobalFunction.GetTimeNow();
                        var dtmOpenTime = new DateTime(dtmNow.Year, dtmNow.Month, dtmNow.Day, item.StartHour, item.StartMinute, item.StartSecond);
                        var dtmCloseTime = new DateTime(dtmNow.Year, dtmNow.Month, dtmNow.Day, item.EndHour, item.EndMinute, item.EndSecond);
                        var arrOverlapTradingTimeInfo = new List<TradingTimeInfo>();

                        // Maps clock times onto the session day. A start hour above 18 with a
                        // lower end hour opens the previous evening and closes today, for example
                        // 21:00 to 02:00. A start hour above 18 with an end hour at or after it
                        // moves both ends to yesterday. A start hour of 18 or less with a lower
                        // end hour closes tomorrow, for example 15:00 to 05:00.
                        if (item.StartHour > 18 && item.StartHour > item.EndHour)
                            dtmOpenTime = dtmOpenTime.AddDays(-1);
                        else if (item.StartHour > 18)
                        {
                            dtmOpenTime = dtmOpenTime.AddDays(-1);
                            dtmCloseTime = dtmCloseTime.AddDays(-1);
                        }
                        else if (item.StartHour > item.EndHour)
                            dtmCloseTime = dtmCloseTime.AddDays(1);

                        // Removes every already collected range that touches the new one, whether
                        // the new start falls inside it, the new end falls inside it, or the new
                        // range contains it. The index is stepped back after RemoveAt so the
                        // element that shifted into that slot is still examined.
                        for (int i = 0; i < arrTempAllTradingTimeInfo.Count; i++)
                        {
                            if ((dtmOpenTime >= arrTempAllTradingTimeInfo[i].OpenTime && arrTempAllTradingTimeInfo[i].CloseTime >= dtmOpenTime) ||    //在兩個區間內
                                 (dtmCloseTime >= arrTempAllTradingTimeInfo[i].OpenTime && arrTempAllTradingTimeInfo[i].CloseTime >= dtmCloseTime) ||    //在兩個區間內
                                 (dtmOpenTime <= arrTempAllTradingTimeInfo[i].OpenTime && arrTempAllTradingTimeInfo[i].CloseTime <= dtmCloseTime))    //包含整個區間
                            {
                                //找出重疊的時間區段
                                arrOverlapTradingTimeInfo.Add(arrTempAllTradingTimeInfo[i]);
                                arrTempAllTradingTimeInfo.RemoveAt(i--);

                            }
                        }

                        // The new range is widened to the union of itself and every range that was
                        // pulled out, then added back as one entry, so the collected list never
                        // holds two overlapping ranges. For example, with 08:00 to 09:00 already
                        // collected, adding 08:30 to 10:00 leaves a single range from 08:00 to
                        // 10:00.
                        if (arrOverlapTradingTimeInfo.Count != 0)
                        {
                            //取得最大交易區間
                            for (int j = 0; j < arrOverlapTradingTimeInfo.Count; j++)
                            {
                                if (arrOverlapTradingTimeInfo[j].OpenTime < dtmOpenTime)
                                    dtmOpenTime = arrOverlapTradingTimeInfo[j].OpenTime;

                                if (dtmCloseTime < arrOverlapTradingTimeInfo[j].CloseTime)
                                    dtmCloseTime = arrOverlapTradingTimeInfo[j].CloseTime;
                            }
                        }
                        arrTempAllTradingTimeInfo.Add(new TradingTimeInfo { OpenTime = dtmOpenTime, CloseTime = dtmCloseTime });
                    }
                }

                //找出符合自訂交易時間 && 位於原本交易時段裡的時間
                for (int i = 0; i < arrTempAllTradingTimeInfo.Count; i++)
                {
                    for (int j = 0; j < m_arrTradingTimeInfo.Count; j++)
                    {
                        TradingTimeInfo objTradingTimeInfo = new TradingTimeInfo();
                        //自選時間再交易區段內
                        if (((m_arrTradingTimeInfo[j].OpenTime <= arrTempAllTradingTimeInfo[i].OpenTime) && (arrTempAllTradingTimeInfo[i].CloseTime <= m_arrTradingTimeInfo[j].CloseTime)))
                        {
                            if (arrTempAllTradingTimeInfo[i].OpenTime != arrTempAllTradingTimeInfo[i].CloseTime)
                                arrTempAllOverlapTradingTimeInfo.Add(arrTempAllTradingTimeInfo[i]);
                        }
                        else if (m_arrTradingTimeInfo[j].CloseTime < arrTempAllTradingTimeInfo[i].OpenTime || arrTempAllTradingTimeInfo[i].CloseTime < m_arrTradingTimeInfo[j].OpenTime)
                            continue;
                        //以下全為時間交錯的情況
                        else if ((arrTempAllTradingTimeInfo[i].OpenTime <= m_arrTradingTimeInfo[j].OpenTime) && (arrTempAllTradingTimeInfo[i].CloseTime <= m_arrTradingTimeInfo[j].CloseTime))
                        {
                            objTradingTimeInfo.OpenTime = m_arrTradingTimeInfo[j].OpenTime;
                            objTradingTimeInfo.CloseTime = arrTempAllTradingTimeInfo[i].CloseTime;
                            if (objTradingTimeInfo.OpenTime != objTradingTimeInfo.CloseTime)
                                arrTempAllOverlapTradingTimeInfo.Add(objTradingTimeInfo);
                        }
                        else if ((m_arrTradingTimeInfo[j].OpenTime <= arrTempAllTradingTimeInfo[i].OpenTime) && (m_arrTradingTimeInfo[j].CloseTime <= arrTempAllTradingTimeInfo[i].CloseTime))
                        {
                            objTradingTimeInfo.OpenTime = arrTempAllTradingTimeInfo[i].OpenTime;
                            objTradingTimeInfo.CloseTime = m_arrTradingTimeInfo[j].CloseTime;
                            if (objTradingTimeInfo.OpenTime != objTradingTimeInfo.CloseTime)
                                arrTempAllOverlapTradingTimeInfo.Add(objTradingTimeInfo);
                        }
                        else if (((arrTempAllTradingTimeInfo[i].OpenTime <= m_arrTradingTimeInfo[j].OpenTime) && (m_arrTradingTimeInfo[j].CloseTime <= arrTempAllTradingTimeInfo[i].CloseTime)))
                        {
                            if (m_arrTradingTimeInfo[j].OpenTime != m_arrTradingTimeInfo[j].CloseTime)
                                arrTempAllOverlapTradingTimeInfo.Add(m_arrTradingTimeInfo[j]);
                        }
                    }
                }
                //時間排序
                arrTempAllOverlapTradingTimeInfo.Sort(delegate (TradingTimeInfo objTimeA, TradingTimeInfo objTimeB)
                {
                    if (objTimeA.OpenTime > objTimeB.OpenTime) return 1;
                    else if (objTimeA.OpenTime < objTimeB.OpenTime) return -1;
                    else return 0;
                });

                for (int i = 0; i < arrTempAllOverlapTradingTimeInfo.Count; i++)
                    WriteLog($"OpenTime:{arrTempAllOverlapTradingTimeInfo[i].OpenTime} -> CloseTime:{arrTempAllOverlapTradingTimeInfo[i].CloseTime}", false, nameof(GetCustomTradingTime));

                if (arrTempAllOverlapTradingTimeInfo.Count != 0)
                    return arrTempAllOverlapTradingTimeInfo;

            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(GetCustomTradingTime));
            }

            return null;
        }

        /// <summary>
        /// 取得交易時間
        /// </summary>
        /// <returns></returns>
        private List<TradingTimeInfo> GetTradingTime()
        {
            // Builds today's sessions from the underlying's TradableTime text, a list of
            // open~close clock pairs separated by ';'. Null comes back when no underlying symbol
            // is known, when the text is empty, or when parsing fails, for example on a segment
            // without '~'.
            try
            {
                List<TradingTimeInfo> arrTradingTimeInfo = new List<TradingTimeInfo>();

                if (string.IsNullOrEmpty(m_strUnderlyingSymbol))
                    return null;

                var dtmNow = GlobalFunction.GetTimeNow();
                var objInstrumentInfo = TCoreAPI.Util.GetInstrumentInfo(m_strUnderlyingSymbol);
                WriteLog($"{m_strUnderlyingSymbol} -> TradableTime:{objInstrumentInfo.TradableTime}, Now:{dtmNow}");
                if (string.IsNullOrEmpty(objInstrumentInfo.TradableTime))
                {
                    //無資料時直接返回，改由選取其他月份後才創建新的資料集
                    return null;
                }

                string[] arrRangeString = objInstrumentInfo.TradableTime.Split(';');
                // The segments are walked from the end and each session is inserted at the front,
                // so the result keeps the order of the source text.
                for (int i = arrRangeString.Length - 1; i >= 0; i--)
                {
                    string strOpen = arrRangeString[i].Split('~')[0];
                    string strClose = arrRangeString[i].Split('~')[1];
                    TradingTimeInfo objTradingTimeInfo = new TradingTimeInfo();

                    // DateTime.Parse gives an unspecified kind here, and ToLocalTime treats that
                    // kind as UTC. The stored times are therefore shifted by the machine's offset
                    // from UTC before the evening check below.
                    objTradingTimeInfo.OpenTime = DateTime.Parse(string.Format("{0:yyyy/MM/dd} {1}:00", dtmNow, strOpen)).ToLocalTime();
                    objTradingTimeInfo.CloseTime = DateTime.Parse(string.Format("{0:yyyy/MM/dd} {1}:00", dtmNow, strClose)).ToLocalTime();

                    arrTradingTimeInfo.Insert(0, objTradingTimeInfo);

                    //夜盤時段移至前一日
                    if (arrTradingTimeInfo[0].OpenTime.Hour > 18)
                    {
                        arrTradingTimeInfo[0].CloseTime = arrTradingTimeInfo[0].CloseTime.AddDays(-1);
                        arrTradingTimeInfo[0].OpenTime = arrTradingTimeInfo[0].OpenTime.AddDays(-1);
                    }
                }

                for (int i = 0; i < arrTradingTimeInfo.Count; i++)
                    WriteLog($"OpenTime:{arrTradingTimeInfo[i].OpenTime} -> CloseTime:{arrTradingTimeInfo[i].CloseTime}", false, nameof(GetTradingTime));

                return arrTradingTimeInfo;
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(GetTradingTime));
            }

            return null;
        }

        /// <summary>
        /// 依最小區間、固定天數與欄位數調整圖表顯示範圍
        /// </summary>
        /// <param name="iNewMin"></param>
        /// <param name="iNewMax"></param>
        private void AdjustSciChartVisibleRange(int iNewMin, int iNewMax)
        {
            try
            {
                // intContainer is the longest series length, which is the index just past the
                // newest point; every limit below is measured from it.
                int intContainer = TechnicalChart.GetMaxSeriesCount();
                //先檢查是否超過最小區間
                if (iNewMax - iNewMin < m_iMinVisibleRange)
                {
                    if (iNewMin == 0)
                        iNewMax = iNewMin + m_iMinVisibleRange;
                    else
                        iNewMin = (iNewMax - m_iMinVisibleRange < 0) ? 0 : iNewMax - m_iMinVisibleRange;
                }

                // A fixed-day window ignores the requested range. The start comes from the chart's
                // index for that many days back, and the end adds blank space equal to 20% of the
                // shown points. For example, 1000 points with a start of 600 give an end of 1000 +
                // 80 = 1080.
                if (TimeAmount != TimeAmount.None && TechnicalChart != null)
                {
                    iNewMin = TechnicalChart.GetStartIndexByDays(TimeAmount);
                    int intOffset = intContainer - iNewMin;
                    iNewMax = intContainer + Convert.ToInt32(intOffset * 0.2);
                }

                //不超過欄位數的20%
                int intDistance = iNewMax - iNewMin;
                int intMaxDistance = intContainer + Convert.ToInt32(intDistance * 0.2);
                if (iNewMax > intMaxDistance)
                    iNewMax = intMaxDistance;

                m_objModel.VisibleRange.Min = iNewMin;
                m_objModel.VisibleRange.Max = iNewMax;

                // The go-to-last-point button shows whenever the newest point, at index
                // intContainer - 1, lies beyond the right edge of the view.
                IsShowGoToLastPoint = (m_objModel.VisibleRange.Max < intContainer - 1);
                //redraw line without first point when changed visible range
                if (Mode != ChartMode.None)
                    UpdateLine();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
        }

        /// <summary>
        /// Serializes the widget state for saving: the line visibility flags, the chart's own
        /// settings, the fixed days, the interval and its type, the mode and the chart kind. It
        /// also writes every custom trading time under ChartSetting.CustomTradingTime and each
        /// theme entry with its type, colours, header and checked state. Enums are written as
        /// names, which SetSetting and RestoreSetting parse back. Any exception, such as no chart
        /// existing yet, gives null.
        /// </summary>
        public JObject GetSetting()
        {
            try
            {
                JObject objResult = new JObject();
                JObject objChartSetting = new JObject();
                JArray arrThemeColorMenu = new JArray();
                JArray arrCustomTradingTime = new JArray();

                objResult["ChartVerticalLineVisible"] = ChartVerticalLineVisible;
                objResult["ChartHorizontalLineVisible"] = ChartHorizontalLineVisible;
                objResult["ChartCrossLineVisible"] = ChartCrossLineVisible;
                objResult["TechnicalChartSetting"] = TechnicalChart.GetSetting();
                objResult["TimeAmount"] = TimeAmount.ToString();
                objResult["Interval"] = Interval;
                objResult["IntervalType"] = IntervalType.ToString();
                objResult["ChartMode"] = Mode.ToString();

                foreach (var item in m_objChartSetting.TradingTime)
                {
                    JObject objCustomTradingTime = new JObject();
                    objCustomTradingTime["IsEnable"] = item.IsEnable;
                    objCustomTradingTime["Title"] = item.Title;
                    objCustomTradingTime["StartHour"] = item.StartHour;
                    objCustomTradingTime["StartMinute"] = item.StartMinute;
                    objCustomTradingTime["StartSecond"] = item.StartSecond;
                    objCustomTradingTime["EndHour"] = item.EndHour;
                    objCustomTradingTime["EndMinute"] = item.EndMinute;
                    objCustomTradingTime["EndSecond"] = item.EndSecond;
                    arrCustomTradingTime.Add(objCustomTradingTime);
                }

                objChartSetting["CustomTradingTime"] = arrCustomTradingTime;

                for (int i = 0; i < ThemeColorMenu.Count; i++)
                {
                    ThemeColorMenuViewModel viewModel = ThemeColorMenu[i];
                    if (viewModel != null)
                    {
                        JObject objData = new JObject();
                        objData["Type"] = viewModel.ThemeColorType.ToString();
                        objData["Setting"] = viewModel.LineColorSetting;
                        objData["Header"] = viewModel.Header;
                        objData["IsChecked"] = viewModel.IsChecked;
                        arrThemeColorMenu.Add(objData);
                    }
                }
                objResult["ThemeColorMenu"] = arrThemeColorMenu;
                objResult["ChartSetting"] = objChartSetting;

                objResult["Chart"] = TechnicalChart.Chart.ToString();

                return objResult;
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
            return null;
        }

        /// <summary>
        /// Restores a saved widget and then builds it. The JSON is kept in m_objWidgetSetting so
        /// that RestoreSetting can apply the view settings after the first month selection creates
        /// the lines. Custom trading times are loaded before Initial because Initial intersects
        /// them with the exchange sessions.
        /// </summary>
        public void SetSetting(JObject objData, Puzzle.Predefine.Domains.ClassTypeInfo objClassTypeInfo, int iUniKey)
        {
            try
            {
                JArray arrThemeColorMenu = objData["ThemeColorMenu"] as JArray;
                JObject objChartSetting = objData["ChartSetting"] as JObject;
                Chart enumChart = JsonHelper.GetSafeJsonEnumData<Chart>(objData, "Chart", Enums.Chart.None);
                m_objWidgetSetting = objData;//保存展開的gadget

                // A saved seconds interval type is honoured only when seconds are permitted;
                // otherwise the minute type set by the constructor remains.
                if (IsShowSecInterval)
                    IntervalType = JsonHelper.GetSafeJsonEnumData<IntervalType>(m_objWidgetSetting, "IntervalType", Enums.IntervalType.Minute);

                if (objChartSetting != null)
                {
                    JArray arrCustomTradingTime = objChartSetting["CustomTradingTime"] as JArray;
                    if (arrCustomTradingTime != null)
                    {
                        // Runs on the UI thread because the trading-time collection is bound to
                        // the settings view. The list is replaced wholesale, and absent fields
                        // default to disabled with zero times.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                m_objChartSetting.TradingTime.Clear();

                                foreach (JObject objTradingTime in arrCustomTradingTime)
                                {
                                    CustomTradingTimeSettingViewModel objCustomTradingTimeViewModel = new CustomTradingTimeSettingViewModel(null);
                                    objCustomTradingTimeViewModel.IsEnable = JsonHelper.GetSafeJsonBooleanData(objTradingTime, "IsEnable", false);
                                    objCustomTradingTimeViewModel.Title = JsonHelper.GetSafeJsonStringData(objTradingTime, "Title", "");
                                    objCustomTradingTimeViewModel.StartHour = JsonHelper.GetSafeJsonIntegerData(objTradingTime, "StartHour", 0);
                                    objCustomTradingTimeViewModel.StartMinute = JsonHelper.GetSafeJsonIntegerData(objTradingTime, "StartMinute", 0);
                                    objCustomTradingTimeViewModel.StartSecond = JsonHelper.GetSafeJsonIntegerData(objTradingTime, "StartSecond", 0);
                                    objCustomTradingTimeViewModel.EndHour = JsonHelper.GetSafeJsonIntegerData(objTradingTime, "EndHour", 0);
                                    objCustomTradingTimeViewModel.EndMinute = JsonHelper.GetSafeJsonIntegerData(objTradingTime, "EndMinute", 0);
                                    objCustomTradingTimeViewModel.EndSecond = JsonHelper.GetSafeJsonIntegerData(objTradingTime, "EndSecond", 0);

                                    m_objChartSetting.AddTradingTime(objCustomTradingTimeViewModel);
                                }
                            }
                            catch (Exception e)
                            {
                                WriteLog($"{e}", true, nameof(SetSetting));
                            }
                        });
                    }
                }

                Initial(enumChart, objClassTypeInfo, iUniKey);
                //初始後還原設定
                if (arrThemeColorMenu != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            InitalThemeColorMenu();

                            foreach (JObject objThemeData in arrThemeColorMenu)
                            {
                                ThemeColor enumThemeColor = JsonHelper.GetSafeJsonEnumData<ThemeColor>(objThemeData, "Type", ThemeColor.None);
                                switch (enumThemeColor)
                                {
                                    case ThemeColor.Dark:
                                        ThemeColorMenu[0].IsChecked = JsonHelper.GetSafeJsonBooleanData(objThemeData, "IsChecked", false);
                                        break;
                                    case ThemeColor.Light:
                                        ThemeColorMenu[1].IsChecked = JsonHelper.GetSafeJsonBooleanData(objThemeData, "IsChecked", false);
                                        break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            WriteLog($"{e}", true, nameof(SetSetting));
                        }
                    });
                }
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(SetSetting));
            }
        }

        /// <summary>
        /// Reset 數據
        /// </summary>
        private void ResetData()
        {
            // Clears every line and marks the chart as loading, both on the UI thread.
            // UpdateLoadingBar and the waits on IsLoading elsewhere depend on that flag turning
            // false again.
            try
            {
                WriteLog();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        TechnicalChart.ClearLine();
                        TechnicalChart.IsLoading = true;
                    }
                    catch (Exception e)
                    {
                        WriteLog($"{e}", true, "ResetData");
                    }
                });
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(ResetData));
            }
        }
        #endregion ====基礎方法====


        #region ====事件方法====
        /// <summary>
        /// 切換月份
        /// </summary>
        /// <param name="obj"></param>
        private void OnMonthUpdated(object obj)
        {
            // Rebuilds the chart for the months in the published list. It first waits for any
            // running load to finish. If no saved widget is pending, it snapshots the current
            // settings, so a month switch keeps the user's view settings.
            try
            {
                m_arrMonthBak = obj as List<string>;
                WriteLog(string.Join(",", m_arrMonthBak) ?? "");
                SpinWait.SpinUntil(() => !TechnicalChart.IsLoading);

                if (m_objWidgetSetting == null)
                    m_objWidgetSetting = GetSetting();

                // Locks on the model's range object, the same lock AutoMoveVisibleRange takes.
                // Live updates therefore cannot shift the window while lines are being cleared and
                // recreated.
                lock (m_objModel.VisibleRange)
                {
                    ResetData();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Creates one line per selected month, using symbols from the maps built
                        // by InitialMonthSymbol. The underlying charts use the G or plain
                        // underlying, the ATM charts use the call and put ATM symbols, the Greeks
                        // charts use the F underlying, and the spread chart uses both the F and
                        // plain underlyings.
                        foreach (string strMonth in m_arrMonthBak)
                        {
                            switch (TechnicalChart.Chart)
                            {
                                case Chart.CalculateUnderlying:
                                    m_objCalculateUnderlyingChart.CreateLine(m_mapUnderlyingG[strMonth], strMonth);
                                    break;
                                case Chart.Underlying:
                                    m_objUnderlyingChart.CreateLine(m_mapUnderlying[strMonth]);
                                    break;
                                case Chart.ATMSTD:
                                    m_objATMSTDChart.CreateLine(m_mapATMSymbol[strMonth + ".C"], m_mapATMSymbol[strMonth + ".P"], strMonth);
                                    break;
                                case Chart.ATMSTDTV:
                                    m_objATMSTDTVChart.CreateLine(m_mapUnderlyingG[strMonth], m_mapATMSymbol[strMonth + ".C"], m_mapATMSymbol[strMonth + ".P"], strMonth);
                                    break;
                                case Chart.IV:
                                    m_objIVChart.CreateLine(m_mapUnderlyingF[strMonth]);
                                    break;
                                case Chart.CPSkew:
                                    m_objCPSkewChart.CreateLine(m_mapUnderlyingF[strMonth]);
                                    break;
                                case Chart.Spread:
                                    m_objSpreadChart.CreateLine(m_mapUnderlyingF[strMonth], m_mapUnderlying[strMonth], strMonth);
                                    break;
                            }
                        }
                    });
                }

                // The order matters. The saved mode, fixed days and interval are applied first;
                // the interval then re-buckets the axis; the view jumps to the newest point;
                // missing history is checked for the new start; and the screen is unlocked if
                // loading has already ended. Clearing the snapshot afterwards makes the next
                // switch take a fresh one.
                RestoreSetting();
                UpdateChartInterval();
                ShowLastPoint();
                ProcessInsufficientData();
                UpdateLoadingBar();
                m_objWidgetSetting = null; //請求完歷史資料會跟上次看板設定分開
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnMonthUpdated));
            }
        }

        /// <summary>
        /// 還原設定檔
        /// </summary>
        private void RestoreSetting()
        {
            try
            {
                // Absent keys fall back to visible lines and an interval of 1, and a mode or day
                // count that fails to parse takes the enum's default value. Assigning Mode and
                // TimeAmount runs their setters, so the chart mode and the visible window are
                // applied at once, while Interval is only stored here.
                if (m_objWidgetSetting != null)
                {
                    //圖表設定
                    //還原自訂線型顏色
                    TechnicalChart.SetSetting(m_objWidgetSetting["TechnicalChartSetting"] as JArray);
                    ChartVerticalLineVisible = JsonHelper.GetSafeJsonBooleanData(m_objWidgetSetting, "ChartVerticalLineVisible", true);
                    ChartHorizontalLineVisible = JsonHelper.GetSafeJsonBooleanData(m_objWidgetSetting, "ChartHorizontalLineVisible", true);
                    ChartCrossLineVisible = JsonHelper.GetSafeJsonBooleanData(m_objWidgetSetting, "ChartCrossLineVisible", true);

                    ChartMode enumMode;
                    Enum.TryParse(JsonHelper.GetSafeJsonStringData(m_objWidgetSetting, "ChartMode", ""), out enumMode);
                    Mode = enumMode;

                    TimeAmount enumTimeAmount;
                    Enum.TryParse(JsonHelper.GetSafeJsonStringData(m_objWidgetSetting, "TimeAmount", ""), out enumTimeAmount);
                    TimeAmount = enumTimeAmount;

                    Interval = JsonHelper.GetSafeJsonIntegerData(m_objWidgetSetting, "Interval", 1);
                }
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(RestoreSetting));
            }
        }

        /// <summary>
        /// 更新LoadingBar
        /// </summary>
        private void UpdateLoadingBar()
        {
            // Called after each history batch. Whenever the chart is not loading, it unlocks the
            // screen and aligns all lines to the longest time axis; while the chart is loading it
            // does nothing.
            if (!TechnicalChart.IsLoading)
            {
                IsLockScreen = false;
                FitChartTime();
            }
        }

        /// <summary>
        /// 歷史報價資料[秒]
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <param name="iStartTime"></param>
        /// <param name="iEndTime"></param>
        /// <param name="iItemCount"></param>
        private void OnHistoryQuoteBySec(string strSymbol, int iStartTime, int iEndTime, int iItemCount, string strTCorePiecewiseKey)
        {
            // Handles one batch of 1-second history for a symbol. The chart first confirms that
            // the batch belongs to a request it made, matching the symbol, the end time, the
            // piecewise key and the seconds interval; rejected batches are logged and dropped. An
            // item count of -1 ends the call silently, while a count of 0 still reaches the chart
            // flagged as empty.
            try
            {
                double doubValue = Double.NaN;
                List<LineData> arrSeriesData = new List<LineData>();
                WriteLog($"Symbol:{strSymbol}, StartTime:{iStartTime}, EndTime:{iEndTime}, ItemCount:{iItemCount}, PiecewiseKey:{strTCorePiecewiseKey}");
                if (!TechnicalChart.CheckAcceptHistory(strSymbol, iEndTime, strTCorePiecewiseKey, IntervalType.Second))
                {
                    WriteLog("illegal data");
                    return;
                }

                if (iItemCount == -1)
                    return;

                // Items are pulled one at a time by index from the service. A price equal to
                // long.MinValue carries the previous value forward, which is NaN before the first
                // real price, so raw prices p1, none, p3 plot as p1, p1, p3 after division by
                // TCORE_PRICE. Points outside the trading sessions are skipped but still update
                // the carried value.
                for (int i = 0; i < iItemCount; i++)
                {
                    var objSecData = m_objQuoteService.Get1SecData(strSymbol, iStartTime, iEndTime, i, strTCorePiecewiseKey);
                    if (objSecData != null)
                    {
                        if (!GlobalFunction.GetLocalTime(objSecData.Date, objSecData.FilledTime, out DateTime dtmTradeTime))
                        {
                            WriteLog($"time error!! Symbol:{strSymbol}, TradingDay:{objSecData.Date}, FilledTime:{objSecData.FilledTime}");
                            continue;
                        }

                        if (VolatilityTrend2LiteModule.m_bIsDebugMode)
                            WriteLog($"Symbol:{strSymbol}, Date:{objSecData.Date}, Time:{objSecData.FilledTime}, TradingPrice:{objSecData.TradingPrice}");

                        if (objSecData.TradingPrice != long.MinValue)
                            doubValue = (double)(objSecData.TradingPrice / GlobalDefine.TCORE_PRICE);

                        if (GlobalFunction.CanDraw(m_arrTradingTimeInfo, dtmTradeTime))
                            arrSeriesData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubValue });
                    }
                    else
                        WriteLog($"is null. symbol:{strSymbol}, {i}");
                }
                // The batch is added under a lock on the chart, the same lock the live loops, mode
                // changes and line redraws take. Only the quote-based chart kinds accept it, so a
                // Greeks chart ignores quote history.
                lock (TechnicalChart)
                {
                    switch (TechnicalChart)
                    {
                        case ATMSTDChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Second, arrSeriesData, iItemCount == 0);
                            break;
                        case ATMSTDTVChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Second, arrSeriesData, iItemCount == 0);
                            break;
                        case SpreadChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Second, arrSeriesData, iItemCount == 0);
                            break;
                        case UnderlyingChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Second, arrSeriesData, iItemCount == 0);
                            break;
                        case CalculateUnderlyingChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Second, arrSeriesData, iItemCount == 0);
                            break;
                        default:
                            break;
                    }
                }
                // After each batch, the chart checks whether the visible start still lacks data
                // and the screen unlocks if loading is done. A batch with an end time of 0 also
                // scrolls the view to the newest point.
                ProcessInsufficientData();
                UpdateLoadingBar();
                if (iEndTime == 0)
                    ShowLastPoint();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnHistoryQuoteBySec));
            }
        }

        /// <summary>
        /// 歷史報價資料[分]
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <param name="iStartTime"></param>
        /// <param name="iEndTime"></param>
        /// <param name="iItemCount"></param>
        private void OnHistoryQuoteByMin(string strSymbol, int iStartTime, int iEndTime, int iItemCount, string strTCorePiecewiseKey)
        {
            // Follows the same flow as the seconds handler but for minute bars. It plots the Close
            // price with the same carry-forward rule for long.MinValue and marks the batch as
            // minute data.
            try
            {
                double doubValue = Double.NaN;
                List<LineData> arrSeriesData = new List<LineData>();
                WriteLog($"Symbol:{strSymbol}, StartTime:{iStartTime}, EndTime:{iEndTime}, ItemCount:{iItemCount}, PiecewiseKey:{strTCorePiecewiseKey}");
                if (!TechnicalChart.CheckAcceptHistory(strSymbol, iEndTime, strTCorePiecewiseKey, IntervalType.Minute))
                {
                    WriteLog("illegal data");
                    return;
                }

                if (iItemCount == -1)
                    return;

                for (int i = 0; i < iItemCount; i++)
                {
                    var objMinKData = m_objQuoteService.GetMinKData(strSymbol, iStartTime, iEndTime, i, strTCorePiecewiseKey);
                    if (objMinKData != null)
                    {
                        if (!GlobalFunction.GetLocalTime(objMinKData.Date, objMinKData.Time, out DateTime dtmTradeTime))
                        {
                            WriteLog($"time error!! Symbol:{strSymbol}, TradingDay:{objMinKData.Date}, Time:{objMinKData.Time}");
                            continue;
                        }

                        if (VolatilityTrend2LiteModule.m_bIsDebugMode)
                            WriteLog($"Symbol:{strSymbol}, Date:{objMinKData.Date}, Time:{objMinKData.Time}, Close:{objMinKData.Close}");

                        if (objMinKData.Close != long.MinValue)
                            doubValue = (double)(objMinKData.Close / GlobalDefine.TCORE_PRICE);
                        if (GlobalFunction.CanDraw(m_arrTradingTimeInfo, dtmTradeTime))
                            arrSeriesData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubValue });
                    }
                    else
                        WriteLog($"is null. symbol:{strSymbol}, {i}");
                }
                lock (TechnicalChart)
                {
                    switch (TechnicalChart)
                    {
                        case ATMSTDChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Minute, arrSeriesData, iItemCount == 0);
                            break;
                        case ATMSTDTVChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Minute, arrSeriesData, iItemCount == 0);
                            break;
                        case SpreadChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Minute, arrSeriesData, iItemCount == 0);
                            break;
                        case UnderlyingChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Minute, arrSeriesData, iItemCount == 0);
                            break;
                        case CalculateUnderlyingChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Minute, arrSeriesData, iItemCount == 0);
                            break;
                        default:
                            break;
                    }
                }
                ProcessInsufficientData();
                UpdateLoadingBar();
                if (iEndTime == 0)
                    ShowLastPoint();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnHistoryQuoteByMin));
            }
        }

        /// <summary>
        /// 被動接收Spread報價
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <param name="objData"></param>
        private void OnSpreadQuote(string strSymbol, QuoteData objData)
        {
            // Runs on the quote service's callback and does no chart work. The fields used later
            // are copied into a new QuoteData, which is queued according to the symbol type parsed
            // from the symbol. Types S and F go to the underlying queue, SP goes to the spread
            // queue, and any other type is dropped.
            try
            {
                QuoteData objNewData = new QuoteData(objData.Symbol, SymbolType.S);
                TCoreSymbolInfo tCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(objData.Symbol);
                objNewData.Symbol = objData.Symbol;
                objNewData.TradeDate = objData.TradeDate;
                objNewData.FilledTime = objData.FilledTime;
                objNewData.TradingPrice = objData.TradingPrice;
                switch (tCoreSymbolInfo.Type)
                {
                    case "S":
                    case "F":
                        lock (m_quQuoteData)
                        {
                            m_quQuoteData.Enqueue(objNewData);
                        };
                        break;
                    case "SP":
                        lock (m_quSpreadQuoteData)
                        {
                            m_quSpreadQuoteData.Enqueue(objNewData);
                        };
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnSpreadQuote));
            }
        }

        /// <summary>
        /// The only consumer of the underlying-quote queue. Each item is checked against the
        /// chart's accepted symbols, given a local time, scaled and filtered by trading session. It
        /// is then added as a live point to the two underlying chart kinds only; other chart kinds
        /// drop it.
        /// </summary>
        private void ProcessQuote()
        {
            while (true)
            {
                try
                {
                    // SpinWait.SpinUntil without a timeout spins and then yields until the
                    // condition holds. The close flag is checked before dequeuing, so items still
                    // queued when Dispose runs are never processed.
                    SpinWait.SpinUntil(() => m_quQuoteData.Count != 0 || m_bIsCloseThread);
                    if (m_bIsCloseThread) return;
                    QuoteData objData;
                    lock (m_quQuoteData)
                    {
                        objData = m_quQuoteData.Dequeue();
                    };

                    string strTCoreSymbol;
                    double doubValue = Double.NaN;
                    strTCoreSymbol = objData.Symbol;
                    if (!TechnicalChart.CheckAcceptSymbol(strTCoreSymbol))
                    {
                        continue;
                    }
                    if (!GlobalFunction.GetLocalTime(objData.TradeDate, objData.FilledTime, out DateTime dtmTimeStamp))
                    {
                        WriteLog($"time error!! Symbol:{strTCoreSymbol}, TradeDate:{objData.TradeDate}, FilledTime:{objData.FilledTime}");
                        continue;
                    }
                    if (VolatilityTrend2LiteModule.m_bIsDebugMode)
                        WriteLog($"Symbol:{strTCoreSymbol}, Date:{objData.TradeDate}, Time:{objData.FilledTime}, TradingPrice:{objData.TradingPrice}");
                    // Unlike the history handlers, a missing price is not carried forward here,
                    // because each live item starts from NaN.
                    if (objData.TradingPrice != long.MinValue)
                        doubValue = (double)(objData.TradingPrice / GlobalDefine.TCORE_PRICE);

                    if (GlobalFunction.CanDraw(m_arrTradingTimeInfo, dtmTimeStamp))
                    {
                        // The series lengths before and after the add tell AutoMoveVisibleRange
                        // how many new slots appeared, so the view can slide by that amount.
                        int intMaxSeriesCount = TechnicalChart.GetMaxSeriesCount();
                        lock (TechnicalChart)
                        {
                            switch (TechnicalChart)
                            {
                                case UnderlyingChart objChart:
                                    objChart.AddRealtimeData(strTCoreSymbol, dtmTimeStamp, doubValue);
                                    break;
                                case CalculateUnderlyingChart objChart:
                                    objChart.AddRealtimeData(strTCoreSymbol, dtmTimeStamp, doubValue);
                                    break;
                                default:
                                    break;
                            }
                        }
                        int intMaxSeriesCountAfterPadding = TechnicalChart.GetMaxSeriesCount();
                        AutoMoveVisibleRange(intMaxSeriesCountAfterPadding, intMaxSeriesCount);
                    }

                }
                catch (Exception e)
                {
                    WriteLog($"{e}", true, nameof(ProcessQuote));
                }
            }
        }

        private void ProcessSpreadQuote()
        {
            while (true)
            {
                try
                {
                    // Works like ProcessQuote but for spread quotes. It feeds the two ATM standard
                    // deviation charts and the spread chart; other chart kinds ignore the point.
                    SpinWait.SpinUntil(() => m_quSpreadQuoteData.Count != 0 || m_bIsCloseThread);
                    if (m_bIsCloseThread) return;
                    QuoteData objData;
                    lock (m_quSpreadQuoteData)
                    {
                        objData = m_quSpreadQuoteData.Dequeue();
                    };

                    string strTCoreSymbol;
                    double doubValue = Double.NaN;
                    strTCoreSymbol = objData.Symbol;

                    if (!TechnicalChart.CheckAcceptSymbol(strTCoreSymbol))
                    {
                        continue;
                    }
                    if (!GlobalFunction.GetLocalTime(objData.TradeDate, objData.FilledTime, out DateTime dtmTimeStamp))
                    {
                        WriteLog($"time error!! Symbol:{strTCoreSymbol}, TradeDate:{objData.TradeDate}, FilledTime:{objData.FilledTime}");
                        continue;
                    }
                    if (VolatilityTrend2LiteModule.m_bIsDebugMode)
                        WriteLog($"Symbol:{strTCoreSymbol}, Date:{objData.TradeDate}, Time:{objData.FilledTime}, TradingPrice:{objData.TradingPrice}");
                    if (objData.TradingPrice != long.MinValue)
                        doubValue = (double)(objData.TradingPrice / GlobalDefine.TCORE_PRICE);

                    if (GlobalFunction.CanDraw(m_arrTradingTimeInfo, dtmTimeStamp))
                    {
                        int intMaxSeriesCount = TechnicalChart.GetMaxSeriesCount();

                        lock (TechnicalChart)
                        {
                            switch (TechnicalChart)
                            {
                                case ATMSTDChart objChart:
                                    objChart.AddRealtimeData(strTCoreSymbol, dtmTimeStamp, doubValue);
                                    break;
                                case ATMSTDTVChart objChart:
                                    objChart.AddRealtimeData(strTCoreSymbol, dtmTimeStamp, doubValue);
                                    break;
                                case SpreadChart objChart:
                                    objChart.AddRealtimeData(strTCoreSymbol, dtmTimeStamp, doubValue);
                                    break;
                                default:
                                    break;
                            }
                        }

                        int intMaxSeriesCountAfterPadding = TechnicalChart.GetMaxSeriesCount();
                        AutoMoveVisibleRange(intMaxSeriesCountAfterPadding, intMaxSeriesCount);
                    }
                }
                catch (Exception e)
                {
                    WriteLog($"{e}", true, nameof(ProcessSpreadQuote));
                }
            }
        }

        private void AutoMoveVisibleRange(int iMaxSeriesCount, int iMaxSeriesCountBak)
        {
            // Slides the view after live data arrives. It acts when a fixed-day window is on, or
            // when the series end lies after the view start and less than 5 points past the view
            // end. Fewer than 30 points resets the view to 0 to 30; otherwise growth by d shifts
            // both ends by d. For example, a view of 100 to 160 with the count going from 158 to
            // 159 becomes 101 to 161, while a user scrolled back to 0 to 60 over 500 points is
            // left alone.
            lock (m_objModel.VisibleRange)
            {
                int iDiffSeriesCount = iMaxSeriesCount - iMaxSeriesCountBak;
                if (TimeAmount != TimeAmount.None ||
                    ((m_objModel.VisibleRange.Min < (iMaxSeriesCount)) && (iMaxSeriesCount < m_objModel.VisibleRange.Max + 5)))
                {
                    if (iMaxSeriesCount < m_iMinVisibleRange)
                        UpdateVisibleRange(0, m_iMinVisibleRange);
                    //使用者如果已在最後一點滑鼠右鍵指示尺會自動重整讓最後一點在最右側
                    else
                        if(0 < iDiffSeriesCount)
                            UpdateVisibleRange(m_objModel.VisibleRange.Min + iDiffSeriesCount, m_objModel.VisibleRange.Max + iDiffSeriesCount);
                }
            }
        }

        /// <summary>
        /// 歷史報價Greeks[秒]
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <param name="iStartTime"></param>
        /// <param name="iEndTime"></param>
        /// <param name="iItemCount"></param>
        private void OnHistoryGreeksBySec(string strSymbol, int iStartTime, int iEndTime, int iItemCount, string strTCorePiecewiseKey)
        {
            // Handles a batch of 1-second Greeks history with the same acceptance and -1 rules as
            // the quote handlers. Volatility, call skew and put skew are parsed from their text
            // forms, where "-" means no value and the previous value is carried forward from NaN.
            // The three lists stay aligned because each kept time adds a point to all three.
            try
            {
                double doubCSkew;
                double doubPSkew;
                double doubVolatility;
                List<LineData> arrVData = new List<LineData>();
                List<LineData> arrCSkewData = new List<LineData>();
                List<LineData> arrPSkewData = new List<LineData>();
                WriteLog($"Symbol:{strSymbol}, StartTime:{iStartTime}, EndTime:{iEndTime}, ItemCount:{iItemCount}, PiecewiseKey:{strTCorePiecewiseKey}");
                if (!TechnicalChart.CheckAcceptHistory(strSymbol, iEndTime, strTCorePiecewiseKey, IntervalType.Second))
                {
                    WriteLog("illegal data");
                    return;
                }

                if (iItemCount == -1)
                    return;

                doubPSkew = doubCSkew = doubVolatility = double.NaN;
                for (int i = 0; i < iItemCount; i++)
                {
                    var objSecData = m_objQuoteService.Get1SecGreeksData(strSymbol, iStartTime, iEndTime, i, strTCorePiecewiseKey);
                    if (objSecData != null)
                    {
                        if (!GlobalFunction.GetLocalTime(objSecData.Date, objSecData.Time, out DateTime dtmTradeTime))
                        {
                            WriteLog($"time error!! Symbol:{strSymbol}, TradingDay:{objSecData.Date}, TradingHours:{objSecData.Time}");
                            continue;
                        }
                        if (VolatilityTrend2LiteModule.m_bIsDebugMode)
                            WriteLog($"Symbol:{strSymbol}, Date:{objSecData.Date}, Time:{objSecData.Time}, IV:{objSecData.Volatility}, CallD:{objSecData.CallD}, PutD:{objSecData.PutD}, CSkewString:{objSecData.CSkewString}, PSkewString:{objSecData.PSkewString}, VolatilityString:{objSecData.VolatilityString}");
                        // double.Parse uses the current culture. Text it cannot read throws, and
                        // the catch below then abandons the whole batch.
                        if (objSecData.CSkewString != "-")
                            doubCSkew = double.Parse(objSecData.CSkewString);
                        if (objSecData.PSkewString != "-")
                            doubPSkew = double.Parse(objSecData.PSkewString);
                        if (objSecData.VolatilityString != "-")
                            doubVolatility = double.Parse(objSecData.VolatilityString);

                        if (GlobalFunction.CanDraw(m_arrTradingTimeInfo, dtmTradeTime))
                        {
                            arrVData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubVolatility });
                            arrPSkewData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubPSkew });
                            arrCSkewData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubCSkew });
                        }
                    }
                    else
                        WriteLog($"is null. symbol:{strSymbol}, {i}");
                }
                // IV charts take the volatility list, and skew charts take the call and put skew
                // lists. Quote-based charts ignore Greeks history.
                lock (TechnicalChart)
                {
                    switch (TechnicalChart)
                    {
                        case IVChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Second, arrVData, iItemCount == 0);
                            break;
                        case CPSkewChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Second, arrCSkewData, arrPSkewData, iItemCount == 0);
                            break;
                    }
                }
                ProcessInsufficientData();
                UpdateLoadingBar();
                if (iEndTime == 0)
                    ShowLastPoint();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnHistoryGreeksBySec));
            }
        }

        /// <summary>
        /// 歷史報價Greeks[分]
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <param name="iStartTime"></param>
        /// <param name="iEndTime"></param>
        /// <param name="iItemCount"></param>
        private void OnHistoryGreeksByMin(string strSymbol, int iStartTime, int iEndTime, int iItemCount, string strTCorePiecewiseKey)
        {
            // The minute counterpart of the seconds handler. It reads the IV text field instead of
            // the volatility text and tags the batch as minute data.
            try
            {
                double doubCSkew;
                double doubPSkew;
                double doubVolatility;
                List<LineData> arrVData = new List<LineData>();
                List<LineData> arrCSkewData = new List<LineData>();
                List<LineData> arrPSkewData = new List<LineData>();
                WriteLog($"Symbol:{strSymbol}, StartTime:{iStartTime}, EndTime:{iEndTime}, ItemCount:{iItemCount}, PiecewiseKey:{strTCorePiecewiseKey}");
                if (!TechnicalChart.CheckAcceptHistory(strSymbol, iEndTime, strTCorePiecewiseKey, IntervalType.Minute))
                {
                    WriteLog("illegal data");
                    return;
                }

                if (iItemCount == -1)
                    return;

                doubPSkew = doubCSkew = doubVolatility = double.NaN;
                for (int i = 0; i < iItemCount; i++)
                {
                    var objMinData = m_objQuoteService.GetMinGreeksData(strSymbol, iStartTime, iEndTime, i, strTCorePiecewiseKey);
                    if (objMinData != null)
                    {
                        if (!GlobalFunction.GetLocalTime(objMinData.Date, objMinData.Time, out DateTime dtmTradeTime))
                        {
                            WriteLog($"time error!! Symbol:{strSymbol}, TradingDay:{objMinData.Date}, TradingHours:{objMinData.Time}");
                            continue;
                        }
                        if (VolatilityTrend2LiteModule.m_bIsDebugMode)
                            WriteLog($"Symbol:{strSymbol}, Date:{objMinData.Date}, Time:{objMinData.Time}, IV:{objMinData.IV}, CallD:{objMinData.CallD}, PutD:{objMinData.PutD}, CSkewString:{objMinData.CSkewString}, PSkewString:{objMinData.PSkewString}, IVString:{objMinData.IVString}");
                        if (objMinData.CSkewString != "-")
                            doubCSkew = double.Parse(objMinData.CSkewString);
                        if (objMinData.PSkewString != "-")
                            doubPSkew = double.Parse(objMinData.PSkewString);
                        if (objMinData.IVString != "-")
                            doubVolatility = double.Parse(objMinData.IVString);

                        if (GlobalFunction.CanDraw(m_arrTradingTimeInfo, dtmTradeTime))
                        {
                            arrVData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubVolatility });
                            arrPSkewData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubPSkew });
                            arrCSkewData.Add(new LineData() { TradeingTime = dtmTradeTime, Value = doubCSkew });
                        }
                    }
                    else
                        WriteLog($"is null. symbol:{strSymbol}, {i}");
                }
                lock (TechnicalChart)
                {
                    switch (TechnicalChart)
                    {
                        case IVChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Minute, arrVData, iItemCount == 0);
                            break;
                        case CPSkewChart objChart:
                            objChart.AddHistoryData(strSymbol, IntervalType.Minute, arrCSkewData, arrPSkewData, iItemCount == 0);
                            break;
                    }
                }
                ProcessInsufficientData();
                UpdateLoadingBar();
                if (iEndTime == 0)
                    ShowLastPoint();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnHistoryGreeksByMin));
            }
        }

        /// <summary>
        /// 被動接收Greek
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <param name="objData"></param>
        private void OnGreeksData(string strSymbol, GreeksData objData)
        {
            // Runs on the service callback. It copies the fields that ProcessGreeksData reads into
            // a new GreeksData and queues it under the queue lock, leaving parsing and chart work
            // to that loop.
            try
            {

                GreeksData objNewData = new 
                    GreeksData( objData.Symbol);
                objNewData.Symbol = objData.Symbol;
                objNewData.TradingDay = objData.TradingDay;
                objNewData.TradingHours = objData.TradingHours;
                objNewData.Volatility = objData.Volatility;
                objNewData.CallD = objData.CallD;
                objNewData.PutD = objData.PutD;
                objNewData.VolatilityString = objData.VolatilityString;
                objNewData.CSkewString = objData.CSkewString;
                objNewData.PSkewString = objData.PSkewString;
                lock (m_quGreeksData)
                {
                    m_quGreeksData.Enqueue(objNewData);
                }
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnGreeksData));
            }
        }

        /// <summary>
        /// 處理GreekServer傳來的資料
        /// </summary>
        private void ProcessGreeksData()
        {
            while (true)
            {
                try
                {
                    // The only consumer of the Greeks queue. It feeds the IV and skew charts with
                    // live points using the same wait, close-flag and acceptance steps as the
                    // quote loops.
                    SpinWait.SpinUntil(() => m_quGreeksData.Count != 0 || m_bIsCloseThread);
                    if (m_bIsCloseThread) return;
                    GreeksData objData;
                    lock (m_quGreeksData)
                    {
                        objData = m_quGreeksData.Dequeue();
                    }


                    double doubCSkew;
                    double doubPSkew;
                    double doubVolatility;
                    string strTCoreSymbol;
                    DateTime dtmTimeStamp;
                    // The values reset to NaN for each item, so a "-" field shows as a gap in live
                    // data rather than repeating the last value as the history handlers do.
                    doubCSkew = doubPSkew = doubVolatility = double.NaN;
                    strTCoreSymbol = objData.Symbol;
                    if (!TechnicalChart.CheckAcceptSymbol(strTCoreSymbol))
                    {
                        continue;
                    }
                    if (!GlobalFunction.GetLocalTime(objData.TradingDay, objData.TradingHours, out dtmTimeStamp))
                    {
                        WriteLog($"time error!! Symbol:{strTCoreSymbol}, TradingDay:{objData.TradingDay}, TradingHours:{objData.TradingHours}");
                        continue;
                    }
                    if (VolatilityTrend2LiteModule.m_bIsDebugMode)
                        WriteLog($"Symbol:{strTCoreSymbol}, Date:{objData.TradingDay}, Time:{objData.TradingHours}, Volatility:{objData.Volatility}, CallD:{objData.CallD}, PutD:{objData.PutD}, VolatilityString:{objData.VolatilityString}, CSkewString:{objData.CSkewString}, PSkewString:{objData.PSkewString}");
                    if (objData.VolatilityString != "-")
                        doubVolatility = double.Parse(objData.VolatilityString);
                    if (objData.CSkewString != "-")
                        doubCSkew = double.Parse(objData.CSkewString);
                    if (objData.PSkewString != "-")
                        doubPSkew = double.Parse(objData.PSkewString);

                    if (GlobalFunction.CanDraw(m_arrTradingTimeInfo, dtmTimeStamp))
                    {
                        int intMaxSeriesCount = TechnicalChart.GetMaxSeriesCount();
                        lock (TechnicalChart)
                        {
                            switch (TechnicalChart)
                            {
                                case IVChart objChart:
                                    objChart.AddRealtimeData(strTCoreSymbol, dtmTimeStamp, doubVolatility);
                                    break;
                                case CPSkewChart objChart:
                                    objChart.AddRealtimeData(strTCoreSymbol, dtmTimeStamp, doubCSkew, doubPSkew);
                                    break;
                            }
                        }
                        int intMaxSeriesCountAfterPadding = TechnicalChart.GetMaxSeriesCount();
                        AutoMoveVisibleRange(intMaxSeriesCountAfterPadding, intMaxSeriesCount);
                    }
                }
                catch (Exception e)
                {
                    WriteLog($"{e}", true, nameof(ProcessGreeksData));
                }
            }
        }

        private void UpdateChartInterval()
        {
            try
            {
                // Applies Interval and IntervalType to the chart while keeping the same time span
                // in view. It records the time axis before and after the change, maps the old
                // view's start time to the first new index at or after it, and maps the old end
                // time to the last new index at or before it. For example, a 1-minute view from
                // index 60 at 10:00 to index 120 at 11:00 becomes, on a 5-minute axis, the indexes
                // of 10:00 and 11:00.
                WriteLog($"Interval:{Interval}, IntervalType:{IntervalType}");
                // Under the TCore quote type, the thirty-day window is offered for minute
                // intervals only.
                if (m_objIGobalSetting.QuoteType == QuoteTypeEnum.TCore)
                    this.IsShowThirtyDay = (IntervalType == IntervalType.Minute);


                if (m_arrTradingTimeInfo.Count != 0)
                {
                    int intStart = 0;
                    int intEnd = 0;
                    // VisibleRange returns a new IndexRange built from the model, captured here
                    // before the chart's interval changes.
                    var intervalSpan = VisibleRange as IndexRange;
                    // GetMaxLineTime gives the time axis of the longest line. Taking it before and
                    // after SetDisplayInterval yields the old axis and the new axis.
                    TechnicalChart.GetMaxLineTime(out SortedSet<DateTime> arrMaxTimeBak, out _);
                    TechnicalChart.SetDisplayInterval(Interval, IntervalType);
                    TechnicalChart.GetMaxLineTime(out SortedSet<DateTime> arrMaxTimeNew, out _);

                    if (arrMaxTimeBak == null)
                    {
                        WriteLog($"Invaild MaxTimeBakCount:{arrMaxTimeBak?.Count}, MaxTimeNew:{arrMaxTimeNew?.Count}");
                        return;
                    }

                    //取得秒數或分鐘第一個時間點的offset
                    if (intervalSpan.Min < arrMaxTimeBak.Count)
                    {
                        for (int i = 0; i < arrMaxTimeNew.Count; i++)
                        {
                            if (arrMaxTimeNew.ElementAt(i) >= arrMaxTimeBak.ElementAt(intervalSpan.Min))
                            {
                                intStart = i;
                                break;
                            }
                        }
                    }

                    //後面的點依照秒數或分鐘來決定終點
                    //從最後一個點一直去比較，找到小於或等於的時候當作終點
                    if (intervalSpan.Max < arrMaxTimeBak.Count)
                    {
                        for (int i = arrMaxTimeNew.Count - 1; i >= 0; i--)
                        {
                            if (arrMaxTimeNew.ElementAt(i) <= arrMaxTimeBak.ElementAt(intervalSpan.Max))
                            {
                                intEnd = i;
                                break;
                            }
                        }
                    }

                    //一開始可能幾筆資料時沒有點，會global error
                    else
					{
                        // When the old end sat in the blank space past the newest point, the new
                        // end is the new series length plus 20% of the span, the same padding
                        // ShowLastPoint uses.
                        intEnd = arrMaxTimeNew.Count;
                        int intOffsetNew = intEnd - intStart;
                        intEnd += Convert.ToInt32(intOffsetNew * 0.2);
                    }

                    // A zero start or end means no usable mapping was found, which also happens
                    // when the old view began at index 0. In that case the view simply jumps to
                    // the newest points.
                    if (intStart == 0 || intEnd == 0)
                    {
                        WriteLog($"show to last point");
                        ShowLastPoint();
                        return;
                    }

                    WriteLog($"MaxTimeBakCount:{arrMaxTimeBak.Count}, MaxTimeNew:{arrMaxTimeNew.Count}, iStart:{intStart}, iEnd:{intEnd}");
                    UpdateVisibleRange(intStart, intEnd);
                }
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
        }

        private void OnTimeAmount()
        {
            // Clears the mouse-down flag so that OnVisibleRange applies the range instead of
            // cancelling the window just chosen. It then reapplies the current range, letting
            // AdjustSciChartVisibleRange recompute it for the fixed days.
            m_bIsMouseDown = false;
            UpdateVisibleRange(m_objModel.VisibleRange.Min, m_objModel.VisibleRange.Max);
        }

        public void OnChartMouseLeave() => TechnicalChart.OnChartMouseLeave();

        private void OnChartMouseMove() => TechnicalChart.OnChartMouseMove();

        public void OnChartMouseDown() => m_bIsMouseDown = true;

        /// <summary>
        /// Mouse-down and mouse-up bracket a drag, and while the button is down a range change
        /// cancels a fixed-day window. Releasing the button re-checks missing data for the final
        /// start index.
        /// </summary>
        public void OnChartMouseUp()
        {
            m_bIsMouseDown = false;
            ProcessInsufficientData();
        }

        public void OnChartScrolling() => m_bIsMouseScrolling = true;

        /// <summary>
        /// Scrolling works like a drag: the flag blocks fixed-day windows while it is set, and the
        /// end of a scroll re-checks missing data.
        /// </summary>
        public void OnChartScrolled()
        {
            m_bIsMouseScrolling = false;
            ProcessInsufficientData();
        }

        /// <summary>
        /// 更新圖表資料
        /// </summary>
        /// <param name="strParam"></param>
        private void OnRefreshChartData(string strParam)
        {
            // Locks the screen, drops the chart's history cache when asked to reload, and
            // publishes on the refresh channel; subscribers to that channel carry out the reload.
            // If bool.Parse rejects the parameter, the exception is only logged and the screen is
            // not locked.
            try
            {
                bool bIsReload = bool.Parse(strParam);
                WriteLog($"IsReload:{bIsReload}");
                IsLockScreen = true;
                if (bIsReload) TechnicalChart.RemoveHistoryCache();
                m_objRefreshChartDataEventPlatform.Publish();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
        }

        /// <summary>
        /// 匯出Excel
        /// </summary>
        private void OnExportData()
        {
            // Exports the chart's source data to an .xlsx file. Before exporting, it widens the
            // fixed window to the longest span for the interval type: five days for seconds and
            // thirty days for minutes. A background task then waits until the chart stops loading,
            // restores the previous fixed window and range, and writes the file.
            try
            {
                Microsoft.Win32.SaveFileDialog objDialog = new Microsoft.Win32.SaveFileDialog();
                objDialog.FileName = m_objLanguageSupport.GetString("VolatilityTrend2Lite.AppName");
                objDialog.Filter = @"Excel(*.xlsx)|*.xlsx";
                if (objDialog.ShowDialog() == true)
                {
                    string strName;
                    ExcelHelper objExcel = new ExcelHelper();
                    TimeAmount TimeAmountBak = TimeAmount;
                    // The range is captured as a new IndexRange snapshot, so later range changes
                    // do not alter it.
                    var VisibleRangeBak = VisibleRange as IndexRange;
                    WriteLog();

                    switch (IntervalType)
                    {
                        case IntervalType.Second:
                            TimeAmount = TimeAmount.FiveDays;
                            break;
                        case IntervalType.Minute:
                            TimeAmount = TimeAmount.ThirtyDays;
                            break;
                        default:
                            break;
                    }

                    // IsExporting stays true for the whole background run and is cleared on both
                    // success and failure. A failure is shown in a message box titled with the app
                    // name.
                    IsExporting = true;
                    Task.Run(() =>
                    {
                        try
                        {
                            WriteLog($"waiting for restore complete");
                            SpinWait.SpinUntil(() => !TechnicalChart.IsLoading);
                            WriteLog($"restore complete");

                            TimeAmount = TimeAmountBak;
                            UpdateVisibleRange(VisibleRangeBak.Min, VisibleRangeBak.Max);

                            // The skew chart passes an empty sheet name; every other chart passes
                            // the name of its chart kind.
                            if (TechnicalChart.Chart == Chart.CPSkew)
                                strName = "";
                            else
                                strName = TechnicalChart.Chart.ToString();
                            objExcel.Export(objDialog.FileName, strName, TechnicalChart.GetSourceData(IntervalType));
                            IsExporting = false;
                        }
                        catch (Exception e)
                        {
                            IsExporting = false;
                            WriteLog($"{e}", true);
                            MessageBox.Show(e.Message, m_objLanguageSupport.GetString("VolatilityTrend2Lite.AppName"));
                        }
                    });
                }
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
        }

        /// <summary>
        /// 圖表滑鼠操作-更新ChartVisibleRange
        /// </summary>
        private void OnVisibleRange(int iMin, int iMax)
        {
            // A range change during a drag or scroll while a fixed-day window is on only cancels
            // the window, and the requested range is dropped. The TimeAmount setter then reapplies
            // the current range through OnTimeAmount, which clears the mouse-down flag so that
            // this second pass is applied.
            if (TimeAmount != TimeAmount.None && (m_bIsMouseDown || m_bIsMouseScrolling))
            {
                TimeAmount = TimeAmount.None;
                return;
            }
            AdjustSciChartVisibleRange(iMin, iMax);
        }

        /// <summary>
        /// 設定圖表屬性
        /// </summary>
        private void OnGraphPropertyChanged(string strName)
        {
            // Toggles the named line-visibility flag; unrecognised names are ignored.
            switch (strName)
            {
                case "ChartVerticalLineVisible":
                    ChartVerticalLineVisible = !ChartVerticalLineVisible;
                    break;
                case "ChartHorizontalLineVisible":
                    ChartHorizontalLineVisible = !ChartHorizontalLineVisible;
                    break;
                case "ChartCrossLineVisible":
                    ChartCrossLineVisible = !ChartCrossLineVisible;
                    break;
            }
        }

        /// <summary>
        /// 圖表滑鼠操作-檢視最後一個點
        /// </summary>
        private void OnGoToLastPoint()
        {
            try
            {
                WriteLog();
                // The fixed-day window is cleared first; otherwise AdjustSciChartVisibleRange
                // would replace the computed start with the day-based one.
                TimeAmount = TimeAmount.None;
                ShowLastPoint();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
        }

        /// <summary>
        /// 顯示最後一個點
        /// </summary>
        private void ShowLastPoint()
        {
            // Shows roughly one point per three pixels of control width, ending at the newest
            // point plus 20% padding. For example, 1000 points and a 600-wide control give 200
            // points, a start of 800 and an end of 1040. Without a size handler, the default width
            // of 300 gives 100 points. With only 50 points the start clamps to 0 and the end
            // becomes 60.
            try
            {
                int iStart, iEnd;
                Size controllerSize = new Size(300, 300); //預防取不到size

                int intMaxSeriesCount = TechnicalChart.GetMaxSeriesCount();
                if (OnGetControllerSize != null)
                    controllerSize = OnGetControllerSize();

                controllerSize.Width = controllerSize.Width / 3;

                iStart = intMaxSeriesCount - (int)controllerSize.Width;

                if (iStart < 0)
                    iStart = 0;

                int intOffset = intMaxSeriesCount - iStart;
                iEnd = intMaxSeriesCount + Convert.ToInt32(intOffset * 0.2);

                UpdateVisibleRange(iStart, iEnd);
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
        }

        /// <summary>
        /// 修改ChartVisibleRange (MVVM)
        /// </summary>
        /// <param name="iStart"></param>
        /// <param name="iEnd"></param>
        private void UpdateVisibleRange(int iStart, int iEnd)
        {
            // Every programmatic range change goes through here. The assignment runs synchronously
            // on the UI thread, so the caller waits until the VisibleRange setter has run
            // AdjustSciChartVisibleRange and the binding has been notified.
            Application.Current.Dispatcher.Invoke(() =>
            {
                VisibleRange = RangeFactory.NewRange(typeof(IndexRange), iStart, iEnd);
            });
        }

        private void OnModeChanged()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The skew chart does not support the percentage mode, so it receives None
                    // while Mode itself keeps the chosen value. The current visible range is
                    // passed to the chart along with the mode.
                    lock (TechnicalChart)
                    {
                        ChartMode enumMode = Mode;
                        //CPSkewChart does not support
                        if (TechnicalChart is CPSkewChart && enumMode == ChartMode.Percentage) enumMode = ChartMode.None;
                        TechnicalChart.SetMode(enumMode, m_objModel.VisibleRange.Min, m_objModel.VisibleRange.Max);
                    }
                }
                catch (Exception e)
                {
                    WriteLog($"{e}", true, nameof(OnModeChanged));
                }
            });
        }

        /// <summary>
        /// 圖表訊息訂閱-更新底線數據
        /// </summary>
        private void UpdateLine()
        {
            // Redraws the mode line for the current visible range, on the UI thread and under the
            // chart lock. In None mode there is nothing to redraw.
            if (Mode == ChartMode.None) return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    lock (TechnicalChart)
                    {
                        TechnicalChart.UpdateLine(m_objModel.VisibleRange.Min, m_objModel.VisibleRange.Max);
                    }
                }
                catch (Exception e)
                {
                    WriteLog($"{e}", true, nameof(UpdateLine));
                }
            });
        }

        /// <summary>
        /// 區間間隔改變
        /// </summary>
        /// <param name="iInterval"></param>
        /// <param name="enumIntervalType"></param>
        public void OnIntervalChanged(int iInterval, IntervalType enumIntervalType)
        {
            // Ignored while the screen is locked. The interval value is always stored. A switch
            // between seconds and minutes needs new history, so once months have been selected the
            // screen locks, the type is stored, the axis is re-bucketed and the month list is
            // republished to reload through OnMonthUpdated. Before any month selection, a type
            // change is not stored and only the interval is applied.
            if (this.IsLockScreen) return;
            m_objModel.Interval = iInterval;
            if (m_objModel.IntervalType != enumIntervalType && m_arrMonthBak != null)
            {
                IsLockScreen = true;
                m_objModel.IntervalType = enumIntervalType;
                UpdateChartInterval();
                WriteLog();
                m_objSelectionChangedEventPlatform.Publish(m_arrMonthBak);
            }
            else
            {
                UpdateChartInterval();
                ProcessInsufficientData();
            }
        }

        private void ProcessInsufficientData()
        {
            try
            {
                // Lets the chart decide, from the visible start index, whether earlier data must
                // be fetched. Failures, such as no chart existing yet, are only logged.
                TechnicalChart.ProcessInsufficientData(m_objModel.VisibleRange.Min);
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true);
            }
        }

        #region Theme Color
        /// <summary>
        /// 切換主題色
        /// </summary>
        /// <param name="objViewModel"></param>
        private void OnThemeColorMenuClicked(ThemeColorMenuViewModel objViewModel)
        {
            try
            {
                // Dark and Light recolour the chart and leave only the clicked entry checked. The
                // chosen type is written to the user settings file on every click, including other
                // types, and Initial reads it back the next time it runs.
                switch (objViewModel.ThemeColorType)
                {
                    case ThemeColor.Dark:
                    case ThemeColor.Light:
                        TechnicalChart.ResetColor(objViewModel.ThemeColorType);

                        ClearThemeColorMenuItemChecked();
                        objViewModel.IsChecked = true;
                        break;
                    default:
                        break;
                }

                TCoreAPI.Util.WriteString("VolatilityTrend2", "ThemeColorType", objViewModel.ThemeColorType.ToString(), VolatilityTrend2Lite.Utilities.GlobalDefine.USER_SETTING_PATH, "utf-8");
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(OnThemeColorMenuClicked));
            }
        }

        /// <summary>
        /// 清除主題色的Checked狀態
        /// </summary>
        private void ClearThemeColorMenuItemChecked()
        {
            // Unchecks every entry. It also runs when the chart reports its own setting change, so
            // custom colours leave no theme shown as selected.
            for (int i = 0; i < ThemeColorMenu.Count; i++)
            {
                ThemeColorMenuViewModel viewModel = ThemeColorMenu[i];
                if (viewModel != null)
                    viewModel.IsChecked = false;
            }
        }
        #endregion

        /// <summary>
        /// 開啟自訂圖表設定視窗
        /// </summary>
        private void OnOpenChartSetting()
        {
            try
            {
                // The dialog edits a deep clone, so cancelling leaves the current settings
                // untouched. On OK the clone replaces them and a refresh is published. The new
                // trading times take effect only when Initial runs GetCustomTradingTime again.
                ChartSettingView objChartSettingView = new ChartSettingView();
                objChartSettingView.DataContext = m_objChartSetting.DeepClone();
                if (objChartSettingView.ShowDialog() == true)
                {
                    m_objChartSetting = objChartSettingView.DataContext as ChartSettingViewModel;
                    WriteLog("chart setting changed");
                    m_objRefreshChartDataEventPlatform.Publish();
                }
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(this.OnOpenChartSetting));
            }
        }

        /// <summary>
        /// 找到最長時間的資料集來校正圖表
        /// </summary>
        private void FitChartTime()
        {
            try
            {
                // Aligns all lines to the longest time axis any line has, skipping the alignment
                // when there is none, and then redraws the mode line.
                TechnicalChart.GetMaxLineTime(out SortedSet<DateTime> arrMaxTime, out _);
                if (arrMaxTime != null)
                    TechnicalChart.FitChartTime(arrMaxTime);
                UpdateLine();
            }
            catch (Exception e)
            {
                WriteLog($"{e}", true, nameof(FitChartTime));
            }
        }

        /// <summary>
        /// 印出Log檔
        /// </summary>
        /// <param name="strMsg">附加訊息</param>
        /// <param name="bIsException">是否為例外報錯</param>
        /// <param name="strCallerName">呼叫函式名稱</param>
        private void WriteLog(string strMsg = "", bool bIsException = false, [CallerMemberName] string strCallerName = "")
        {
            // Prefixes each entry with the variety code, the unique key, the class name and the
            // calling method; CallerMemberName supplies the method name when none is passed. For
            // example, a call from Initial for code X and key 3 starts with
            // [X-3][VolatilityTrend2LiteViewModel]Initial().
            VolatilityTrend2LiteModule.WriteLog($"[{m_strVarietyNameCode}-{m_iUniKey}][VolatilityTrend2LiteViewModel]{strCallerName}() {strMsg}", bIsException);
        }
        #endregion ====事件方法====
    }
}
