/*
 * Code-behind linking the chart controls to the current VolatilityTrend2LiteViewModel. On every
 * DataContext change it detaches the interval converter, wheel-zoom modifier and chart-size
 * handlers from the previous view model and attaches them to the new one, so a replaced view model
 * gets no further events from this view. Mouse handlers forward to the view model's commands and
 * do nothing while no view model is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VolatilityTrend2Lite.Converters;
using VolatilityTrend2Lite.ViewModels;

namespace VolatilityTrend2Lite.Views
{
    /// <summary>
    /// 波動率走勢看板：把畫面事件交給 VolatilityTrend2LiteViewModel
    /// </summary>
    public partial class VolatilityTrend2LiteView : UserControl
    {
        #region - Member Variable -

        private VolatilityTrend2LiteViewModel m_objViewModel;
        private IntervalConverter m_objIntervalConverter;

        #endregion

        #region - Constructor -

        public VolatilityTrend2LiteView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which loads the resources this key is looked up in.
            m_objIntervalConverter = (IntervalConverter)Resources["IntervalConverter"];
            DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region - Private Method -

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_objViewModel != null)
            {
                m_objIntervalConverter.OnIntervalChanged -= m_objViewModel.OnIntervalChanged;
                m_objMouseWheelZoomModifier.OnScrolling -= m_objViewModel.OnChartScrolling;
                m_objMouseWheelZoomModifier.OnScrolled -= m_objViewModel.OnChartScrolled;
                m_objViewModel.OnGetControllerSize -= GetChartSize;
            }

            // A DataContext that is not this view model type leaves the field null, so nothing is
            // attached and the mouse handlers do nothing.
            m_objViewModel = e.NewValue as VolatilityTrend2LiteViewModel;
            if (m_objViewModel != null)
            {
                m_objIntervalConverter.OnIntervalChanged += m_objViewModel.OnIntervalChanged;
                m_objMouseWheelZoomModifier.OnScrolling += m_objViewModel.OnChartScrolling;
                m_objMouseWheelZoomModifier.OnScrolled += m_objViewModel.OnChartScrolled;
                m_objViewModel.OnGetControllerSize += GetChartSize;
            }
        }

        /// <summary>
        /// 圖表大小（可能由背景執行緒詢問）
        /// </summary>
        private Size GetChartSize()
        {
            // Dispatcher.Invoke blocks a background caller until the UI thread reads the sizes,
            // and runs directly when already on the UI thread; before layout both sizes are 0.
            return Dispatcher.Invoke(() => new Size(m_objChartSurface.ActualWidth, m_objChartSurface.ActualHeight));
        }

        private void OnChartMouseMove(object sender, MouseEventArgs e)
        {
            m_objViewModel?.ChartMouseMoveCommand.Execute(null);
        }

        private void OnChartMouseLeave(object sender, MouseEventArgs e)
        {
            m_objViewModel?.ChartMouseLeaveCommand.Execute(null);
        }

        private void OnChartMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_objViewModel?.ChartMouseDownCommand.Execute(null);
        }

        private void OnChartMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_objViewModel?.ChartMouseUpCommand.Execute(null);
        }

        #endregion
    }
}
