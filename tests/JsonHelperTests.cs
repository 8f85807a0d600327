/*
 * Checks that the JSON helpers fall back to the caller's default when a key is missing or an enum
 * value does not parse. Malformed text must give empty containers rather than throw.
 */
using Newtonsoft.Json.Linq;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Utilities;
using Xunit;

namespace VolatilityTrend2Lite.Tests
{
    public class JsonHelperTests
    {
        [Fact]
        public void MissingKeysGiveTheDefaults()
        {
            JObject objData = "{\"Interval\":5}".TryParseJObject();

            // Interval is present, so 5 wins over the default 1; Title and IsEnable are missing
            // and give x and true.
            Assert.Equal(5, JsonHelper.GetSafeJsonIntegerData(objData, "Interval", 1));
            Assert.Equal("x", objData.GetSafeJsonStringData("Title", "x"));
            Assert.True(JsonHelper.GetSafeJsonBooleanData(objData, "IsEnable", true));
        }

        [Fact]
        public void AnEnumThatDoesNotParseGivesTheDefault()
        {
            JObject objData = JObject.Parse("{\"Chart\":\"IV\",\"Mode\":\"Nothing\"}");

            Assert.Equal(Chart.IV, JsonHelper.GetSafeJsonEnumData(objData, "Chart", Chart.None));
            // Nothing is not a ChartMode name, so the default None comes back.
            Assert.Equal(ChartMode.None, JsonHelper.GetSafeJsonEnumData(objData, "Mode", ChartMode.None));
        }

        [Fact]
        public void JsonThatDoesNotParseGivesEmptyContainers()
        {
            // Truncated text yields an empty JObject and an empty JArray.
            Assert.Empty("{not json".TryParseJObject());
            Assert.Empty(JsonHelper.TryParseJArray("[1,"));
        }
    }
}
