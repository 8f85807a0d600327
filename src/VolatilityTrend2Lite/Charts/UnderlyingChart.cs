/*
 * Plots underlying prices, one line per symbol, labelled by variety for symbols whose parsed Type
 * is "S" and by display month otherwise. The label is recomputed by GetDisplayName on every call
 * instead of being stored, so any parsable symbol resolves without prior registration.
 */
using System;
using System.Collections.Generic;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Charts
{
    internal class UnderlyingChart : TechnicalChartViewModel
    {        
        public UnderlyingChart(string strVarietyNameCode, int iUniKey, int iYAxisDecimalPoint, List<TradingTimeInfo> arrTradingTimeInfo, ChartType enumChartType, IntervalType enumIntervalType) : base(strVarietyNameCode, iUniKey, iYAxisDecimalPoint, arrTradingTimeInfo, enumChartType, enumIntervalType)
        {
            m_strClassName = nameof(UnderlyingChart);
            Chart = Chart.Underlying;
            Title = VolatilityTrend2LiteModule.m_objLanguageSupport.GetString(LanguageFileName.VolatilityTrend2_Underlying);
        }
        public void CreateLine(string strSymbol)
        {
            CreateLine(strSymbol, GetDisplayName(strSymbol));
        }
        private string GetDisplayName(string strSymbol)
        {
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            // Type "S" lines are named by variety, so two such symbols of one variety share a
            // line.
            if (objTCoreSymbolInfo.Type == "S")
                return objTCoreSymbolInfo.Variety;
            else
                return GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month);
        }
        public void AddHistoryData(string strSymbol, IntervalType enumType, List<LineData> arrData, bool bIsComplete)
        {
            DrawLineRange(GetDisplayName(strSymbol), enumType, arrData);
            if (bIsComplete)
                RestoreComplete(strSymbol, enumType);
            // The history subscription is released after each batch; RestoreComplete runs only
            // when bIsComplete is true.
            UnsubHistoryQuote(strSymbol, enumType);
        }
        public void AddRealtimeData(string strSymbol, DateTime daTime, double dValue)
        {
            DrawLine(GetDisplayName(strSymbol), daTime, dValue);            
        }
    }
}
