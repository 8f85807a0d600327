/*
 * Reaches the view model's private quote and greeks queues through reflection to test its
 * background processing. Items that fail are still taken off, so the queue drains. After Dispose,
 * newly queued items stay where they are. Each queue is locked on itself while enqueuing.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces.Services;
using VolatilityTrend2Lite.ViewModels;
using Xunit;

namespace VolatilityTrend2Lite.Tests
{
    public class RealtimeDataTests
    {
        [Fact]
        public void AFailingItemDoesNotStopTheQuoteQueue()
        {
            VolatilityTrend2LiteModule.m_objIGobalSetting = new GobalSetting();
            VolatilityTrend2LiteViewModel objViewModel = new VolatilityTrend2LiteViewModel();
            // No start call is made, so the workers must already run after construction to drain
            // what is added.
            Queue<QuoteData> quQuoteData = GetQueue<QuoteData>(objViewModel, "m_quQuoteData");

            // 尚未設定圖表，每一筆都會失敗
            lock (quQuoteData)
            {
                quQuoteData.Enqueue(new QuoteData("TC.F.TWF.FITX.202612", SymbolType.S));
                quQuoteData.Enqueue(new QuoteData("TC.F.TWF.FITX.202612", SymbolType.S));
            }

            // Waits up to 2000 ms for both items to be taken; false means a failing item halted
            // the loop.
            Assert.True(SpinWait.SpinUntil(() => quQuoteData.Count == 0, 2000));
            // Dispose stops the threads so they do not outlive the test.
            objViewModel.Dispose();
        }

        [Fact]
        public void DisposeStopsTheProcessingThreads()
        {
            VolatilityTrend2LiteModule.m_objIGobalSetting = new GobalSetting();
            VolatilityTrend2LiteViewModel objViewModel = new VolatilityTrend2LiteViewModel();
            Queue<QuoteData> quQuoteData = GetQueue<QuoteData>(objViewModel, "m_quQuoteData");
            Queue<QuoteData> quSpreadQuoteData = GetQueue<QuoteData>(objViewModel, "m_quSpreadQuoteData");
            Queue<GreeksData> quGreeksData = GetQueue<GreeksData>(objViewModel, "m_quGreeksData");

            objViewModel.Dispose();
            // Items go in after Dispose, and the 500 ms sleep gives any live worker time to take
            // them.
            lock (quQuoteData) quQuoteData.Enqueue(new QuoteData("TC.F.TWF.FITX.202612", SymbolType.S));
            lock (quSpreadQuoteData) quSpreadQuoteData.Enqueue(new QuoteData("TC.F.TWF.FITX.202612", SymbolType.S));
            lock (quGreeksData) quGreeksData.Enqueue(new GreeksData("TC.F.TWF.FITX.202612"));
            Thread.Sleep(500);

            // A count of 1 in every queue shows nothing was consumed.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { quQuoteData.Count, quSpreadQuoteData.Count, quGreeksData.Count });
        }

        private static Queue<T> GetQueue<T>(VolatilityTrend2LiteViewModel objViewModel, string strName)
        {
            // The field is looked up by name, so a renamed field makes GetValue throw here.
            return (Queue<T>)typeof(VolatilityTrend2LiteViewModel).GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(objViewModel);
        }
    }
}
