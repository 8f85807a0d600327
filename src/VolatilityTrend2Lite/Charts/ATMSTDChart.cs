/*
 * Charts one line per option month from a synthetic spread of an at-the-money call and put.
 * CreateLine registers the spread with the Greeks service, records which month label the spread
 * symbol maps to, and creates the line under that label. AddHistoryData and AddRealtimeData later
 * receive values keyed by the spread symbol and translate it back through the same map before
 * drawing. Data for a symbol never passed to CreateLine is logged and dropped.
 */
using Puzzle.Predefine.Interfaces;
using System;
using System.Collections.Generic;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Charts
{
    internal class ATMSTDChart : TechnicalChartViewModel
    {
        /// <summary>
        /// Field initializers run before the base constructor, so this captures the module's
        /// service reference at construction; a later reassignment of the module field is not seen
        /// by this instance.
        /// </summary>
        private IGreeksService m_objGreekServices = VolatilityTrend2LiteModule.m_objGreekServices;
        private readonly string m_strSpreadSymbolTitle = "TC.SP.Algo.VolatilityTrend2.";
        /// <summary>
        /// Maps spread symbol to month label; only CreateLine fills it, and a repeat call for the
        /// same pair overwrites the label.
        /// </summary>
        private Dictionary<string, string> m_mapConvertToDisplayName = new Dictionary<string, string>();

        public ATMSTDChart(string strVarietyNameCode, int iUniKey, int iYAxisDecimalPoint, List<TradingTimeInfo> arrTradingTimeInfo, ChartType enumChartType, IntervalType enumIntervalType) : base(strVarietyNameCode, iUniKey, iYAxisDecimalPoint, arrTradingTimeInfo, enumChartType, enumIntervalType)
        {
            m_strClassName = nameof(ATMSTDChart);
            Chart = Chart.ATMSTD;
            Title = VolatilityTrend2LiteModule.m_objLanguageSupport.GetString(LanguageFileName.VolatilityTrend2_ATMSTD);
        }
        public void CreateLine(string strSymbolATMCall, string strSymbolATMPut, string strMonth)
        {
            // The spread symbol is returned even if registration failed, so the line is still
            // created and mapped.
            string strSpreadSymbol = EditSpread(strSymbolATMCall, strSymbolATMPut);
            m_mapConvertToDisplayName[strSpreadSymbol] = strMonth;
            CreateLine(strSpreadSymbol, strMonth);
        }
        private string EditSpread(string strSymbolA, string strSymbolB)
        {
            // Legs are joined with no separator, e.g. call "C1" and put "P1" give
            // "TC.SP.Algo.VolatilityTrend2.C1P1".
            string strSpreadSymbol = m_strSpreadSymbolTitle + strSymbolA + strSymbolB;
            try
            {
                SpreadSetting objSpreadSetting = new SpreadSetting();
                objSpreadSetting.Symbol = strSpreadSymbol;
                objSpreadSetting.SymbolName = objSpreadSetting.Symbol;
                objSpreadSetting.SymbolA = strSymbolA;
                objSpreadSetting.SymbolB = strSymbolB;
                objSpreadSetting.Formula = "(A.MID+B.MID)*A.WGT";

                m_objGreekServices.EditSpread(objSpreadSetting);
                WriteLog(string.Format("EditSpread() SymbolA:{0}, SymbolB:{1}", strSymbolA, strSymbolB));
            }
            catch (Exception e)
            {
                WriteLog(string.Format("EditSpread() {0}", e), true);
            }


            return strSpreadSymbol;
        }
        public void AddHistoryData(string strSymbol, IntervalType enumType, List<LineData> arrData, bool bIsComplete)
        {
            if (m_mapConvertToDisplayName.ContainsKey(strSymbol))
            {
                DrawLineRange(m_mapConvertToDisplayName[strSymbol], enumType, arrData);
                if (bIsComplete)
                    RestoreComplete(strSymbol, enumType);
                // Runs on every batch, whether or not bIsComplete is set.
                UnsubHistoryQuote(strSymbol, enumType);
            }
            else WriteLog("AddHistoryData() failed to convert");
        }
        public void AddRealtimeData(string strSymbol, DateTime daTime, double dValue)
        {
            if (m_mapConvertToDisplayName.ContainsKey(strSymbol))
                DrawLine(m_mapConvertToDisplayName[strSymbol], daTime, dValue);
            else WriteLog("AddRealtimeData() failed to convert");
        }
        private void WriteLog(string strMsg, bool bIsException = false)
        {
            VolatilityTrend2LiteModule.WriteLog(string.Format("[{0}-{1}][{2}]{3}", m_strVarietyNameCode, m_iUniKey, m_strClassName, strMsg), bIsException);
        }
    }
}
