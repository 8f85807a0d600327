/*
 * Checks that a chart setting view model given a session list can add one custom trading-time row,
 * and that a deep clone keeps its own row list. Deleting the row from either side leaves the other
 * side's rows as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Puzzle.Predefine.Interfaces.Culture;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.ViewModels;
using Xunit;

namespace VolatilityTrend2Lite.Tests
{
    public class ChartSettingTests
    {
        [Fact]
        public void AddedTradingTimeSpansTheSessionsAndTheCopyIsIndependent()
        {
            // Language support is static state on the module, so once set here it stays for later
            // tests in the same process; it is set before the view model is constructed.
            VolatilityTrend2LiteModule.m_objLanguageSupport = new LanguageSupport(Path.Combine(AppContext.BaseDirectory, "Language", "VolatilityTrend2Lite.ini"));
            ChartSettingViewModel objSetting = new ChartSettingViewModel();
            // Two sessions: an overnight one from 15:00 to 05:00 the next day, then a day one from
            // 08:45 to 13:45:30.
            objSetting.SetTimeRange(new List<TradingTimeInfo>()
            {
                new TradingTimeInfo() { OpenTime = new DateTime(2026, 12, 9, 15, 0, 0), CloseTime = new DateTime(2026, 12, 10, 5, 0, 0) },
                new TradingTimeInfo() { OpenTime = new DateTime(2026, 12, 10, 8, 45, 0), CloseTime = new DateTime(2026, 12, 10, 13, 45, 30) },
            });

            objSetting.AddTradingTimeCommand.Execute(null);
            CustomTradingTimeSettingViewModel objRow = Assert.Single(objSetting.TradingTime);
            ChartSettingViewModel objCopy = objSetting.DeepClone();
            // The original's row is deleted after the clone is taken, so the copy's row can only
            // survive if the clone holds its own list.
            objRow.DeleteCommand.Execute(objRow);

            Assert.Empty(objSetting.TradingTime);
            CustomTradingTimeSettingViewModel objCopyRow = Assert.Single(objCopy.TradingTime);
            Assert.Equal("未命名", objCopyRow.Title);
            // Worked numbers: the start 15:00:00 comes from the overnight open and the end
            // 13:45:30 from the day close, so the added row spans the first open to the last
            // close.
            Assert.Equal(new[] { 15, 0, 0, 13, 45, 30 }, new[] { objCopyRow.StartHour, objCopyRow.StartMinute, objCopyRow.StartSecond, objCopyRow.EndHour, objCopyRow.EndMinute, objCopyRow.EndSecond });
            objCopyRow.DeleteCommand.Execute(objCopyRow);
            Assert.Empty(objCopy.TradingTime);
        }
    }
}
