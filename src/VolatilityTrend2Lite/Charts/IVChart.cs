/*
 * Plots implied volatility as one line per option month, labelled by the display form of the month
 * parsed from the symbol. Every method rederives that label, so no map is kept and two symbols
 * with the same month feed the same line.
 */
using System;
using System.Collections.Generic;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Charts
{    
    public class IVChart : TechnicalChartViewModel
    {        
        public IVChart(string strVarietyNameCode, int iUniKey, int iYAxisDecimalPoint, List<TradingTimeInfo> arrTradingTimeInfo, ChartType enumChartType, IntervalType enumIntervalType) : base(strVarietyNameCode, iUniKey, iYAxisDecimalPoint, arrTradingTimeInfo, enumChartType, enumIntervalType)
        {
            m_strClassName = nameof(IVChart);
            Chart = Chart.IV;
            Title = VolatilityTrend2LiteModule.m_objLanguageSupport.GetString(LanguageFileName.VolatilityTrend2_IV);
        }
        public void CreateLine(string strSymbol)
        {
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            // This label must equal the one later built in AddHistoryData and AddRealtimeData; all
            // three use the same parse and conversion.
            CreateLine(strSymbol, GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month));
        }
        public void AddHistoryData(string strSymbol, IntervalType enumType, List<LineData> arrData, bool bIsComplete)
        {
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            DrawLineRange(GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month), enumType, arrData);
                        
            // Completion is restored only for a final batch, but the history subscription is
            // dropped after every batch.
            if (bIsComplete)
                RestoreComplete(strSymbol, enumType);
            UnsubHistoryQuote(strSymbol, enumType);
        }
        public void AddRealtimeData(string strSymbol, DateTime daTime, double dValue)
        {
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            DrawLine(GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month), daTime, dValue);
        }
    }
}
