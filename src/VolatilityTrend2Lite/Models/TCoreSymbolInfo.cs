/*
 * Receives the parts that GlobalFunction.ParseTCoreSymbol cuts from a dot-separated symbol; any
 * part the symbol lacks stays null.
 */
namespace VolatilityTrend2Lite.Models
{
    /// <summary>
    /// TCore 商品名稱解析結果
    /// </summary>
    class TCoreSymbolInfo
    {
        public string Month { get; set; }
        public string Strike { get; set; }
        public string Type { get; set; }
        public string Exchange { get; set; }
        public string Variety { get; set; }
        public string CallPut { get; set; }
    }
}
