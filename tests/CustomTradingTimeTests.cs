/*
 * Calls the main view model's private GetCustomTradingTime through reflection, to show how an
 * enabled custom time range combines with a single trading session. A range that lies inside the
 * session replaces the session's bounds, while a range that wraps the session returns the session
 * object itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Puzzle.Predefine.Interfaces.Services;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.ViewModels;
using Xunit;

namespace VolatilityTrend2Lite.Tests
{
    public class CustomTradingTimeTests
    {
        [Fact]
        public void AnEnabledCustomTimeOverlappingTheSessionIsKept()
        {
            // The global setting is static module state; it is set before GetTimeNow is called and
            // before any view model is created.
            VolatilityTrend2LiteModule.m_objIGobalSetting = new GobalSetting();
            DateTime daToday = GlobalFunction.GetTimeNow().Date;
            // The session runs 08:45 to 13:45 today, as 8.75 and 13.75 hours.
            TradingTimeInfo objSession = new TradingTimeInfo() { OpenTime = daToday.AddHours(8.75), CloseTime = daToday.AddHours(13.75) };

            // 9 to 12 lies inside the session, while 8 to 14 covers all of it.
            List<TradingTimeInfo> arrInside = GetCustomTradingTime(objSession, 9, 12);
            List<TradingTimeInfo> arrAround = GetCustomTradingTime(objSession, 8, 14);

            Assert.Equal(daToday.AddHours(9), Assert.Single(arrInside).OpenTime);
            Assert.Equal(daToday.AddHours(12), arrInside[0].CloseTime);
            // Assert.Same checks reference identity, so the session instance itself must be
            // returned.
            Assert.Same(objSession, Assert.Single(arrAround));
        }

        private static List<TradingTimeInfo> GetCustomTradingTime(TradingTimeInfo objSession, int iStartHour, int iEndHour)
        {
            VolatilityTrend2LiteViewModel objViewModel = new VolatilityTrend2LiteViewModel();
            BindingFlags enumFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            // Fields and methods are found by name. If one is renamed, GetField or GetMethod
            // returns null and the next call throws at run time.
            typeof(VolatilityTrend2LiteViewModel).GetField("m_arrTradingTimeInfo", enumFlags).SetValue(objViewModel, new List<TradingTimeInfo>() { objSession });
            ChartSettingViewModel objChartSetting = (ChartSettingViewModel)typeof(VolatilityTrend2LiteViewModel).GetField("m_objChartSetting", enumFlags).GetValue(objViewModel);
            // Only the hours are set, so minutes and seconds keep their defaults.
            objChartSetting.AddTradingTime(new CustomTradingTimeSettingViewModel() { IsEnable = true, StartHour = iStartHour, EndHour = iEndHour });

            // The target takes no parameters, hence the null argument array.
            return (List<TradingTimeInfo>)typeof(VolatilityTrend2LiteViewModel).GetMethod("GetCustomTradingTime", enumFlags).Invoke(objViewModel, null);
        }
    }
}
