/*
 * Holds fixed keys and values shared across the program, plus the settings file path, which the
 * static constructor builds once from the entry assembly's folder.
 */
using System.Reflection;

namespace VolatilityTrend2Lite.Utilities
{
    static class GlobalDefine
    {
        public static string PSKEW_KEY
        {
            get { return "PSkew"; }
        }
        public static string CSKEW_KEY
        {
            get { return "CSkew"; }
        }
        public static string USER_SETTING_PATH { get; private set; }
        public static decimal TCORE_PRICE
        {
            get
            {
                return 10000000000;
            }
        }

        static GlobalDefine()
        {
            string strEntryPath = Assembly.GetEntryAssembly().Location;
            string strProgramDir = System.IO.Path.GetDirectoryName(strEntryPath);
            // UserSetting.ini is expected beside the running executable.
            USER_SETTING_PATH = strProgramDir + "\\UserSetting.ini";
        }
    }
}
