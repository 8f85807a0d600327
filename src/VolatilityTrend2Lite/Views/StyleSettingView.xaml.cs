/*
 * Code-behind of a dialog that closes itself when its StyleSettingViewModel raises CloseWindow. On
 * each DataContext change it moves that handler from the old view model to the new one. The flag
 * passed becomes DialogResult, which ShowDialog returns to the caller.
 */
using System.Windows;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Views
{
    /// <summary>
    /// 線條樣式設定視窗
    /// </summary>
    public partial class StyleSettingView : Window
    {
        public StyleSettingView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is StyleSettingViewModel objOld)
                objOld.CloseWindow -= OnCloseWindow;
            if (e.NewValue is StyleSettingViewModel objNew)
                objNew.CloseWindow += OnCloseWindow;
        }

        private void OnCloseWindow(bool bIsDetermine)
        {
            DialogResult = bIsDetermine;
        }
    }
}
