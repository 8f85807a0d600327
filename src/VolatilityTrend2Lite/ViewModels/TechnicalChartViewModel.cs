/*
 * Keeps a set of named time-series lines for a SciChart line chart, fed by live ticks and by
 * history replies, and exposes them to WPF bindings through pass-through properties on a
 * TechnicalChart model. Raw values for each line are held in sorted stores per interval type
 * (second and minute), and the displayed XyDataSeries is rebuilt from those stores whenever the
 * display interval, mode or visible range changes. Live ticks enter through DrawLine, which
 * forward-fills gaps and stores the value, then either draws it at once or buffers it for the
 * one-second background loop started in the constructor. Displayed series are padded at the front
 * with NaN placeholder slots dated before 1980, and real points replace those slots matched by
 * time of day. Quote and history subscriptions are tracked per symbol so each is requested once,
 * and Dispose cancels them and ends the background loop.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Providers;
using VolatilityTrend2Lite.Utilities;

namespace VolatilityTrend2Lite.ViewModels
{
    /// <summary>
    /// The protected members (CreateLine, DrawLine, DrawLineRange, RestoreComplete,
    /// SubHistoryQuote, UnsubHistoryQuote) are the entry points through which lines are created and
    /// fed; the public members serve the view and its host for settings, range, mode and hover
    /// handling.
    /// </summary>
    public class TechnicalChartViewModel : BindableBase
    {
        #region - Property -

        /// <summary>
        /// Each bound property below reads and writes the matching member of m_objModel and raises
        /// PropertyChanged only when the new value differs, so assigning the same value again
        /// causes no binding refresh.
        /// </summary>
        public Chart Chart
        {
            get
            {
                return m_objModel.Chart;
            }
            set
            {
                if(m_objModel.Chart == value)return;
                m_objModel.Chart = value;
                RaisePropertyChanged("Chart");
            }

        }
        public double Height
        {
            get
            {
                return m_objModel.Height;
            }
            set
            {
                if (m_objModel.Height == value) return;
                m_objModel.Height = value;
                RaisePropertyChanged("Height");
            }
        }
        public bool IsLoading
        {
            get
            {
                return m_objModel.IsLoading;
            }
            set
            {
                if (m_objModel.IsLoading == value) return;
                m_objModel.IsLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        /// <summary>
        /// Backed by the model's ChartName, but the change notification is raised under the name
        /// "Title" so bindings to this property refresh.
        /// </summary>
        public string Title
        {
            get
            {
                return m_objModel.ChartName;
            }
            set
            {
                if (m_objModel.ChartName == value) return;
                m_objModel.ChartName = value;
                RaisePropertyChanged("Title");
            }
        }
        /// <summary>
        /// One renderable series per line; its DataSeries is the same object stored in
        /// m_mapDataSeries, so edits made there show on the chart.
        /// </summary>
        public ObservableCollection<LineRenderableSeriesViewModel> ChartSeries
        {
            get
            {
                return m_objModel.ChartSeries;
            }
            set
            {
                if (m_objModel.ChartSeries == value) return;
                m_objModel.ChartSeries = value;
                RaisePropertyChanged("ChartSeries");
            }
        }
        /// <summary>
        /// One control view model per line; its Name is the line's display name, which is the key
        /// used by settings, colors, hover values and annotation updates.
        /// </summary>
        public ObservableCollection<ChartLineControlViewModel> LineStatusItem
        {
            get
            {
                return m_objModel.LineStatusItem;
            }
            set
            {
                if (m_objModel.LineStatusItem == value) return;
                m_objModel.LineStatusItem = value;
                RaisePropertyChanged("LineStatusItem");
            }
        }
        /// <summary>
        /// Axis markers, one per line; UpdateAnnotations moves each marker's Y1 to the line's
        /// latest value.
        /// </summary>
        public ObservableCollection<AxisMarkerAnnotationViewModel> Annotations
        {
            get
            {
                return m_objModel.Annotations;
            }
            set
            {
                if (m_objModel.Annotations == value) return;
                m_objModel.Annotations = value;
                RaisePropertyChanged("Annotations");
            }
        }
        /// <summary>
        /// The constructor stores a YAxisLabelProvider here, and SetMode casts back to that type to
        /// switch percent labelling, so replacing it with another LabelProviderBase type makes that
        /// cast yield null.
        /// </summary>
        public LabelProviderBase YAxisLabelProvider
        {
            get
            {
                return m_objModel.YAxisLabelProvider;
            }
            set
            {
                if (m_objModel.YAxisLabelProvider == value) return;
                m_objModel.YAxisLabelProvider = value;
                RaisePropertyChanged("YAxisLabelProvider");
            }
        }
        /// <summary>
        /// Holds the chart's per-series values under the cursor; OnChartMouseMove reads SeriesInfo
        /// from it to fill the legend values.
        /// </summary>
        public ChartDataObject SeriesData
        {
            get
            {
                return m_objModel.SeriesData;
            }
            set
            {
                if (m_objModel.SeriesData == value) return;
                m_objModel.SeriesData = value;
                RaisePropertyChanged("SeriesData");
            }
        }
        public ICommand ClosePaneCommand { get; set; }
        /// <summary>
        /// Raised whenever any line's control raises its own SettingChanged, through the
        /// OnSettingChanged handler attached in CreateLine.
        /// </summary>
        public event Action SettingChanged;

        #endregion

        #region - Member Variable -

        private TechnicalChart m_objModel = new TechnicalChart();
        /// <summary>
        /// Taken from the module's static field when the instance is built; every subscribe,
        /// unsubscribe and cache call below goes through it.
        /// </summary>
        private Puzzle.Predefine.Interfaces.Services.Quote.IQuoteService m_objQuoteService = VolatilityTrend2LiteModule.m_objQuoteService;
        private ColorManager m_objColorManager = new ColorManager();
        /// <summary>
        /// ChartType.Normal selects the plain quote and K-line calls; any other value selects the
        /// Greeks calls.
        /// </summary>
        private ChartType m_enumChartType;
        /// <summary>
        /// Bar size in units of m_enumIntervalType, so 5 with IntervalType.Minute means five-minute
        /// bars; starts at 1 until SetDisplayInterval changes it.
        /// </summary>
        private int m_iInterval = 1;
        private IntervalType m_enumIntervalType;
        /// <summary>
        /// Display mode applied by CalculateMode; anything other than ChartMode.None rebases values
        /// against m_mapDatumValue.
        /// </summary>
        private ChartMode m_enumMode;
        private int m_iYAxisDecimalPoint;
        /// <summary>
        /// Number of trading days of NaN placeholder slots CreateBlankSpace builds: 5 when showing
        /// seconds, 30 when showing minutes.
        /// </summary>
        private readonly int m_iMaxDaysForSecond = 5;
        private readonly int m_iMaxDaysForMinute = 30;
        /// <summary>
        /// Set while the mouse is over the chart so live updates stop overwriting the legend values
        /// shown for the cursor position.
        /// </summary>
        private bool m_bIsMouseHover = false;
        protected int m_iUniKey;
        protected string m_strVarietyNameCode;
        protected string m_strClassName;
        /// <summary>
        /// Set by Dispose; the background loop checks it after each one-second sleep and returns.
        /// </summary>
        private bool m_bIsCloseThread = false;
        /// <summary>
        /// Trading sessions with OpenTime and CloseTime; used to size the placeholder slots, to
        /// count slots per day and to find the day's first slot.
        /// </summary>
        private List<TradingTimeInfo> m_arrTradingTimeInfo;
        /// <summary>
        /// Symbols with an active live-quote subscription; CheckAcceptSymbol and RemoveHistoryCache
        /// read this list.
        /// </summary>
        private List<string> m_arrSubQuote = new List<string>();
        /// <summary>
        /// Symbols with a pending second-history request, and below the minute-history ones;
        /// UpdateLoadingBar clears IsLoading only once both are empty.
        /// </summary>
        private List<string> m_arrSubSecHistoryQuote = new List<string>();
        private List<string> m_arrSubMinHistoryQuote = new List<string>();
        /// <summary>
        /// Baseline value per line for the Percentage and Changed modes, set by UpdateLine from the
        /// source value at the visible range start and cleared when the mode returns to None.
        /// </summary>
        private Dictionary<string, double> m_mapDatumValue = new Dictionary<string, double>();
        /// <summary>
        /// Time of the last flush of buffered OnBarClose points per line, used by the background
        /// loop to decide when the next bar is due.
        /// </summary>
        private Dictionary<string, DateTime> m_mapDelayCheckPoint = new Dictionary<string, DateTime>();
        /// <summary>
        /// Displayed series per line name; this dictionary is also the main lock object that nearly
        /// every method below takes before touching series.
        /// </summary>
        private Dictionary<string, XyDataSeries<DateTime, double>> m_mapDataSeries = new Dictionary<string, XyDataSeries<DateTime, double>>();
        private Dictionary<string, AxisMarkerAnnotationViewModel> m_mapAnnotations = new Dictionary<string, AxisMarkerAnnotationViewModel>();
        /// <summary>
        /// Request state per symbol and interval, keyed like "SYMBOL-Second"; holds the
        /// PiecewiseKey and QryIndex sent with history requests and the IsComplete flag.
        /// </summary>
        private Dictionary<string, SubHistoryInfo> m_mapSubHistoryInfo = new Dictionary<string, SubHistoryInfo>();
        private Dictionary<string, string> m_mapDisplayNameToSymbol = new Dictionary<string, string>();
        /// <summary>
        /// Last live tick (time and value) per line, used by DrawLine to forward-fill the seconds
        /// between two ticks.
        /// </summary>
        private Dictionary<string, LineData> m_mapReplenishInfo = new Dictionary<string, LineData>();
        /// <summary>
        /// Ticks held back for lines whose LineUpdateType is OnBarClose until the background loop
        /// or the next OnTick draw flushes them.
        /// </summary>
        private Dictionary<string, List<LineData>> m_mapDelayDrawData = new Dictionary<string, List<LineData>>();
        private Dictionary<string, ChartLineControlViewModel> m_mapLineStatus = new Dictionary<string, ChartLineControlViewModel>();
        /// <summary>
        /// Raw values per line and interval, keyed "name-Second" and "name-Minute" because an enum
        /// formats as its member name; a line named "A" gets keys "A-Second" and "A-Minute".
        /// Displayed series are always rebuilt from here.
        /// </summary>
        private Dictionary<string, SortedDictionary<DateTime, double>> m_mapSourceData = new Dictionary<string, SortedDictionary<DateTime, double>>();

        #endregion

        #region - Constructor -

        /// <summary>
        /// Stores the decimal places, sessions, chart type and starting interval type, creates
        /// empty bound collections, and fixes the Y-axis label format to iYAxisDecimalPoint places.
        /// </summary>
        public TechnicalChartViewModel(string strVarietyNameCode, int iUniKey, int iYAxisDecimalPoint, List<TradingTimeInfo> arrTradingTimeInfo, ChartType enumChartType, IntervalType enumIntervalType)
        {
            m_iUniKey = iUniKey;
            m_strVarietyNameCode = strVarietyNameCode;
            Annotations = new ObservableCollection<AxisMarkerAnnotationViewModel>();
            ChartSeries = new ObservableCollection<LineRenderableSeriesViewModel>();
            LineStatusItem = new ObservableCollection<ChartLineControlViewModel>();
            YAxisLabelProvider = new YAxisLabelProvider(iYAxisDecimalPoint);
            m_iYAxisDecimalPoint = iYAxisDecimalPoint;
            m_enumIntervalType = enumIntervalType;
            IsLoading = false;
            m_enumChartType = enumChartType;
            m_arrTradingTimeInfo = arrTradingTimeInfo;
            SeriesData = new ChartDataObject();
            // The delayed-draw loop starts as soon as the object exists and runs until Dispose
            // sets m_bIsCloseThread.
            Task.Factory.StartNew(ProcessDelayDrawLineToDataSeries);
        }

        #endregion

        #region - Protected Method -

        /// <summary>
        /// Builds everything one line needs: raw stores for both interval types, history request
        /// state for its symbol, a displayed series with placeholder slots, an axis marker and a
        /// legend control; then rebuilds from stored data and subscribes to live quotes.
        /// </summary>
        protected void CreateLine(string strSymbol, string strName)
        {
            try
            {
                // A second call with a display name that already has a series does nothing, not
                // even a subscription for a different symbol.
                if (m_mapDataSeries.ContainsKey(strName))
                    return;
                LineRenderableSeriesViewModel objRender = new LineRenderableSeriesViewModel();
                ChartLineControlViewModel objControl = new ChartLineControlViewModel();
                AxisMarkerAnnotationViewModel objAnnotation = new AxisMarkerAnnotationViewModel();
                m_mapDisplayNameToSymbol[strName] = strSymbol;

                // Raw stores are keyed by display name while history state is keyed by symbol, so
                // two lines sharing a symbol share one PiecewiseKey and QryIndex.
                string strTempKey = string.Format("{0}-{1}", strName, IntervalType.Second);
                if (!m_mapSourceData.ContainsKey(strTempKey))
                    m_mapSourceData[strTempKey] = new SortedDictionary<DateTime, double>();

                strTempKey = string.Format("{0}-{1}", strName, IntervalType.Minute);
                if (!m_mapSourceData.ContainsKey(strTempKey))
                    m_mapSourceData[strTempKey] = new SortedDictionary<DateTime, double>();

                // A fresh GUID is made only when the symbol has no entry yet; CheckAcceptHistory
                // rejects history replies whose key differs from it.
                strTempKey = string.Format("{0}-{1}", strSymbol, IntervalType.Second);
                if (!m_mapSubHistoryInfo.ContainsKey(strTempKey))
                    m_mapSubHistoryInfo[strTempKey] = new SubHistoryInfo() { PiecewiseKey = Guid.NewGuid().ToString() };

                strTempKey = string.Format("{0}-{1}", strSymbol, IntervalType.Minute);
                if (!m_mapSubHistoryInfo.ContainsKey(strTempKey))
                    m_mapSubHistoryInfo[strTempKey] = new SubHistoryInfo() { PiecewiseKey = Guid.NewGuid().ToString() };

                // Written under the lock because the background loop and Draw read this dictionary
                // from other threads.
                lock (m_mapDataSeries)
                {
                    m_mapDataSeries[strName] = new XyDataSeries<DateTime, double>();
                }
                objRender.DataSeries = m_mapDataSeries[strName];
                objRender.DataSeries.SeriesName = strName;
                ChartSeries.Add(objRender);

                m_mapAnnotations[strName] = objAnnotation;
                Annotations.Add(objAnnotation);

                // Each new line takes the next color from the color manager; the two true
                // arguments start the line and its marker visible.
                objControl.Initial(m_strVarietyNameCode, strName, m_objColorManager.GetColor(), true, true, objRender,objAnnotation);
                objControl.SettingChanged += OnSettingChanged;
                m_mapLineStatus[strName] = objControl;
                LineStatusItem.Add(objControl);

                // ClearLine leaves m_mapSourceData in place, so a line recreated under the same
                // name gets its earlier values back here; a brand-new line only gets placeholder
                // slots.
                RestoreSourceData(strName);
                SubQuote(strSymbol);
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        private void OnSettingChanged()
        {
            SettingChanged?.Invoke();
        }
        /// <summary>
        /// Detaches the SettingChanged handlers before dropping the controls, then empties the
        /// displayed series and bound collections; raw data, history state, subscriptions and
        /// last-tick info are kept.
        /// </summary>
        public void ClearLine()
        {
            try
            {
                lock (m_mapDataSeries)
                {
                    foreach (var item in LineStatusItem)
                        item.SettingChanged -= OnSettingChanged;
                    ChartSeries.Clear();
                    m_mapDataSeries.Clear();
                    LineStatusItem.Clear();
                    Annotations.Clear();
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Writes one raw value into the store for the given interval type; a second write at the
        /// same time replaces the first. Minute times go through ConvertToMinTime before use as the
        /// key, and a line without a store is only logged.
        /// </summary>
        public void AddValue(string strName,DateTime daTime,double dValue,IntervalType enumType)
        {
            try
            {
                lock (m_mapDataSeries)
                {
                    string strTempKey = string.Format("{0}-{1}", strName, enumType);
                    if (enumType == IntervalType.Minute)
                        daTime = GlobalFunction.ConvertToMinTime(daTime);
                    if (m_mapSourceData.ContainsKey(strTempKey))
                    {
                        SortedDictionary<DateTime, double> sotMapData = m_mapSourceData[strTempKey];
                        sotMapData[daTime] = dValue;
                    }
                    else
                        WriteLog("cannot find " + strName + " in SourceData");
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Entry point for a live tick: fills every second since the previous tick with the
        /// previous value, records the new tick as the last one, stores it in both raw stores and
        /// sends it on to be drawn. Example: last tick 10:00:01 = 5, new tick 10:00:04 = 6 writes
        /// 10:00:01, 10:00:02 and 10:00:03 as 5, then 10:00:04 as 6.
        /// </summary>
        protected void DrawLine(string strName, DateTime daTime, double dValue)
        {
            lock(m_mapDataSeries)
            {
                try
                {
                    // The first tick of a line has nothing to fill from, so only an empty LineData
                    // is created for it.
                    if (m_mapReplenishInfo.ContainsKey(strName))
                        ReplenishTime(strName, m_mapReplenishInfo[strName].TradeingTime, daTime, m_mapReplenishInfo[strName].Value);
                    else
                        m_mapReplenishInfo[strName] = new LineData();

                    m_mapReplenishInfo[strName].TradeingTime = daTime;
                    m_mapReplenishInfo[strName].Value = dValue;
                    AddValue(strName, daTime, dValue, IntervalType.Second);
                    AddValue(strName, daTime, dValue, IntervalType.Minute);
                    DrawLineToDataSeries(strName, daTime, dValue);
                }
                catch (Exception ex)
                {
                    WriteLog($"{ex}", true);
                }
            }
        }
        /// <summary>
        /// Routes a point by the line's LineUpdateType: OnTick draws immediately, OnBarClose adds
        /// the point to the buffer that the background loop flushes once per bar.
        /// </summary>
        private void DrawLineToDataSeries(string strName,DateTime daTime,double dValue)
        {
            try
            {
                lock (m_mapDelayDrawData)
                {
                    if (!m_mapDelayDrawData.ContainsKey(strName))
                        m_mapDelayDrawData[strName] = new List<LineData>();
                    if (m_mapLineStatus.ContainsKey(strName))
                    {
                        switch (m_mapLineStatus[strName].LineUpdateType)
                        {
                            case LineUpdateType.OnTick:
                                // Buffered points are drawn first so that after a switch from
                                // OnBarClose to OnTick the older points reach the series before
                                // the new one.
                                FlushDelayData(strName, m_mapDelayDrawData[strName]);
                                Draw(strName, daTime, dValue, true);
                                break;
                            case LineUpdateType.OnBarClose:
                                m_mapDelayDrawData[strName].Add(new LineData() { TradeingTime = daTime, Value = dValue });
                                break;
                        }
                    }
                    else
                        WriteLog("cannot find key:" + strName);
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Background loop started by the constructor: once a second it checks every buffered line
        /// and flushes those whose bar period has passed since their last flush.
        /// </summary>
        private void ProcessDelayDrawLineToDataSeries()
        {
            try
            {
                while(true)
                {
                    // Takes m_mapDataSeries before m_mapDelayDrawData, the same order DrawLine and
                    // DrawLineToDataSeries use, so the two paths cannot each hold one lock while
                    // waiting for the other.
                    lock (m_mapDataSeries)
                    lock (m_mapDelayDrawData)
                    {
                        foreach (var item in m_mapDelayDrawData)
                        {
                            string strName = item.Key;
                            bool bIsNeedFlushData = false;
                            if (m_mapDelayCheckPoint.ContainsKey(strName))
                            {
                                // Bar length in seconds: Second interval 5 gives 5 s, Minute
                                // interval 5 gives 300 s.
                                int iTempInterval = m_enumIntervalType == IntervalType.Second ? m_iInterval : 60 * m_iInterval;
                                DateTime daTempTime = m_mapDelayCheckPoint[strName].AddSeconds(iTempInterval);
                                bIsNeedFlushData = DateTime.Now >= daTempTime;
                            }
                            else
                                bIsNeedFlushData = true;
                            if (bIsNeedFlushData)
                            {
                                m_mapDelayCheckPoint[item.Key] = DateTime.Now;
                                FlushDelayData(strName, item.Value);
                            }
                        }
                    }
                    // The exit flag is read only after the sleep, so the loop ends up to a second
                    // after Dispose.
                    Thread.Sleep(1000);
                    if (m_bIsCloseThread)
                        return;
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Collapses buffered ticks into bar times, where the last tick in each bar wins, and draws
        /// the bars in time order. Example with 5-second bars: 10:00:01 = 5, 10:00:03 = 6, 10:00:07
        /// = 7 become 10:00:05 = 6 and 10:00:10 = 7.
        /// </summary>
        private void FlushDelayData(string strName,List<LineData> arrData)
        {
            try
            {
                if (arrData.Count == 0)
                    return;

                    SortedDictionary<DateTime, double> sotTempData = new SortedDictionary<DateTime, double>();
                    foreach (var item in arrData)
                    {
                        DateTime daTempTime = AdjustPeriodTime(item.TradeingTime, m_iInterval);
                        sotTempData[daTempTime] = item.Value;
                    }
                    foreach (var item in sotTempData)
                        Draw(strName, item.Key, item.Value, true);

                // Resetting the check point here also delays the background loop's next flush of
                // this line by a full bar, even when the flush came from an OnTick draw.
                m_mapDelayCheckPoint[strName] = DateTime.Now;
                arrData.Clear();
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Walks one second at a time from daLastTime up to, but not including, daTime and stores
        /// and draws dValue at each second that CanDraw accepts; a gap of one hour means 3600
        /// steps.
        /// </summary>
        private void ReplenishTime(string strName,DateTime daLastTime,DateTime daTime,double dValue)
        {
            try
            {
                while (daLastTime < daTime)
                {
                    if (!GlobalFunction.CanDraw(m_arrTradingTimeInfo, daLastTime))
                    {
                        daLastTime = daLastTime.AddSeconds(1);
                        continue;
                    }
                    AddValue(strName, daLastTime, dValue, IntervalType.Second);
                    AddValue(strName, daLastTime, dValue, IntervalType.Minute);
                    DrawLineToDataSeries(strName, daLastTime, dValue);
                    daLastTime = daLastTime.AddSeconds(1);
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Marks the symbol's history for this interval type as fully loaded, after which
        /// SubHistoryQuote returns true without sending a new request.
        /// </summary>
        protected void RestoreComplete(string strSymbol,IntervalType enumType)
        {
            try
            {
                string strTempKey = string.Format("{0}-{1}", strSymbol, enumType);
                if (m_mapSubHistoryInfo.ContainsKey(strTempKey))
                {
                    SubHistoryInfo objInfo = m_mapSubHistoryInfo[strTempKey];
                    objInfo.IsComplete = true;
                    WriteLog($"restore the history completely. Symbol:{strSymbol}, Type:{enumType}");
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Applies a block of history values: stores them raw, and when their interval type is the
        /// one on screen, merges them into the tail of the displayed series and moves the axis
        /// marker to the last value.
        /// </summary>
        protected void DrawLineRange(string strName, IntervalType enumType, List<LineData> arrData)
        {
            lock (m_mapDataSeries)
            {
                try
                {
                    if (arrData == null || arrData.Count == 0)
                        return;
                    foreach (var item in arrData)
                        AddValue(strName, item.TradeingTime, item.Value, enumType);
                    // History for the other interval type is stored only; it reaches the screen
                    // later through RestoreSourceData when the display interval changes.
                    if (m_enumIntervalType == enumType && m_mapDataSeries.ContainsKey(strName))
                    {
                        XyDataSeries<DateTime, double> mapSeries = m_mapDataSeries[strName];
                        using (mapSeries.SuspendUpdates())
                        {
                            // GetStartIndex gives the first real point, or the last slot when the
                            // series holds only placeholders.
                            int iStartIndex = GetStartIndex(mapSeries);
                            SortedDictionary<DateTime, double> sotData = new SortedDictionary<DateTime, double>();
                            for (int i = 0; i < arrData.Count; i++)
                            {
                                DateTime daTempTime = AdjustPeriodTime(arrData[i].TradeingTime, m_iInterval);
                                sotData[daTempTime] = arrData[i].Value;
                            }
                            List<DateTime> arrNewKey = sotData.Keys.ToList();

                            // No real data yet: the slot whose time of day equals the newest
                            // history bar is found and everything after it is dropped, then the
                            // last N slots, N being the number of history bars, are replaced by
                            // the history bars.
                            if (mapSeries.XValues[iStartIndex].Year < 1980)
                            {
                                for (int i = mapSeries.XValues.Count - 1; i >= 0; i--)
                                {
                                    if (mapSeries.XValues[i].ToString("HH:mm:ss") == arrNewKey[sotData.Keys.Count-1].ToString("HH:mm:ss"))
                                    {
                                        mapSeries.RemoveRange(i + 1, mapSeries.XValues.Count - i - 1);
                                        break;
                                    }
                                }
                                mapSeries.RemoveRange(mapSeries.Count-sotData.Keys.Count, sotData.Keys.Count);
                                mapSeries.InsertRange(mapSeries.Count, sotData.Keys, sotData.Values);
                            }
                            else
                            {
                                // Real data exists: its points are merged with the history bars,
                                // and iTempCount counts bars at times not already present.
                                // Example: 100 real points from index 18000 plus 30 new bar times
                                // move the start to 17970, so 130 entries (30 placeholders and the
                                // 100 points) are replaced by the 130 merged ones.
                                SortedDictionary<DateTime, double> sotTempData = new SortedDictionary<DateTime, double>();
                                int iTempCount = 0;
                                for (int i = iStartIndex; i < mapSeries.XValues.Count; i++)
                                    sotTempData[mapSeries.XValues[i]] = mapSeries.YValues[i];
                                for (int i = 0; i < arrNewKey.Count; i++)
                                {
                                    if (!sotTempData.ContainsKey(arrNewKey[i])) iTempCount++;
                                    sotTempData[arrNewKey[i]] = sotData[arrNewKey[i]];
                                }
                                iStartIndex -= iTempCount;
                                mapSeries.RemoveRange(iStartIndex, mapSeries.XValues.Count - iStartIndex);
                                mapSeries.InsertRange(mapSeries.Count, sotTempData.Keys, sotTempData.Values);
                            }
                            // The marker is set from the series' last Y value, which may be a live
                            // point newer than the history block.
                            if (mapSeries.Count!=0 ) UpdateAnnotations(strName, mapSeries.YValues[mapSeries.Count - 1]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog($"{ex}", true);
                }
            }            
        }
        /// <summary>
        /// Changing the bar size or interval type rebuilds every line from its raw store for the
        /// new setting; calling it with the current values changes nothing.
        /// </summary>
        public void SetDisplayInterval(int iInterval,IntervalType enumType)
        {
            lock(m_mapDataSeries)
            {
                try
                {
                    List<KeyValuePair<string, XyDataSeries<DateTime, double>>> arrTempKey = m_mapDataSeries.ToList();

                    if (m_iInterval != iInterval || m_enumIntervalType != enumType)
                    {
                        m_iInterval = iInterval;
                        m_enumIntervalType = enumType;
                        for (int i = 0;i< arrTempKey.Count;i++)
                            RestoreSourceData(arrTempKey[i].Key);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog($"{ex}", true);
                }
            }            
        }
        /// <summary>
        /// Rebuilds every displayed line from its raw store for the current interval type, bar size
        /// and mode.
        /// </summary>
        public void RefreshLine()
        {
            lock (m_mapDataSeries)
            {
                try
                {
                    List<KeyValuePair<string, XyDataSeries<DateTime, double>>> arrTempKey = m_mapDataSeries.ToList();
                    for (int i = 0; i < arrTempKey.Count; i++)
                        RestoreSourceData(arrTempKey[i].Key);
                }
                catch (Exception ex)
                {
                    WriteLog($"{ex}", true);
                }
            }
        }
        /// <summary>
        /// Puts one point into a line's displayed series at its bar time, with the current mode
        /// applied: appended after the last point, placed among placeholders when earlier than the
        /// first real point, or otherwise written over the value at that time. Realtime calls also
        /// move the marker and legend value.
        /// </summary>
        private void Draw(string strName, DateTime daTime, double dValue, bool bIsRealTime = false)
        {
            try
            {
                double dTempValue = double.NaN;
                int iStartIndex;
                XyDataSeries<DateTime, double> mapDataSeries;
                lock (m_mapDataSeries)
                {
                    if (!m_mapDataSeries.ContainsKey(strName) || string.IsNullOrEmpty(strName))
                        return;
                    mapDataSeries = m_mapDataSeries[strName];
                }
                iStartIndex = GetStartIndex(mapDataSeries);
                daTime = AdjustPeriodTime(daTime, m_iInterval);
                dTempValue = CalculateMode(strName, dValue);
                // While the series' last slot is still a placeholder, the placeholder matching the
                // new point's time of day and all after it are removed, so real data continues
                // directly after the placeholder just before that time. Example: a tick at
                // 09:30:00 removes placeholders from 1979-12-31 09:30:00 onward and is appended
                // after 09:29:59.
                if (mapDataSeries.XValues.Count > 0 && mapDataSeries.XValues[mapDataSeries.XValues.Count - 1].Year < 1980)
                {
                    for (int i = mapDataSeries.XValues.Count - 1; i >= 0; i--)
                    {
                        if (mapDataSeries.XValues[i].ToString("HH:mm:ss") == daTime.ToString("HH:mm:ss"))
                        {
                            mapDataSeries.RemoveRange(i, mapDataSeries.XValues.Count - i);
                            break;
                        }
                    }
                }                

                if (mapDataSeries.XValues.Count == 0 || mapDataSeries.XValues[mapDataSeries.XValues.Count - 1] < daTime)
                    mapDataSeries.Append(daTime, dTempValue);
                else if (mapDataSeries.XValues[iStartIndex] > daTime)
                {
                    // A point earlier than the first real one replaces the placeholders from the
                    // slot with the same time of day up to the first real point; with no such slot
                    // nothing is drawn.
                    for (int i = iStartIndex - 1; i >= 0; i--)
                    {
                        if (mapDataSeries.XValues[i].ToString("HH:mm:ss") == daTime.ToString("HH:mm:ss"))
                        {
                            mapDataSeries.RemoveRange(i, iStartIndex - i);
                            mapDataSeries.Insert(i, daTime, dTempValue);
                            break;
                        }
                    }
                }
                else
                    mapDataSeries.Update(daTime, dTempValue);
                // Rebuild calls pass false so only the final, realtime draw moves the marker and
                // legend value.
                if (bIsRealTime)
                    UpdateAnnotations(strName, dTempValue);
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// The marker always follows the value; the legend text is changed only when the mouse is
        /// not over the chart, so cursor values stay visible while hovering.
        /// </summary>
        private void UpdateAnnotations(string strName,double dValue)
        {
            try
            {
                if (m_mapAnnotations.ContainsKey(strName))
                {
                    m_mapAnnotations[strName].Y1 = dValue;
                    if (!m_bIsMouseHover)
                    {
                        for (int i = 0; i < LineStatusItem.Count; i++)
                        {
                            if (LineStatusItem[i].Name == strName)
                            {
                                LineStatusItem[i].Value = ConvertValueToString(dValue);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Rounds a time up to the end of its bar, so a bar is labelled by its closing time.
        /// Seconds with interval 5: 10:00:07 becomes 10:00:10, 10:00:58 becomes 10:01:00, 10:00:05
        /// stays. Minutes with interval 5: 10:07:30 becomes 10:10:00, 10:05:00 stays.
        /// </summary>
        private DateTime AdjustPeriodTime(DateTime objTime, int iInterval)
        {
            int iSecond;
            int iOffeset;
            int iPeriod;
            DateTime daResult;
            if (m_enumIntervalType == IntervalType.Second)
            {
                iPeriod = objTime.Second;
                // With a one-second bar the period equals the second itself, so the offset is zero
                // and the time is returned unchanged.
                if (iInterval != 1)
                {
                    int iTempPeriod = (int)Math.Ceiling((decimal)objTime.Second / iInterval);
                    iPeriod = iTempPeriod * iInterval;
                }
                iOffeset = iPeriod - objTime.Second;
                daResult = objTime.AddSeconds(iOffeset);
            }
            else
            {
                // Any seconds push the time into the next minute before rounding, so 10:04:01 is
                // in the bar ending 10:05:00 while 10:04:00 stays in the bar ending 10:04:00.
                if (objTime.Second != 0)
                    objTime = objTime.AddMinutes(1);
                int iTempPeriod = (int)Math.Ceiling((decimal)objTime.Minute / iInterval);
                iPeriod = iTempPeriod * iInterval;
                objTime = objTime.AddSeconds(objTime.Second * -1);
                iOffeset = iPeriod - objTime.Minute;
                daResult = objTime.AddMinutes(iOffeset);
            }

            return daResult;
        }
        /// <summary>
        /// Largest slot count over all lines, placeholder slots included; read without taking the
        /// series lock.
        /// </summary>
        public int GetMaxSeriesCount()
        {
            int iMaxCount = 0;
            try
            {
                foreach (var item in m_mapDataSeries)
                    if (iMaxCount < item.Value.Count)
                        iMaxCount = item.Value.Count;
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
            return iMaxCount;
        }
        /// <summary>
        /// Rebuilds every series on the given time set: all times are first filled with NaN, then
        /// each old value is written back at its own time, so lines with fewer points share the X
        /// axis of the longest one.
        /// </summary>
        public void FitChartTime(SortedSet<DateTime> arrTime)
        {
            try
            {
                lock(m_mapDataSeries)
                {
                    foreach (var objPair in m_mapDataSeries)
                    {
                        XyDataSeries<DateTime, double> mapSeries = objPair.Value;
                        using (mapSeries.SuspendUpdates())
                        {
                            IDataSeries<DateTime, double> mapSeriesClone = mapSeries.Clone();
                            SortedDictionary<DateTime, double> sotData = new SortedDictionary<DateTime, double>();
                            foreach (var item in arrTime)
                                sotData[item] = double.NaN;
                            mapSeries.Clear();
                            mapSeries.InsertRange(0, sotData.Keys, sotData.Values);
                            for (int i = 0; i < mapSeriesClone.XValues.Count; i++)
                                mapSeries.Update(mapSeriesClone.XValues[i], mapSeriesClone.YValues[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Gathers the X values of the lines with the most real points for FitChartTime; a line is
        /// skipped only when it has fewer real points than the largest seen so far, so the set can
        /// hold times from several lines. It is null when there are no lines.
        /// </summary>
        public void GetMaxLineTime(out SortedSet<DateTime> arrMaxTime,out int iValidCount)
        {
            lock (m_mapDataSeries)
            {
                iValidCount = 0;
                if (m_mapDataSeries.Count == 0)
                    arrMaxTime = null;
                else
                    arrMaxTime = new SortedSet<DateTime>();
                foreach (var item in m_mapDataSeries)
                {
                    int iStartIndex = GetStartIndex(item.Value);
                    int iCount = item.Value.Count - iStartIndex;
                    if (iValidCount > iCount)
                        continue;
                    iValidCount = iCount;
                    foreach (var iterTime in item.Value.XValues.ToList())
                        arrMaxTime.Add(iterTime);
                }
            }            
        }
        /// <summary>
        /// Rebuilds one displayed line from its raw store: clears it, lays down placeholder slots,
        /// and replaces the tail of those slots with the stored values bucketed into bars with the
        /// current mode applied.
        /// </summary>
        private void RestoreSourceData(string strName)
        {
            try
            {
                lock (m_mapDataSeries)
                {
                    string strTempKey = string.Format("{0}-{1}", strName, m_enumIntervalType);
                    if (m_mapDataSeries.ContainsKey(strName) && m_mapSourceData.ContainsKey(strTempKey))
                    {
                        List<KeyValuePair<DateTime, double>> arrSourceData = m_mapSourceData[strTempKey].ToList();
                        XyDataSeries<DateTime, double> mapSeries = m_mapDataSeries[strName];
                        using (mapSeries.SuspendUpdates())
                        {
                            // With an empty raw store the line ends up holding only NaN
                            // placeholders.
                            mapSeries.Clear();
                            CreateBlankSpace(mapSeries);
                            if (arrSourceData.Count != 0)
                            {
                                SortedDictionary<DateTime, double> sotTempData = new SortedDictionary<DateTime, double>();
                                KeyValuePair<DateTime, double> objLastData = arrSourceData[arrSourceData.Count - 1];
                                
                                // The placeholder whose time of day matches the newest stored bar
                                // is found, and the slots from it up to, but not including, the
                                // final slot are removed before the bars are written.
                                for (int i = mapSeries.Count - 1; i >= 0; i--)
                                {
                                    DateTime daTempTime = AdjustPeriodTime(arrSourceData[arrSourceData.Count - 1].Key, m_iInterval);
                                    if (mapSeries.XValues[i].ToString("HH:mm:ss") == (daTempTime.ToString("HH:mm:ss")))
                                    {
                                        mapSeries.RemoveRange(i, mapSeries.Count - i - 1);
                                        break;
                                    }
                                }
                                // Bars are built from the raw values; with several raw values in
                                // one bar, the latest one wins because the store is iterated in
                                // time order.
                                for (int i = 0; i < arrSourceData.Count; i++)
                                {
                                    DateTime daTempTime = AdjustPeriodTime(arrSourceData[i].Key, m_iInterval);
                                    sotTempData[daTempTime] = CalculateMode(strName, arrSourceData[i].Value);
                                }
                                // As many trailing slots as there are bars are removed and the
                                // bars appended, so the stored data takes the place of the newest
                                // placeholders.
                                mapSeries.RemoveRange(mapSeries.Count - sotTempData.Count, sotTempData.Count);
                                mapSeries.InsertRange(mapSeries.Count, sotTempData.Keys, sotTempData.Values);
                                // The newest raw value is drawn again as realtime so the marker
                                // and legend show it.
                                Draw(strName, objLastData.Key, objLastData.Value, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Returns, per line currently shown, the raw store for the requested interval type; the
        /// dictionaries returned are the stored ones themselves, so changes to them change this
        /// view model's data.
        /// </summary>
        public Dictionary<string, SortedDictionary<DateTime, double>> GetSourceData(IntervalType enumType)
        {
            List<KeyValuePair<string, XyDataSeries<DateTime, double>>> arrTempData = m_mapDataSeries.ToList();
            Dictionary<string, SortedDictionary<DateTime, double>> mapSourceData = new Dictionary<string, SortedDictionary<DateTime, double>>();
            for (int i = 0; i < arrTempData.Count; i++)
            {
                string strTempKey = string.Format("{0}-{1}", arrTempData[i].Key, enumType);
                if (m_mapSourceData.ContainsKey(strTempKey))
                    mapSourceData[arrTempData[i].Key] = m_mapSourceData[strTempKey];
            }
            return mapSourceData;
        }
        /// <summary>
        /// Serializes each line's display settings to a JSON object keyed by the control's member
        /// names; SetSetting reads the same keys back.
        /// </summary>
        public JArray GetSetting()
        {
            JArray arrResult = new JArray();
            for (int i = 0; i < LineStatusItem.Count; i++)
            {
                JObject objInfo = new JObject();
                // Invoke blocks until the UI thread has run the lambda, so the loop index it
                // captures is still the current one.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    objInfo["Name"] = LineStatusItem[i].Name;
                    objInfo["LineColor"] = LineStatusItem[i].LineColor.Color.ToString();
                    objInfo["LineThickness"] = LineStatusItem[i].LineThickness;
                    objInfo["IsLineVisible"] = LineStatusItem[i].IsLineVisible;
                    objInfo["IsAnnotationVisible"] = LineStatusItem[i].IsAnnotationVisible;
                    objInfo["LineType"] = LineStatusItem[i].LineType.ToString();
                    objInfo["LineUpdateType"] = LineStatusItem[i].LineUpdateType.ToString();
                });
                arrResult.Add(objInfo);
            }
            return arrResult;
        }
        /// <summary>
        /// Applies saved line settings on the UI thread, matching entries to lines by Name; entries
        /// for unknown names are ignored. LineType defaults to Solid and LineUpdateType to OnTick
        /// when missing, while a missing color, thickness or visibility value throws and stops the
        /// remaining entries.
        /// </summary>
        public void SetSetting(JArray arrData)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (arrData == null)
                    {
                        WriteLog("data is null");
                        return;
                    }
                    for (int i = 0; i < arrData.Count; i++)
                    {
                        JObject objInfo = arrData[i] as JObject;
                        for (int j = 0; j < LineStatusItem.Count; j++)
                        {
                            if (LineStatusItem[j].Name == (string)objInfo["Name"])
                            {
                                LineType enumLineStyle = JsonHelper.GetSafeJsonEnumData<LineType>(objInfo,"LineType", LineType.Solid);
                                LineStatusItem[j].SetLineStyle((Color)ColorConverter.ConvertFromString(((string)objInfo["LineColor"])), (int)objInfo["LineThickness"],
                                    enumLineStyle);
                                LineStatusItem[j].SetLineVisible((bool)objInfo["IsLineVisible"], (bool)objInfo["IsAnnotationVisible"]);
                                LineStatusItem[j].LineUpdateType = JsonHelper.GetSafeJsonEnumData<LineUpdateType>(objInfo, "LineUpdateType", LineUpdateType.OnTick);
                                break;
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    WriteLog($"{ex}", true);
                }
            });
        }
        /// <summary>
        /// Returns the series index at which a window of iDay trading days starts, counted back
        /// from the current day's first slot by a fixed number of slots per day. Example: one
        /// 09:00–10:00 session at 1-second bars gives 3600 slots per day; with the current day's
        /// first slot at index 20000 and iDay cast to 5, the result is 20000 - 4*3600 = 5600.
        /// </summary>
        public int GetStartIndexByDays(TimeAmount iDay)
        {
            int iNumOfDay;
            int iCurrent;
            try
            {
                iNumOfDay = 0;
                iCurrent = 0;
                XyDataSeries<DateTime, double> mapDataSeries = null;
                DateTime datumTime;

                // Only the first line's series is used; all lines share the same slot layout built
                // by CreateBlankSpace.
                foreach (var item in m_mapDataSeries)
                {
                    mapDataSeries = item.Value;
                    break;
                }
                if (mapDataSeries == null || mapDataSeries.Count == 0)
                    return 0;
                if (!GetOpenTime(out datumTime))
                    return 0;

                for (int i = 0; i < m_arrTradingTimeInfo.Count; i++)
                {
                    if (m_enumIntervalType == IntervalType.Second)
                    {
                        // Second bars: a 09:00:00–11:30:00 session is 9000 seconds, so 9000 slots
                        // at interval 1 or 1800 at interval 5.
                        int iInterval = (int)(m_arrTradingTimeInfo[i].CloseTime - m_arrTradingTimeInfo[i].OpenTime).TotalSeconds;
                        iInterval /= m_iInterval;
                        iNumOfDay += iInterval;
                    }
                    else
                    {
                        // Minute bars: seconds are cut from both ends before counting, so
                        // 09:00:30–11:30:00 counts as 150 minutes.
                        DateTime daBegin;
                        DateTime daEnd;
                        int iInterval;
                        daBegin = m_arrTradingTimeInfo[i].OpenTime;
                        daBegin = daBegin.AddSeconds(m_arrTradingTimeInfo[i].OpenTime.Second * -1);
                        daEnd = m_arrTradingTimeInfo[i].CloseTime;
                        daEnd = daEnd.AddSeconds(m_arrTradingTimeInfo[i].CloseTime.Second * -1);
                        iInterval = (int)(daEnd - daBegin).TotalMinutes;
                        iInterval /= m_iInterval;
                        iNumOfDay += iInterval;
                    }
                }
                // Searches from the end for the latest slot whose time of day equals the day's
                // first slot; if none matches, iCurrent stays 0 and the result is zero or
                // negative.
                for (int i = mapDataSeries.Count - 1; i >= 0; i--)
                {
                    if (((mapDataSeries.XValues[i].Hour == datumTime.Hour) && (mapDataSeries.XValues[i].Minute == datumTime.Minute))
                        && mapDataSeries.XValues[i].Second == datumTime.Second)
                    {
                        iCurrent = i;
                        break;
                    }
                }
                return (iCurrent - (((int)iDay - 1) * iNumOfDay));
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
            return 0;
        }
        /// <summary>
        /// Gives the time of day of the first slot of a trading day: first session open plus one
        /// bar, e.g. 09:00:00 with 1-second bars gives 09:00:01, matching the first slot
        /// CreateBlankSpace makes. Returns false with no sessions.
        /// </summary>
        private bool GetOpenTime(out DateTime daOpenTime)
        {
            if (m_arrTradingTimeInfo.Count == 0)
            {
                daOpenTime = DateTime.Now;
                return false;
            }
            daOpenTime = m_arrTradingTimeInfo[0].OpenTime;
            if (m_enumIntervalType == IntervalType.Second)
                daOpenTime = daOpenTime.AddSeconds(m_iInterval);
            else
                daOpenTime = daOpenTime.AddMinutes(m_iInterval);
            return true;
        }
        /// <summary>
        /// Switches display mode: None clears the baselines and rebuilds raw values; Percentage or
        /// Changed rebases the given visible index range through UpdateLine. The Y-axis label
        /// provider switches to percent labels only for Percentage.
        /// </summary>
        public void SetMode(ChartMode enumMode,int iRangeStart,int iRangeEnd)
        {
            try
            {
                m_enumMode = enumMode;
                (YAxisLabelProvider as YAxisLabelProvider).IsPercentMode = m_enumMode == ChartMode.Percentage;
                if (m_enumMode == ChartMode.None)
                {
                    m_mapDatumValue.Clear();
                    RefreshLine();
                }
                else
                    UpdateLine(iRangeStart, iRangeEnd);
            }
            catch(Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Rebases each line over the visible index range: the raw value at the range start becomes
        /// the line's baseline, the range is rewritten from raw values with the mode applied, NaN
        /// gaps are written at both edges, and the newest value is redrawn with the new baseline.
        /// </summary>
        public void UpdateLine(int iRangeStart, int iRangeEnd)
        {
            try
            {
                if (iRangeStart < 0)
                    iRangeStart = 0;
                lock (m_mapDataSeries)
                {
                    List<KeyValuePair<string, XyDataSeries<DateTime, double>>> arrData = m_mapDataSeries.ToList();
                    for (int i = 0; i < arrData.Count; i++)
                    {
                        string strTempKey = string.Format("{0}-{1}", arrData[i].Key, m_enumIntervalType);
                        // Lines are skipped when they lack a raw store or raw data, or when the
                        // series is shorter than the range start.
                        if (!m_mapDataSeries.ContainsKey(arrData[i].Key) || !m_mapSourceData.ContainsKey(strTempKey))
                            continue;
                        List<KeyValuePair<DateTime, double>> arrSourceData = m_mapSourceData[strTempKey].ToList();
                        XyDataSeries<DateTime, double> mapSeries = m_mapDataSeries[arrData[i].Key];
                        if (arrSourceData.Count == 0)
                            continue;
                        else if (mapSeries.Count <= iRangeStart)
                        {
                            WriteLog($"cannot find Datum. key:{strTempKey}, Datum:{iRangeStart}");
                            continue;
                        }
                        else if (mapSeries.Count <= iRangeEnd)
                            iRangeEnd = mapSeries.Count - 1;
                        DateTime daFromTime;
                        DateTime daToTime;
                        int iFromSourceIndex = -1;
                        int iToSourceIndex = -1;
                        int iFromSeriesIndex = -1;
                        daFromTime = mapSeries.XValues[iRangeStart];
                        daToTime = mapSeries.XValues[iRangeEnd];

                        // A range made only of placeholders has no raw data to rebase.
                        if (daFromTime.Year < 1980 && daToTime.Year < 1980)
                            continue;

                        // Searches raw values from the newest for the entries whose bar times
                        // equal the range's first and last slot times.
                        for (int j = arrSourceData.Count - 1; j >= 0; j--)
                        {
                            DateTime daTime = AdjustPeriodTime(arrSourceData[j].Key, m_iInterval);
                            if (daTime == daFromTime)
                                iFromSourceIndex = j;
                            if (daTime == daToTime)
                                iToSourceIndex = j;
                            if (iFromSourceIndex != -1 && iToSourceIndex != -1)
                                break;
                        }
                        if (iFromSourceIndex == -1 && iToSourceIndex == -1)
                            continue;
                        // When the range starts before any raw data, the oldest raw value is the
                        // baseline and the rewrite starts at that value's slot; if its slot is not
                        // found, the last index is used.
                        if (iFromSourceIndex == -1)
                        {
                            iFromSourceIndex = 0;
                            if (arrSourceData.Count != 0)
                            {
                                for (int j = 0; j < mapSeries.Count; j++)
                                    if (mapSeries.XValues[j] == AdjustPeriodTime(arrSourceData[0].Key, m_iInterval))
                                        iFromSeriesIndex = j;
                            }
                            if (iFromSeriesIndex == -1)
                                iFromSeriesIndex = mapSeries.Count - 1;
                        }
                        else
                            iFromSeriesIndex = iRangeStart;
                        if (iToSourceIndex == -1)
                            iToSourceIndex = arrSourceData.Count - 1;

                        // Example in Percentage mode: a baseline of 200 makes a later raw 210
                        // display as 5 and 190 as -5.
                        m_mapDatumValue[arrData[i].Key] = arrSourceData[iFromSourceIndex].Value;
                        using (mapSeries.SuspendUpdates())
                        {
                            SortedDictionary<DateTime, double> sotTempData = new SortedDictionary<DateTime, double>();
                            // The slot before the range is set to NaN when the range starts at or
                            // after the first real point, so the rebased segment is not joined to
                            // the older value before it.
                            if (iRangeStart >= GetStartIndex(mapSeries))
                                Draw(arrData[i].Key, mapSeries.XValues[iRangeStart - 1], double.NaN, false);
                            for (int j = iFromSourceIndex; j < arrSourceData.Count; j++)
                            {
                                if (j > iToSourceIndex)
                                    break;
                                DateTime daTime = AdjustPeriodTime(arrSourceData[j].Key, m_iInterval);
                                double dTempValue = CalculateMode(arrData[i].Key, arrSourceData[j].Value);
                                sotTempData[daTime] = dTempValue;
                            }
                            // Replaces as many slots as there are rebased bars, starting at the
                            // range's first slot, keeping the series length.
                            mapSeries.RemoveRange(iFromSeriesIndex, sotTempData.Keys.Count);
                            mapSeries.InsertRange(iFromSeriesIndex, sotTempData.Keys, sotTempData.Values);
                            // The slot after the range gets NaN as well, separating the rebased
                            // segment from later values still in the old scale.
                            if (iRangeEnd + 1 < mapSeries.Count)
                                Draw(arrData[i].Key, mapSeries.XValues[iRangeEnd + 1], double.NaN, false);
                            Draw(arrData[i].Key, arrSourceData[arrSourceData.Count - 1].Key, arrSourceData[arrSourceData.Count - 1].Value, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Prepends NaN slots, dated 1979-12-31 and the days before it, for every trading session
        /// over 5 days (second bars) or 30 days (minute bars). Example: a 09:00–11:30 session gives
        /// 9000 slots per day at 1-second bars, 45000 for 5 days, and 150 per day at 1-minute bars.
        /// </summary>
        private void CreateBlankSpace(XyDataSeries<DateTime, double> mapSeries)
        {
            try
            {
                lock (m_mapDataSeries)
                {
                    // Placeholder dates lie before 1980, which is how GetStartIndex and the Year <
                    // 1980 checks tell placeholders from real points.
                    DateTime daTempTime = new DateTime(1979, 12, 31);
                    int iDay;
                    if (m_enumIntervalType == IntervalType.Second)
                        iDay = m_iMaxDaysForSecond;
                    else
                        iDay = m_iMaxDaysForMinute;
                    for (int i = 0; i < iDay; i++)
                    {
                        for (int j = m_arrTradingTimeInfo.Count - 1; j >= 0; j--)
                        {
                            DateTime daBeginTime = m_arrTradingTimeInfo[j].OpenTime;
                            DateTime daEndTime = m_arrTradingTimeInfo[j].CloseTime;
                            SortedDictionary<DateTime, double> sotKeyValueTemp = new SortedDictionary<DateTime, double>();


                            // Keeps the session's time of day but moves it onto the placeholder
                            // date.
                            daBeginTime = daBeginTime.AddYears(daTempTime.Year - daBeginTime.Year);
                            daBeginTime = daBeginTime.AddMonths(daTempTime.Month - daBeginTime.Month);
                            daBeginTime = daBeginTime.AddDays(daTempTime.Day - daBeginTime.Day);
                            daEndTime = daEndTime.AddYears(daTempTime.Year - daEndTime.Year);
                            daEndTime = daEndTime.AddMonths(daTempTime.Month - daEndTime.Month);
                            daEndTime = daEndTime.AddDays(daTempTime.Day - daEndTime.Day);
                           
                            // A session opening after 18:00 starts on the previous placeholder
                            // day; its end moves back as well when the session opens and closes on
                            // the same date. Example: 21:00–01:00 on the next date runs from the
                            // previous day 21:00 to 01:00 on the placeholder date.
                            if (m_arrTradingTimeInfo[j].OpenTime.Hour > 18)
                            {
                                if (m_arrTradingTimeInfo[j].OpenTime.Date == m_arrTradingTimeInfo[j].CloseTime.Date)
                                    daEndTime = daEndTime.AddDays(-1);
                                daBeginTime = daBeginTime.AddDays(-1);
                            }
                            // The first slot is open plus one second, so a session contributes
                            // slots from 09:00:01 through its close time.
                            daBeginTime = daBeginTime.AddSeconds(1);
                            for (; daBeginTime <= daEndTime; daBeginTime = daBeginTime.AddSeconds(1))
                            {
                                DateTime daTime = AdjustPeriodTime(daBeginTime, m_iInterval);
                                sotKeyValueTemp[daTime] = double.NaN;
                            }

                            // Sessions are inserted at the front from last to first, and each
                            // earlier day goes in front of the later ones.
                            mapSeries.InsertRange(0, sotKeyValueTemp.Keys, sotKeyValueTemp.Values);
                        }
                        daTempTime = daTempTime.AddDays(-1);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// True when the line exists, even if iIndex is past the end; in that case dValue stays
        /// NaN. False when the line is unknown.
        /// </summary>
        public bool GetVauleByIndex (int iIndex, string strName,out double dValue)
        {
            dValue = double.NaN;
            try
            {
                lock (m_mapDataSeries)
                {
                    if (m_mapDataSeries.ContainsKey(strName))
                    {
                        if (m_mapDataSeries[strName].YValues.Count > iIndex)
                            dValue = m_mapDataSeries[strName].YValues[iIndex];
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
            return false;
        }
        /// <summary>
        /// First slot dated after 1980, i.e. the first real point; with none it returns the last
        /// index, which is -1 for an empty series.
        /// </summary>
        private int GetStartIndex(XyDataSeries<DateTime, double> mapDataSeries)
        {
            for (int i = 0; i < mapDataSeries.Count; i++)
            {
                if (mapDataSeries.XValues[i].Year > 1980)
                    return i;
            }
            return mapDataSeries.Count - 1;
        }
        /// <summary>
        /// Applies the display mode to one value. Percentage with baseline 200: 210 gives 5.00.
        /// With a negative baseline -200, -210 gives (1 - 1.05) * 100 = -5, so moving away from
        /// zero reads as a fall. Changed gives value minus baseline. A missing, NaN or zero
        /// baseline gives NaN.
        /// </summary>
        private double CalculateMode(string strName,double dValue)
        {
            double dTempValue = double.NaN;
            if (m_enumMode != ChartMode.None)
            {
                if (m_mapDatumValue.ContainsKey(strName) && !double.IsNaN(m_mapDatumValue[strName]))
                {
                    switch (m_enumMode)
                    {
                        case ChartMode.Percentage:
                            if (m_mapDatumValue[strName] == 0)
                                break;
                            if (m_mapDatumValue[strName] > 0)
                                dTempValue = (dValue / m_mapDatumValue[strName] - 1) * 100;
                            else
                                dTempValue = (1 - dValue / m_mapDatumValue[strName]) * 100;
                            // Percentages are rounded here to two places, away from zero at the
                            // midpoint, because ConvertValueToString prints them without a fixed
                            // format.
                            dTempValue = Math.Round(dTempValue, 2, MidpointRounding.AwayFromZero);
                            break;
                        case ChartMode.Changed:
                            dTempValue = dValue - m_mapDatumValue[strName];
                            break;
                    }
                }
            }
            else
                dTempValue = dValue;
            return dTempValue;
        }
        public void ZoomExtents()
        {
        }
        /// <summary>
        /// Fills each legend value with the value under the cursor from SeriesData, matched by
        /// series name; lines missing from SeriesInfo show NaN. The hover flag keeps
        /// UpdateAnnotations from overwriting these.
        /// </summary>
        public void OnChartMouseMove()
        {
            try
            {
                m_bIsMouseHover = true;
                for (int i=0;i<LineStatusItem.Count;i++)
                {
                    bool bIsFind = false;
                    for(int j=0;j<SeriesData.SeriesInfo.Count;j++)
                    {
                        if(SeriesData.SeriesInfo[j].SeriesName == LineStatusItem[i].Name)
                        {
                            LineStatusItem[i].Value = ConvertValueToString(SeriesData.SeriesInfo[j].Value);
                            bIsFind = true;
                            break;
                        }
                    }
                    if(!bIsFind)
                        LineStatusItem[i].Value = ConvertValueToString(double.NaN);
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Puts each legend value back to its line's last displayed Y value, then clears the hover
        /// flag so live updates write the legend again.
        /// </summary>
        public void OnChartMouseLeave()
        {
            try
            {
                for (int i = 0; i < LineStatusItem.Count; i++)
                {
                    if (m_mapDataSeries.ContainsKey(LineStatusItem[i].Name))
                    {
                        IList<double> arrValues = m_mapDataSeries[LineStatusItem[i].Name].YValues;
                        if (arrValues.Count == 0)
                            LineStatusItem[i].Value = ConvertValueToString(double.NaN);
                        else
                            LineStatusItem[i].Value = ConvertValueToString(arrValues[arrValues.Count - 1]);
                    }
                }
                m_bIsMouseHover = false;
            }
            catch(Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Percentage values get a "%" suffix with their default text; other values use fixed
        /// decimals from the constructor, e.g. 3.14159 with 2 places gives "3.14".
        /// </summary>
        private string ConvertValueToString(double dValue)
        {
            if (Double.IsNaN(dValue))
                return string.Format("{0}", double.NaN);
            else if (m_enumMode == ChartMode.Percentage)
                return dValue.ToString() + "%";
            else
                return dValue.ToString(string.Format("f{0}", m_iYAxisDecimalPoint));
        }
        /// <summary>
        /// Requests history for one symbol and interval type. Returns true only when a new request
        /// was sent; true also when the history is already complete; false when the symbol is
        /// already pending, empty or has no request state from CreateLine.
        /// </summary>
        protected bool SubHistoryQuote(string strSymbol,IntervalType enumIntervalType)
        {
            bool bIsSubHistoryQuote = false;
            try
            {
                if (string.IsNullOrEmpty(strSymbol))
                {
                    WriteLog("Symbol is empty");
                    return false;
                }
                string strKey = string.Format("{0}-{1}", strSymbol, enumIntervalType);
                SubHistoryInfo objInfo;
                if (m_mapSubHistoryInfo.ContainsKey(strKey))
                    objInfo = m_mapSubHistoryInfo[strKey];
                else
                {
                    WriteLog("cannot find the key:" + strKey);
                    return false;
                }
                if (objInfo.IsComplete)
                    return true;
                switch (enumIntervalType)
                {
                    case IntervalType.Second:
                        // The pending list makes a second call for the same symbol a no-op until
                        // UnsubHistoryQuote removes it.
                        lock(m_arrSubSecHistoryQuote)
                        {
                            if(!m_arrSubSecHistoryQuote.Contains(strSymbol))
                            {
                                m_arrSubSecHistoryQuote.Add(strSymbol);
                                if (m_enumChartType == ChartType.Normal)
                                    m_objQuoteService.Sub1Sec(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                                else
                                    m_objQuoteService.Sub1SecGreeks(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                                bIsSubHistoryQuote = true;
                            }
                        }
                        break;
                    case IntervalType.Minute:
                        lock (m_arrSubMinHistoryQuote)
                        {
                            if (!m_arrSubMinHistoryQuote.Contains(strSymbol))
                            {
                                m_arrSubMinHistoryQuote.Add(strSymbol);
                                if (m_enumChartType == ChartType.Normal)
                                    m_objQuoteService.SubMinK(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                                else
                                    m_objQuoteService.SubMinGreeks(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                                bIsSubHistoryQuote = true;
                            }
                        }
                        break;
                }
                if (bIsSubHistoryQuote)
                    WriteLog($"Symbol:{strSymbol}, Type:{enumIntervalType}, EndTime:{objInfo.QryIndex}, PiecewiseKey:{objInfo.PiecewiseKey}");
                else
                    WriteLog($"is subscribed Symbol:{strSymbol}, Type:{enumIntervalType}");
                return bIsSubHistoryQuote;
            }
            catch(Exception ex)
            {
                WriteLog($"{ex}", true);
            }
            return false;
        }
        /// <summary>
        /// Cancels a pending history request and removes the symbol from the pending list. The
        /// post-increment inside the log text advances objInfo.QryIndex by one after logging, even
        /// when nothing was pending, and CheckAcceptHistory compares replies with QryIndex.
        /// </summary>
        protected void UnsubHistoryQuote(string strSymbol,IntervalType enumIntervalType)
        {
            try
            {
                if (string.IsNullOrEmpty(strSymbol))
                {
                    WriteLog("Symbol is empty");
                    return;
                }
                string strKey = string.Format("{0}-{1}", strSymbol, enumIntervalType);
                SubHistoryInfo objInfo;
                if (m_mapSubHistoryInfo.ContainsKey(strKey))
                    objInfo = m_mapSubHistoryInfo[strKey];
                else
                {
                    WriteLog("cannot find the HistoryInfo. Key:" + strKey);
                    return;
                }
                switch (enumIntervalType )
                {
                    case IntervalType.Second:
                        lock(m_arrSubSecHistoryQuote)
                        {
                            int iIndex = m_arrSubSecHistoryQuote.IndexOf(strSymbol);
                            if(iIndex != -1)
                            {
                                m_arrSubSecHistoryQuote.RemoveAt(iIndex);
                                if (m_enumChartType == ChartType.Normal)
                                    m_objQuoteService.UnSub1Sec(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                                else
                                    m_objQuoteService.UnSub1SecGreeks(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                            }
                        }
                        break;
                    case IntervalType.Minute:
                        lock (m_arrSubMinHistoryQuote)
                        {
                            int iIndex = m_arrSubMinHistoryQuote.IndexOf(strSymbol);
                            if (iIndex != -1)
                            {
                                m_arrSubMinHistoryQuote.RemoveAt(iIndex);
                                if (m_enumChartType == ChartType.Normal)
                                    m_objQuoteService.UnSubMinK(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                                else
                                    m_objQuoteService.UnSubMinGreeks(strSymbol, 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                            }
                        }
                        break;
                }
                WriteLog($"Symbol:{strSymbol}, Type:{enumIntervalType}, EndTime:{objInfo.QryIndex++}, PiecewiseKey:{objInfo.PiecewiseKey}");
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Cancels every pending history request for both interval types and removes the symbols
        /// from their pending lists.
        /// </summary>
        private void UnsubAllHistoryQuote()
        {
            try
            { 
                lock(m_arrSubSecHistoryQuote)
                {
                    for(int i=0; i<m_arrSubSecHistoryQuote.Count;i++)
                    {
                        string strTempKey = string.Format("{0}-{1}", m_arrSubSecHistoryQuote[i], IntervalType.Second);
                        SubHistoryInfo objInfo;
                        if (m_mapSubHistoryInfo.ContainsKey(strTempKey))
                            objInfo = m_mapSubHistoryInfo[strTempKey];
                        else
                        {
                            WriteLog("cannot find the key:" + strTempKey);
                            continue;
                        }
                        if (m_enumChartType == ChartType.Normal)
                            m_objQuoteService.UnSub1Sec(m_arrSubSecHistoryQuote[i], 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                        else
                            m_objQuoteService.UnSub1SecGreeks(m_arrSubSecHistoryQuote[i], 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                        WriteLog($"Symbol:{m_arrSubSecHistoryQuote[i]}, Type:{IntervalType.Second}, EndTime:{objInfo.QryIndex}, PiecewiseKey:{objInfo.PiecewiseKey}");

                        // RemoveAt(i--) keeps the index on the element that moved into the removed
                        // position.
                        m_arrSubSecHistoryQuote.RemoveAt(i--);
                    }
                }
                lock (m_arrSubMinHistoryQuote)
                {
                    for (int i = 0; i < m_arrSubMinHistoryQuote.Count; i++)
                    {
                        string strTempKey = string.Format("{0}-{1}", m_arrSubMinHistoryQuote[i], IntervalType.Minute);
                        SubHistoryInfo objInfo;
                        if (m_mapSubHistoryInfo.ContainsKey(strTempKey))
                            objInfo = m_mapSubHistoryInfo[strTempKey];
                        else
                        {
                            WriteLog("cannot find the key:" + strTempKey);
                            continue;
                        }
                        if (m_enumChartType == ChartType.Normal)
                            m_objQuoteService.UnSubMinK(m_arrSubMinHistoryQuote[i], 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                        else
                            m_objQuoteService.UnSubMinGreeks(m_arrSubMinHistoryQuote[i], 0, objInfo.QryIndex, objInfo.PiecewiseKey);
                        WriteLog($"Symbol:{m_arrSubMinHistoryQuote[i]}, Type:{IntervalType.Minute}, EndTime:{objInfo.QryIndex}, PiecewiseKey:{objInfo.PiecewiseKey}");

                        m_arrSubMinHistoryQuote.RemoveAt(i--);
                    }
                }
            }
            catch(Exception ex)
            {
                WriteLog($"{ex}", true);
            }

        }
        /// <summary>
        /// Subscribes live quotes for a symbol once; Greeks charts ask for the "Volatility" series.
        /// Returns true only for a new subscription.
        /// </summary>
        private bool SubQuote(string strSymbol)
        {
            try
            {
                if(string.IsNullOrEmpty(strSymbol))
                {
                    WriteLog("Symbol is empty");
                    return false;
                }
                lock (m_arrSubQuote)
                {
                    if (!m_arrSubQuote.Contains(strSymbol))
                    {
                        m_arrSubQuote.Add(strSymbol);
                        if (m_enumChartType == ChartType.Normal)
                            m_objQuoteService.SubSymbol(strSymbol);
                        else
                            m_objQuoteService.SubGreeks(strSymbol, "Volatility");
                        WriteLog(strSymbol);
                        return true;
                    }
                    else
                        WriteLog("is subscribed symbol:"+ strSymbol);
                }
            }
            catch(Exception ex)
            {
                WriteLog($"{ex}", true);
            }
            return false;
        }
        /// <summary>
        /// Cancels every live subscription and empties the list.
        /// </summary>
        private void UnsubAllQuote()
        {
            try
            {
                lock (m_arrSubQuote)
                {
                    for (int i = 0; i < m_arrSubQuote.Count; i++)
                    {
                        if (m_enumChartType == ChartType.Normal)
                            m_objQuoteService.UnSubSymbol(m_arrSubQuote[i]);
                        else
                            m_objQuoteService.UnSubGreeks(m_arrSubQuote[i], "Volatility");
                        WriteLog(m_arrSubQuote[i]);
                        m_arrSubQuote.RemoveAt(i--);
                    }
                }
            }
            catch(Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Requests history for lines with nothing at both ends of the window: when the value at
        /// the start of the 5-day (seconds) or 30-day (minutes) window and the value at iMinIndex
        /// are both NaN, SubHistoryQuote is sent and IsLoading turns on for a new request.
        /// </summary>
        public void ProcessInsufficientData(int iMinIndex)
        {
            try
            {
                lock (m_mapDataSeries)
                {
                    double dValue = double.NaN;
                    foreach (var item in m_mapDataSeries)
                    {
                        if (m_enumIntervalType == IntervalType.Second)
                            GetVauleByIndex(GetStartIndexByDays(TimeAmount.FiveDays), item.Key, out dValue);
                        else
                            GetVauleByIndex(GetStartIndexByDays(TimeAmount.ThirtyDays), item.Key, out dValue);
                        double dTempValue;
                        if (GetVauleByIndex(iMinIndex, item.Key, out dTempValue))
                        {
                            if (double.IsNaN(dTempValue) && double.IsNaN(dValue))
                            {
                                if (SubHistoryQuote(m_mapDisplayNameToSymbol[item.Key], m_enumIntervalType))
                                    IsLoading = true;
                            }
                        }
                    }
                    // Clears IsLoading when no history request is pending.
                    UpdateLoadingBar();
                }
            }
            catch (Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Clears the last-tick info, cancels live and history subscriptions, and lets the
        /// background loop exit after its next sleep.
        /// </summary>
        public void Dispose()
        {
            m_mapReplenishInfo.Clear();            
            UnsubAllQuote();
            UnsubAllHistoryQuote();
            m_bIsCloseThread = true;
        }
        /// <summary>
        /// IsLoading is only ever cleared here, once both pending history lists are empty.
        /// </summary>
        private void UpdateLoadingBar()
        {
            if (m_arrSubSecHistoryQuote.Count == 0 && m_arrSubMinHistoryQuote.Count == 0)
            IsLoading = false;
        }
        /// <summary>
        /// Accepts a history reply only for a symbol with a pending history request of either type,
        /// and, when request state exists for the symbol and type, only if the reply's piecewise
        /// key and query id equal those sent.
        /// </summary>
        public bool CheckAcceptHistory(string strSymbol,int iQryID,string strTCorePiecewiseKey,IntervalType enumType)
        {
            if (!m_arrSubSecHistoryQuote.Contains(strSymbol) && !m_arrSubMinHistoryQuote.Contains(strSymbol))
                return false;
            string strTempKey = string.Format("{0}-{1}", strSymbol, enumType);
            if (m_mapSubHistoryInfo.ContainsKey(strTempKey))
            {
                var objInfo = m_mapSubHistoryInfo[strTempKey];
                if (strTCorePiecewiseKey != objInfo.PiecewiseKey || objInfo.QryIndex != iQryID)
                    return false;
            }
            return true;
        }
        public bool CheckAcceptSymbol(string strSymbol)
        {
            return m_arrSubQuote.Contains(strSymbol);
        }
        /// <summary>
        /// Asks the quote service to drop cached minute and second history for every
        /// live-subscribed symbol, choosing K-line or Greeks cache types by chart type.
        /// </summary>
        public void RemoveHistoryCache()
        {
            foreach(var item in m_arrSubQuote)
            {
                if (m_enumChartType == ChartType.Normal)
                {
                    m_objQuoteService.RemoveHistoryCache(Puzzle.Predefine.Enum.Services.Quote.HistoryType.K_Line, item);
                    m_objQuoteService.RemoveHistoryCache(Puzzle.Predefine.Enum.Services.Quote.HistoryType.Second_K_Line, item);
                }
                else
                {
                    m_objQuoteService.RemoveHistoryCache(Puzzle.Predefine.Enum.Services.Quote.HistoryType.Min_Implieka, item);
                    m_objQuoteService.RemoveHistoryCache(Puzzle.Predefine.Enum.Services.Quote.HistoryType.Sec_Implieka, item);
                }
                WriteLog("symbol:" + item);
            }
        }
        /// <summary>
        /// Switches the color manager's palette and gives each line a new color from it, keeping
        /// thickness and line type.
        /// </summary>
        public void ResetColor(ThemeColor enumTheme)
        {
            if (enumTheme == ThemeColor.Dark)
                m_objColorManager.SetDarkColor();
            else
                m_objColorManager.SetLightColor();
            foreach (var item in LineStatusItem)
                item.SetLineStyle(m_objColorManager.GetColor(), item.LineThickness, item.LineType);
        }
        /// <summary>
        /// Produces compact JSON mapping each line name to its color string, read on the UI thread;
        /// SetColorSetting reads this format.
        /// </summary>
        public string GetColorSetting()
        {
            JObject objInfo = new JObject();
            for(int i = 0; i < LineStatusItem.Count; i++)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    objInfo[LineStatusItem[i].Name] = LineStatusItem[i].LineColor.Color.ToString();
                });
            }
            
            return objInfo.ToString(Formatting.None);
        }
        /// <summary>
        /// Applies colors from that JSON to lines with matching names; names not present are
        /// skipped, and an unparsable color stops the lines after it.
        /// </summary>
        public void SetColorSetting(string strSetting)
        {
            try
            {
                JObject objInfo = strSetting.TryParseJObject();
                if (objInfo != null)
                {
                    foreach (var item in LineStatusItem)
                    {
                        if (!objInfo.ContainsKey(item.Name)) continue;
                        Color objColor = (Color)ColorConverter.ConvertFromString(objInfo.GetSafeJsonStringData(item.Name, ""));
                        item.SetLineStyle(objColor, item.LineThickness, item.LineType);
                    }
                }
            }
            catch(Exception ex)
            {
                WriteLog($"{ex}", true);
            }
        }
        /// <summary>
        /// Prefixes every log line with the variety code, unique key, class name and calling method
        /// name, which CallerMemberName fills in.
        /// </summary>
        private void WriteLog(string strMsg = "", bool bIsException = false,[CallerMemberName] string strCallerName = "")
        {
            VolatilityTrend2LiteModule.WriteLog($"[{m_strVarietyNameCode}-{m_iUniKey}][TechnicalChartViewModel][{m_strClassName}]{strCallerName}() {strMsg}",bIsException);
        }

        #endregion
    }
}
