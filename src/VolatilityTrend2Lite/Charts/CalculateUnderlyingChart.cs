/*
 * Plots one line per symbol, labelled by the variety name for symbols whose parsed Type is "S" and
 * otherwise by the month string the caller passed to CreateLine. That month lives in the map, so
 * history and realtime data for such a symbol need a prior CreateLine.
 */
using System;
using System.Collections.Generic;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Charts
{
    internal class CalculateUnderlyingChart : TechnicalChartViewModel
    {
        /// <summary>
        /// Keys are raw symbols; values are caller-given month labels, overwritten on a repeat
        /// CreateLine.
        /// </summary>
        private Dictionary<string, string> m_mapConvertToDisplayName = new Dictionary<string, string>();
        public CalculateUnderlyingChart(string strVarietyNameCode, int iUniKey, int iYAxisDecimalPoint, List<TradingTimeInfo> arrTradingTimeInfo, ChartType enumChartType, IntervalType enumIntervalType) : base(strVarietyNameCode, iUniKey, iYAxisDecimalPoint, arrTradingTimeInfo, enumChartType, enumIntervalType)
        {
            m_strClassName = nameof(CalculateUnderlyingChart);
            Chart = Chart.CalculateUnderlying;
            Title = VolatilityTrend2LiteModule.m_objLanguageSupport.GetString(LanguageFileName.VolatilityTrend2_CalculateUnderlying);
        }
        public void CreateLine(string strSymbol, string strMonth)
        {
            // Stored before GetDisplayName runs, because that lookup reads this map for non-"S"
            // symbols.
            m_mapConvertToDisplayName[strSymbol] = strMonth;
            base.CreateLine(strSymbol, GetDisplayName(strSymbol));
        }
        private string GetDisplayName(string strSymbol)
        {
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            if (objTCoreSymbolInfo.Type == "S")
                return objTCoreSymbolInfo.Variety;
            else
                return m_mapConvertToDisplayName[strSymbol];
        }
        public void AddHistoryData(string strSymbol, IntervalType enumType, List<LineData> arrData, bool bIsComplete)
        {
            DrawLineRange(GetDisplayName(strSymbol), enumType, arrData);
            if (bIsComplete)
                RestoreComplete(strSymbol, enumType);
            // Unsubscribes after every batch, complete or not.
            UnsubHistoryQuote(strSymbol, enumType);
        }
        public void AddRealtimeData(string strSymbol, DateTime daTime, double dValue)
        {
            DrawLine(GetDisplayName(strSymbol), daTime, dValue);
        }
    }
}
