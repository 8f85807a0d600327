/*
 * Adapts SciChart's mouse-wheel zoom so that the wheel pans by default and zooms only while Ctrl
 * is held. Each wheel event sets the action type and clears the modifier. It then raises
 * OnScrolling, lets the base class perform the zoom or pan, and raises OnScrolled, so subscribers
 * can bracket the viewport change.
 */
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;
using System;

namespace VolatilityTrend2Lite.Providers
{
    /// <summary>
    /// 自訂 Mouse Wheel 的行為
    /// </summary>
    class VolatilityTrend2LiteMouseWheelZoomModifier : MouseWheelZoomModifier
    {
        public event Action OnScrolling;
        public event Action OnScrolled;

        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            // Only a modifier equal to exactly Ctrl selects zoom; every other value, including
            // none, pans.
            switch (e.Modifier)
            {
                case MouseModifier.Ctrl:
                    ActionType = ActionType.Zoom;
                    break;
                default:
                    ActionType = ActionType.Pan;
                    break;
            }

            // OnScrolled 固定觸發在 OnModifierMouseWheel 之後
            e.Modifier = MouseModifier.None;
            OnScrolling?.Invoke();
            base.OnModifierMouseWheel(e);
            OnScrolled?.Invoke();
        }
    }
}
