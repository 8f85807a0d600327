/*
 * Draws two skew lines per option month, one labelled with CSKEW_KEY and one with PSKEW_KEY. No
 * state is kept: each call reparses the symbol and rebuilds the labels as "<display month> <key>",
 * so CreateLine must have made those labels before data arrives, and symbols sharing a month share
 * both lines.
 */
using System;
using System.Collections.Generic;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Charts
{
    internal class CPSkewChart : TechnicalChartViewModel
    {
        public CPSkewChart(string strVarietyNameCode, int iUniKey, int iYAxisDecimalPoint, List<TradingTimeInfo> arrTradingTimeInfo, ChartType enumChartType, IntervalType enumIntervalType) : base(strVarietyNameCode, iUniKey, iYAxisDecimalPoint, arrTradingTimeInfo, enumChartType, enumIntervalType)
        {
            m_strClassName = nameof(CPSkewChart);
            Chart = Chart.CPSkew;
            Title = VolatilityTrend2LiteModule.m_objLanguageSupport.GetString(LanguageFileName.VolatilityTrend2_CallAndPutSkew);
        }
        public void CreateLine(string strSymbol)
        {
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            // The two labels differ only by suffix, so the CSkew and PSkew arguments of the data
            // methods must not be swapped.
            CreateLine(strSymbol, GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month) + " " + GlobalDefine.CSKEW_KEY);
            CreateLine(strSymbol, GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month) + " " + GlobalDefine.PSKEW_KEY);
        }
        public void AddHistoryData(string strSymbol, IntervalType enumType, List<LineData> arrCSkewData , List<LineData> arrPSkewData, bool bIsComplete)
        {
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            DrawLineRange(GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month) + " " + GlobalDefine.CSKEW_KEY, enumType, arrCSkewData);
            DrawLineRange(GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month) + " " + GlobalDefine.PSKEW_KEY, enumType, arrPSkewData);

            // RestoreComplete and UnsubHistoryQuote take the raw symbol, not a label, and
            // unsubscribing happens whether or not the batch is complete.
            if (bIsComplete)
                RestoreComplete(strSymbol, enumType);
            UnsubHistoryQuote(strSymbol, enumType);
        }
        public void AddRealtimeData(string strSymbol, DateTime daTime, double dCSkewValue, double dPSkewValue)
        {
            // Parsing repeats on each tick; the month alone picks the lines.
            TCoreSymbolInfo objTCoreSymbolInfo = GlobalFunction.ParseTCoreSymbol(strSymbol);
            DrawLine(GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month) + " " + GlobalDefine.CSKEW_KEY, daTime, dCSkewValue);
            DrawLine(GlobalFunction.ConvertMonthToDisplay(objTCoreSymbolInfo.Month) + " " + GlobalDefine.PSKEW_KEY, daTime, dPSkewValue);
        }     
    }
}
