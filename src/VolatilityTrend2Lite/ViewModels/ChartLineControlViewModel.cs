/*
 * Holds one legend line's state in a ChartLineControl model and mirrors it onto a chart series and
 * its last-value marker. Initial must run first: it stores the series and annotation that
 * SetLineStyle and SetLineVisible write to, so either call before Initial dereferences null. The
 * style command copies the current state into a StyleSettingViewModel and shows the dialog. On
 * confirm it reapplies style and visibility and raises SettingChanged; any exception there is
 * logged, not thrown.
 */
using Prism.Mvvm;
using Puzzle.Predefine.Command;
using SciChart.Charting.Model.ChartSeries;
using System;
using System.Windows.Input;
using System.Windows.Media;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Views;

namespace VolatilityTrend2Lite.ViewModels
{
    /// <summary>
    /// 圖例中一條線的狀態與樣式
    /// </summary>
    public class ChartLineControlViewModel : BindableBase
    {
        #region - Property -

        /// <summary>
        /// Each property below writes through to m_objModel and raises PropertyChanged only when
        /// the new value differs from the stored one.
        /// </summary>
        public string Name
        {
            get => m_objModel.Name;
            set
            {
                if (m_objModel.Name == value)
                    return;

                m_objModel.Name = value;
                RaisePropertyChanged("Name");
            }
        }
        public string Value
        {
            get => m_objModel.Value;
            set
            {
                if (m_objModel.Value == value)
                    return;

                m_objModel.Value = value;
                RaisePropertyChanged("Value");
            }
        }
        /// <summary>
        /// SolidColorBrush has no value equality, so this compares references; SetLineStyle always
        /// passes a new brush, so a change is raised even when the color is the same.
        /// </summary>
        public SolidColorBrush LineColor
        {
            get => m_objModel.LineColor;
            set
            {
                if (m_objModel.LineColor == value)
                    return;

                m_objModel.LineColor = value;
                RaisePropertyChanged("LineColor");
            }
        }
        public int LineThickness
        {
            get => m_objModel.LineThickness;
            set
            {
                if (m_objModel.LineThickness == value)
                    return;

                m_objModel.LineThickness = value;
                RaisePropertyChanged("LineThickness");
            }
        }
        public LineType LineType
        {
            get => m_objModel.LineType;
            set
            {
                if (m_objModel.LineType == value)
                    return;

                m_objModel.LineType = value;
                RaisePropertyChanged("LineType");
            }
        }
        /// <summary>
        /// Only stored and reported here; nothing in this class applies it to the series.
        /// </summary>
        public LineUpdateType LineUpdateType
        {
            get => m_objModel.LineUpdateType;
            set
            {
                if (m_objModel.LineUpdateType == value)
                    return;

                m_objModel.LineUpdateType = value;
                RaisePropertyChanged("LineUpdateType");
            }
        }
        public bool IsLineVisible
        {
            get => m_objModel.IsLineVisible;
            set
            {
                if (m_objModel.IsLineVisible == value)
                    return;

                m_objModel.IsLineVisible = value;
                RaisePropertyChanged("IsLineVisible");
            }
        }
        public bool IsAnnotationVisible
        {
            get => m_objModel.IsAnnotationVisible;
            set
            {
                if (m_objModel.IsAnnotationVisible == value)
                    return;

                m_objModel.IsAnnotationVisible = value;
                RaisePropertyChanged("IsAnnotationVisible");
            }
        }
        public ICommand OpenStyleSettingCommand
        {
            get => m_objOpenStyleSettingCommand;
        }
        /// <summary>
        /// Raised only after the style dialog is confirmed; Initial, SetLineStyle and
        /// SetLineVisible never raise it.
        /// </summary>
        public event Action SettingChanged;

        #endregion

        #region - Member Variable -

        /// <summary>
        /// Created up front, so the getters return the model's defaults before Initial is called.
        /// </summary>
        private ChartLineControl m_objModel = new ChartLineControl();
        private RelayCommand m_objOpenStyleSettingCommand;
        private LineRenderableSeriesViewModel m_objRenderableSeries;
        private AxisMarkerAnnotationViewModel m_objAnnotation;
        /// <summary>
        /// Used only to tag log lines.
        /// </summary>
        private string m_strVarietyNameCode;

        #endregion

        #region - Constructor -

        public ChartLineControlViewModel()
        {
            m_objOpenStyleSettingCommand = new RelayCommand(OnOpenStyleSetting);
        }

        #endregion

        #region - Public Method -

        /// <summary>
        /// Stores the series and annotation before the setters below, which write to them; every
        /// line starts solid, thickness 1, updating on each tick.
        /// </summary>
        public void Initial(string strVarietyNameCode, string strName, Color objColor, bool bIsLineVisible, bool bIsAnnotationVisible, LineRenderableSeriesViewModel objRenderableSeries, AxisMarkerAnnotationViewModel objAnnotation)
        {
            m_strVarietyNameCode = strVarietyNameCode;
            m_objRenderableSeries = objRenderableSeries;
            m_objAnnotation = objAnnotation;
            Name = strName;
            LineUpdateType = LineUpdateType.OnTick;
            SetLineStyle(objColor, 1, LineType.Solid);
            SetLineVisible(bIsLineVisible, bIsAnnotationVisible);
        }

        /// <summary>
        /// 設定線的顏色、粗細、型態
        /// </summary>
        public void SetLineStyle(Color objColor, int iThickness, LineType enumLineType)
        {
            LineColor = new SolidColorBrush(objColor);
            LineThickness = iThickness;
            LineType = enumLineType;
            // The series receives the raw Color and thickness, while the bound LineColor property
            // holds a brush.
            m_objRenderableSeries.Stroke = objColor;
            m_objRenderableSeries.StrokeThickness = iThickness;
            // Dash arrays alternate on and off lengths: Dash is 6 on, 3 off; Dot is 1 on, 2 off;
            // DashDot follows a 6-long dash with a 1-long dot, each gap 3.
            switch (enumLineType)
            {
                case LineType.Dash:
                    m_objRenderableSeries.StrokeDashArray = new double[] { 6, 3 };
                    break;
                case LineType.Dot:
                    m_objRenderableSeries.StrokeDashArray = new double[] { 1, 2 };
                    break;
                case LineType.DashDot:
                    m_objRenderableSeries.StrokeDashArray = new double[] { 6, 3, 1, 3 };
                    break;
                default:
                    // Solid, or any value not listed, clears the dash pattern so the line is drawn
                    // unbroken.
                    m_objRenderableSeries.StrokeDashArray = null;
                    break;
            }
        }

        /// <summary>
        /// 設定線與最後一點標示是否顯示
        /// </summary>
        public void SetLineVisible(bool bIsLineVisible, bool bIsAnnotationVisible)
        {
            IsLineVisible = bIsLineVisible;
            IsAnnotationVisible = bIsAnnotationVisible;
            m_objRenderableSeries.IsVisible = bIsLineVisible;
            // The annotation takes the inverse flag: showing the marker means IsHidden is false.
            m_objAnnotation.IsHidden = !bIsAnnotationVisible;
        }

        #endregion

        #region - Private Method -

        /// <summary>
        /// 開啟樣式設定視窗，確認後套用並通知設定變更
        /// </summary>
        private void OnOpenStyleSetting()
        {
            try
            {
                // The dialog edits a copy, so cancelling leaves this line unchanged.
                StyleSettingViewModel objStyleSetting = new StyleSettingViewModel();
                objStyleSetting.LineColor = LineColor;
                objStyleSetting.LineVisible = IsLineVisible;
                objStyleSetting.ShowLineMarker = IsAnnotationVisible;
                objStyleSetting.LineThickness = LineThickness;
                objStyleSetting.LineTypeSelected = LineType;
                objStyleSetting.LineUpdateTypeSelected = LineUpdateType;

                StyleSettingView objStyleSettingView = new StyleSettingView();
                objStyleSettingView.DataContext = objStyleSetting;
                // ShowDialog returns a nullable bool; false or null skips every change below.
                if (objStyleSettingView.ShowDialog() == true)
                {
                    SetLineStyle(objStyleSetting.LineColor.Color, objStyleSetting.LineThickness, objStyleSetting.LineTypeSelected);
                    SetLineVisible(objStyleSetting.LineVisible, objStyleSetting.ShowLineMarker);
                    LineUpdateType = objStyleSetting.LineUpdateTypeSelected;
                    // Raised after all values are applied, so handlers read the final state.
                    SettingChanged?.Invoke();
                }
            }
            catch (Exception e)
            {
                // Logging instead of rethrowing keeps an error in the dialog from escaping the
                // command to WPF.
                VolatilityTrend2LiteModule.WriteLog($"[{m_strVarietyNameCode}][ChartLineControlViewModel]{nameof(OnOpenStyleSetting)}() {e}", true);
            }
        }

        #endregion
    }
}
