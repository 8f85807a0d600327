/*
 * Code-behind of a dialog whose confirm handler sets DialogResult true, which closes the window
 * and makes ShowDialog return true.
 */
using System.Windows;

namespace VolatilityTrend2Lite.Views
{
    /// <summary>
    /// 圖表設定視窗（自訂交易時間）
    /// </summary>
    public partial class ChartSettingView : Window
    {
        public ChartSettingView()
        {
            InitializeComponent();
        }

        private void OnDetermine(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
