/*
 * Exercises static helpers in GlobalFunction. It covers splitting a dotted symbol, testing whether
 * a time of day falls inside a session on any date, turning numeric date and time into local time,
 * building an underlying symbol, and rounding up to whole minutes.
 */
using System;
using System.Collections.Generic;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;
using Xunit;

namespace VolatilityTrend2Lite.Tests
{
    public class GlobalFunctionTests
    {
        [Fact]
        public void OptionSymbolGivesTheLineMonthName()
        {
            // The dotted symbol splits into type O, variety TXO, month 202612, call/put C and
            // strike 23000.
            TCoreSymbolInfo objInfo = GlobalFunction.ParseTCoreSymbol("TC.O.TWF.TXO.202612.C.23000");

            Assert.Equal("O", objInfo.Type);
            Assert.Equal("TXO", objInfo.Variety);
            Assert.Equal("C", objInfo.CallPut);
            Assert.Equal("23000", objInfo.Strike);
            // Month 202612 is shown as 2612.
            Assert.Equal("2612", GlobalFunction.ConvertMonthToDisplay(objInfo.Month));
        }

        [Fact]
        public void CanDrawInsideADaySessionOnly()
        {
            List<TradingTimeInfo> arrSession = new List<TradingTimeInfo>() { new TradingTimeInfo() { OpenTime = new DateTime(2026, 12, 10, 8, 45, 0), CloseTime = new DateTime(2026, 12, 10, 13, 45, 0) } };

            // Only the time of day counts, since Dec 1 differs from the session date. The 08:45
            // open is excluded and the 13:45 close is included.
            Assert.False(GlobalFunction.CanDraw(arrSession, new DateTime(2026, 12, 1, 8, 45, 0)));
            Assert.True(GlobalFunction.CanDraw(arrSession, new DateTime(2026, 12, 1, 13, 45, 0)));
            Assert.False(GlobalFunction.CanDraw(arrSession, new DateTime(2026, 12, 1, 20, 0, 0)));
        }

        [Fact]
        public void CanDrawAcrossMidnightInAnOvernightSession()
        {
            List<TradingTimeInfo> arrSession = new List<TradingTimeInfo>() { new TradingTimeInfo() { OpenTime = new DateTime(2026, 12, 9, 15, 0, 0), CloseTime = new DateTime(2026, 12, 10, 5, 0, 0) } };

            // In the 15:00 to 05:00 session, 23:00 and 04:59 fall inside, and 10:00 falls in the
            // gap.
            Assert.True(GlobalFunction.CanDraw(arrSession, new DateTime(2026, 12, 1, 23, 0, 0)));
            Assert.True(GlobalFunction.CanDraw(arrSession, new DateTime(2026, 12, 1, 4, 59, 0)));
            Assert.False(GlobalFunction.CanDraw(arrSession, new DateTime(2026, 12, 1, 10, 0, 0)));
        }

        [Fact]
        public void GetLocalTimeTurnsQuoteTimeFromUtc()
        {
            // 13005 is read as hhmmss 01:30:05 in UTC, so the expected value goes through
            // ToLocalTime.
            Assert.True(GlobalFunction.GetLocalTime(20261210, 13005, out DateTime daTime));
            Assert.Equal(new DateTime(2026, 12, 10, 1, 30, 5, DateTimeKind.Utc).ToLocalTime(), daTime);
        }

        [Fact]
        public void GetLocalTimeFailsWithoutDateAndTime()
        {
            Assert.False(GlobalFunction.GetLocalTime(0, 0, out _));
        }

        [Fact]
        public void GetUSymbolInsertsTheHedgePrefixUnlessTheUnderlyingIsASpot()
        {
            // When the underlying is the symbol itself, U_ goes before the exchange. A spot
            // underlying of type S leaves the symbol unchanged.
            Assert.Equal("TC.F.U_TWF.FITX.202612", GlobalFunction.GetUSymbol("TC.F.TWF.FITX.202612", "TC.F.TWF.FITX.202612"));
            Assert.Equal("TC.F.TWF.FITX.202612", GlobalFunction.GetUSymbol("TC.F.TWF.FITX.202612", "TC.S.TWSE.TAIEX"));
        }

        [Fact]
        public void ConvertToMinTimeRoundsUpToTheNextMinute()
        {
            // 09:00:01 rounds up to 09:01:00, while an exact minute is kept.
            Assert.Equal(new DateTime(2026, 12, 10, 9, 1, 0), GlobalFunction.ConvertToMinTime(new DateTime(2026, 12, 10, 9, 0, 1)));
            Assert.Equal(new DateTime(2026, 12, 10, 9, 0, 0), GlobalFunction.ConvertToMinTime(new DateTime(2026, 12, 10, 9, 0, 0)));
        }
    }
}
