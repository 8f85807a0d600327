/*
 * Module entry point whose OnInitialized resolves the host's quote, Greeks, language,
 * global-setting and event-platform services into public static fields, so the rest of the plug-in
 * reaches them without the container. RegisterTypes registers nothing. WriteLog appends one
 * timestamped Info or Exception line to a per-day file and never throws.
 */
using Prism.Ioc;
using Prism.Modularity;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine.Interfaces;
using Puzzle.Predefine.Interfaces.Culture;
using Puzzle.Predefine.Interfaces.Services;
using Puzzle.Predefine.Interfaces.Services.Quote;
using System;
using System.IO;

namespace VolatilityTrend2Lite
{
    /// <summary>
    /// 外掛進入點：取得主程式提供的服務
    /// </summary>
    public class VolatilityTrend2LiteModule : IModule
    {
        #region - Member Variable -

        public static IQuoteService m_objQuoteService;
        public static IGreeksService m_objGreekServices;
        public static ILanguageSupport m_objLanguageSupport;
        public static IGobalSetting m_objIGobalSetting;
        public static IEventPlatformFactory m_objEventPlatformFactory;
        public static bool m_bIsDebugMode = false;
        /// <summary>
        /// One lock for all callers, so lines written from different threads do not interleave or
        /// collide on the shared file.
        /// </summary>
        private static readonly object m_objLogLock = new object();

        #endregion

        #region - Public Method -

        public void RegisterTypes(IContainerRegistry objContainerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider objContainerProvider)
        {
            // A service missing from the container fails the resolve here, before the initialized
            // line is logged.
            m_objQuoteService = objContainerProvider.Resolve<IQuoteService>();
            m_objGreekServices = objContainerProvider.Resolve<IGreeksService>();
            m_objLanguageSupport = objContainerProvider.Resolve<ILanguageSupport>();
            m_objIGobalSetting = objContainerProvider.Resolve<IGobalSetting>();
            m_objEventPlatformFactory = objContainerProvider.Resolve<IEventPlatformFactory>();
            WriteLog("initialized");
        }

        /// <summary>
        /// 寫入記錄檔（程式目錄 Log\VolatilityTrend2Lite_yyyyMMdd.log）
        /// </summary>
        /// <param name="strMsg">訊息</param>
        /// <param name="bIsException">是否為例外</param>
        public static void WriteLog(string strMsg, bool bIsException = false)
        {
            // Every failure, including a locked or unwritable file, is swallowed, so callers such
            // as catch blocks can log without a second exception.
            try
            {
                string strDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                string strLine = $"{DateTime.Now:yyyy/MM/dd HH:mm:ss.fff} [{(bIsException ? "Exception" : "Info")}] {strMsg}{Environment.NewLine}";
                lock (m_objLogLock)
                {
                    // Does nothing when the folder exists, so each write can call it.
                    Directory.CreateDirectory(strDir);
                    File.AppendAllText(Path.Combine(strDir, $"VolatilityTrend2Lite_{DateTime.Now:yyyyMMdd}.log"), strLine);
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
