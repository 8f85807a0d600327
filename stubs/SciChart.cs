// 替代品（stand-in）：SciChart 繪圖元件（NuGet 無法取得）的最小替代。不繪圖；資料物件真的保存資料，
// 因為本專案會讀回；畫面元素只保存繫結的值，滾輪、拖曳與游標修飾器做專案讀得到的實際工作。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace SciChart.Data.Model
{
    public interface IRange
    {
        IComparable Min { get; set; }
        IComparable Max { get; set; }
    }

    /// <summary>
    /// 以索引表示的範圍
    /// </summary>
    public class IndexRange : IRange
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public IndexRange(int iMin, int iMax)
        {
            Min = iMin;
            Max = iMax;
        }

        IComparable IRange.Min { get => Min; set => Min = Convert.ToInt32(value); }
        IComparable IRange.Max { get => Max; set => Max = Convert.ToInt32(value); }
    }

    public static class RangeFactory
    {
        public static IRange NewRange(Type objRangeType, IComparable objMin, IComparable objMax)
        {
            return (IRange)Activator.CreateInstance(objRangeType, objMin, objMax);
        }
    }
}

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries
    {
        string SeriesName { get; set; }
        int Count { get; }
        object SyncRoot { get; }
    }

    public interface IDataSeries<TX, TY> : IDataSeries
    {
        IList<TX> XValues { get; }
        IList<TY> YValues { get; }
    }

    /// <summary>
    /// X/Y 資料序列，依 X 排序保存；異動在 SyncRoot 鎖內進行，讀取端可用同一把鎖
    /// </summary>
    public class XyDataSeries<TX, TY> : IDataSeries<TX, TY>
    {
        private readonly List<TX> m_arrXValues = new List<TX>();
        private readonly List<TY> m_arrYValues = new List<TY>();

        public string SeriesName { get; set; }
        public object SyncRoot { get; } = new object();
        public int Count => m_arrXValues.Count;
        public IList<TX> XValues => m_arrXValues;
        public IList<TY> YValues => m_arrYValues;

        public void Append(TX objX, TY objY)
        {
            lock (SyncRoot)
            {
                m_arrXValues.Add(objX);
                m_arrYValues.Add(objY);
            }
        }

        public void Insert(int iIndex, TX objX, TY objY)
        {
            lock (SyncRoot)
            {
                m_arrXValues.Insert(iIndex, objX);
                m_arrYValues.Insert(iIndex, objY);
            }
        }

        public void InsertRange(int iIndex, IEnumerable<TX> arrX, IEnumerable<TY> arrY)
        {
            lock (SyncRoot)
            {
                m_arrXValues.InsertRange(iIndex, arrX);
                m_arrYValues.InsertRange(iIndex, arrY);
            }
        }

        public void RemoveRange(int iIndex, int iCount)
        {
            lock (SyncRoot)
            {
                m_arrXValues.RemoveRange(iIndex, iCount);
                m_arrYValues.RemoveRange(iIndex, iCount);
            }
        }

        /// <summary>
        /// 更新指定 X 的 Y 值
        /// </summary>
        public void Update(TX objX, TY objY)
        {
            lock (SyncRoot)
            {
                int iIndex = m_arrXValues.BinarySearch(objX);
                if (iIndex < 0)
                    iIndex = m_arrXValues.IndexOf(objX);
                if (iIndex >= 0)
                    m_arrYValues[iIndex] = objY;
            }
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
                m_arrXValues.Clear();
                m_arrYValues.Clear();
            }
        }

        public IDataSeries<TX, TY> Clone()
        {
            XyDataSeries<TX, TY> objClone = new XyDataSeries<TX, TY>() { SeriesName = SeriesName };
            lock (SyncRoot)
            {
                objClone.InsertRange(0, m_arrXValues, m_arrYValues);
            }
            return objClone;
        }

        /// <summary>
        /// 暫停重繪；替代品不繪圖，故只回傳空的釋放物件
        /// </summary>
        public IDisposable SuspendUpdates()
        {
            return new EmptyDisposable();
        }

        private class EmptyDisposable : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    /// <summary>
    /// Plain auto-properties that raise no change notification, so changing Stroke or IsVisible
    /// here reaches no chart; SciChart's series view models notify the bound chart of such changes.
    /// </summary>
    public class LineRenderableSeriesViewModel
    {
        public IDataSeries DataSeries { get; set; }
        public Color Stroke { get; set; }
        public int StrokeThickness { get; set; }
        public double[] StrokeDashArray { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class AxisMarkerAnnotationViewModel
    {
        public IComparable Y1 { get; set; }
        public bool IsHidden { get; set; }
    }
}

namespace SciChart.Charting.Model.ChartData
{
    public class SeriesInfo
    {
        public string SeriesName { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// 游標所在位置各序列的值
    /// </summary>
    public class ChartDataObject
    {
        public ObservableCollection<SeriesInfo> SeriesInfo { get; } = new ObservableCollection<SeriesInfo>();
    }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public abstract class LabelProviderBase
    {
        public virtual string FormatLabel(IComparable dataValue)
        {
            return dataValue?.ToString() ?? "";
        }

        public virtual string FormatCursorLabel(IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }
    }
}

namespace SciChart.Core.Utility.Mouse
{
    public enum MouseModifier
    {
        None,
        Ctrl,
    }

    public class ModifierMouseArgs
    {
        public MouseModifier Modifier { get; set; }
        public int Delta { get; set; }
    }
}

namespace SciChart.Charting
{
    public enum ActionType
    {
        Zoom,
        Pan,
    }
}

namespace SciChart.Charting.Visuals.Axes
{
    /// <summary>
    /// 座標軸：保存顯示範圍與標示產生器
    /// </summary>
    public class AxisBase : FrameworkElement
    {
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(nameof(VisibleRange), typeof(IRange), typeof(AxisBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty LabelProviderProperty = DependencyProperty.Register(nameof(LabelProvider), typeof(LabelProviderBase), typeof(AxisBase));

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public LabelProviderBase LabelProvider
        {
            get => (LabelProviderBase)GetValue(LabelProviderProperty);
            set => SetValue(LabelProviderProperty, value);
        }
    }

    public class CategoryDateTimeAxis : AxisBase
    {
    }

    public class NumericAxis : AxisBase
    {
    }
}

namespace SciChart.Charting.ChartModifiers
{
    using SciChart.Charting.Visuals;

    public abstract class ChartModifierBase : FrameworkElement
    {
        public SciChartSurface ParentSurface { get; internal set; }

        public virtual void OnModifierMouseWheel(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseMove(Point objPoint)
        {
        }

        public virtual void OnModifierMouseDown(Point objPoint)
        {
        }

        public virtual void OnModifierMouseUp(Point objPoint)
        {
        }
    }

    /// <summary>
    /// 修飾器群組
    /// </summary>
    [System.Windows.Markup.ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        public List<ChartModifierBase> ChildModifiers { get; } = new List<ChartModifierBase>();
    }

    /// <summary>
    /// 滾輪：Pan 平移 X 軸顯示範圍，Zoom 縮放
    /// </summary>
    public class MouseWheelZoomModifier : ChartModifierBase
    {
        public ActionType ActionType { get; set; } = ActionType.Zoom;

        /// <summary>
        /// Acts only on an IndexRange X axis and moves both ends by a tenth of its width, not
        /// around the mouse as SciChart zooms. For 0..100 a forward notch gives 10..90 with Zoom
        /// and -10..90 with Pan; the Ctrl flag is ignored.
        /// </summary>
        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            if (!(ParentSurface?.XAxis?.VisibleRange is IndexRange objRange))
                return;

            int iDirection = e.Delta > 0 ? 1 : -1;
            int iStep = Math.Max(1, (objRange.Max - objRange.Min) / 10);
            if (ActionType == ActionType.Zoom)
                ParentSurface.XAxis.VisibleRange = new IndexRange(objRange.Min + iDirection * iStep, objRange.Max - iDirection * iStep);
            else
                ParentSurface.XAxis.VisibleRange = new IndexRange(objRange.Min - iDirection * iStep, objRange.Max - iDirection * iStep);
        }
    }

    /// <summary>
    /// 拖曳：按住左鍵拖曳時平移 X 軸顯示範圍（只動 X 軸）
    /// </summary>
    public class ZoomPanModifier : ChartModifierBase
    {
        private Point m_objLastPoint;

        public override void OnModifierMouseDown(Point objPoint)
        {
            if (ParentSurface == null)
                return;
            ParentSurface.CaptureMouse();
            m_objLastPoint = objPoint;
        }

        /// <summary>
        /// Pans only the X axis, while SciChart's ZoomPanModifier pans both axes by default. Pixels
        /// convert to indices by range width over surface width: with 0..200 on 1000 pixels, a
        /// 50-pixel drag right gives a shift of -10. A move rounding to 0 keeps the old start
        /// point, so small moves add up.
        /// </summary>
        public override void OnModifierMouseMove(Point objPoint)
        {
            if (ParentSurface == null || !ParentSurface.IsMouseCaptured || !(ParentSurface.XAxis?.VisibleRange is IndexRange objRange) || ParentSurface.ActualWidth <= 0)
                return;

            int iShift = (int)Math.Round(-(objPoint.X - m_objLastPoint.X) * (objRange.Max - objRange.Min) / ParentSurface.ActualWidth);
            if (iShift == 0)
                return;
            ParentSurface.XAxis.VisibleRange = new IndexRange(objRange.Min + iShift, objRange.Max + iShift);
            m_objLastPoint = objPoint;
        }

        public override void OnModifierMouseUp(Point objPoint)
        {
            ParentSurface?.ReleaseMouseCapture();
        }
    }

    /// <summary>
    /// 游標：把滑鼠下方索引的各序列 Y 值寫入 SeriesData（與序列的異動共用 SyncRoot 鎖）
    /// </summary>
    public class RolloverModifier : ChartModifierBase
    {
        public static readonly DependencyProperty SeriesDataProperty = DependencyProperty.Register(nameof(SeriesData), typeof(ChartDataObject), typeof(RolloverModifier));
        public static readonly DependencyProperty ShowVerticalLineProperty = DependencyProperty.Register(nameof(ShowVerticalLine), typeof(bool), typeof(RolloverModifier));
        public static readonly DependencyProperty ShowHorizontalLineProperty = DependencyProperty.Register(nameof(ShowHorizontalLine), typeof(bool), typeof(RolloverModifier));

        public ChartDataObject SeriesData
        {
            get => (ChartDataObject)GetValue(SeriesDataProperty);
            set => SetValue(SeriesDataProperty, value);
        }

        public bool ShowVerticalLine
        {
            get => (bool)GetValue(ShowVerticalLineProperty);
            set => SetValue(ShowVerticalLineProperty, value);
        }

        public bool ShowHorizontalLine
        {
            get => (bool)GetValue(ShowHorizontalLineProperty);
            set => SetValue(ShowHorizontalLineProperty, value);
        }

        /// <summary>
        /// Maps mouse X linearly to an index instead of hit-testing points, and draws no tooltip or
        /// lines whatever ShowVerticalLine says: with 100..300 on 1000 pixels, X 250 gives index
        /// 150. Only series with DateTime X and double Y are read, and an index outside a series
        /// leaves it out.
        /// </summary>
        public override void OnModifierMouseMove(Point objPoint)
        {
            if (SeriesData == null || !(ParentSurface?.XAxis?.VisibleRange is IndexRange objRange) || ParentSurface.ActualWidth <= 0)
                return;

            int iIndex = (int)Math.Round(objRange.Min + objPoint.X / ParentSurface.ActualWidth * (objRange.Max - objRange.Min));
            SeriesData.SeriesInfo.Clear();
            foreach (LineRenderableSeriesViewModel objSeries in ParentSurface.RenderableSeries ?? new object[0])
            {
                if (!(objSeries.DataSeries is IDataSeries<DateTime, double> objData))
                    continue;
                lock (objData.SyncRoot)
                {
                    if (iIndex >= 0 && iIndex < objData.Count)
                        SeriesData.SeriesInfo.Add(new SeriesInfo() { SeriesName = objData.SeriesName, Value = objData.YValues[iIndex] });
                }
            }
        }
    }

    /// <summary>
    /// 十字線（只保存是否啟用）
    /// </summary>
    public class CursorModifier : ChartModifierBase
    {
    }
}

namespace SciChart.Charting.Visuals
{
    /// <summary>
    /// 圖表面板：不繪圖，保存序列、標註、座標軸，並把滑鼠交給修飾器
    /// </summary>
    public class SciChartSurface : Control
    {
        public static readonly DependencyProperty RenderableSeriesProperty = DependencyProperty.Register(nameof(RenderableSeries), typeof(IEnumerable), typeof(SciChartSurface));
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register(nameof(Annotations), typeof(IEnumerable), typeof(SciChartSurface));

        private AxisBase m_objXAxis;
        private AxisBase m_objYAxis;
        private ChartModifierBase m_objChartModifier;

        public IEnumerable RenderableSeries
        {
            get => (IEnumerable)GetValue(RenderableSeriesProperty);
            set => SetValue(RenderableSeriesProperty, value);
        }

        public IEnumerable Annotations
        {
            get => (IEnumerable)GetValue(AnnotationsProperty);
            set => SetValue(AnnotationsProperty, value);
        }

        /// <summary>
        /// Plain properties, not dependency properties as on SciChart's surface, so they cannot be
        /// bound; Adopt makes the axis inherit the surface's DataContext for its own bindings.
        /// </summary>
        public AxisBase XAxis
        {
            get => m_objXAxis;
            set => m_objXAxis = Adopt(value);
        }

        public AxisBase YAxis
        {
            get => m_objYAxis;
            set => m_objYAxis = Adopt(value);
        }

        public ChartModifierBase ChartModifier
        {
            get => m_objChartModifier;
            set => m_objChartModifier = value;
        }

        public SciChartSurface()
        {
            Background = Brushes.Transparent;
            Loaded += (s, e) => GetModifiers();
            PreviewMouseMove += (s, e) =>
            {
                foreach (ChartModifierBase objModifier in GetModifiers())
                    objModifier.OnModifierMouseMove(e.GetPosition(this));
            };
            PreviewMouseLeftButtonDown += (s, e) =>
            {
                foreach (ChartModifierBase objModifier in GetModifiers())
                    objModifier.OnModifierMouseDown(e.GetPosition(this));
            };
            PreviewMouseLeftButtonUp += (s, e) =>
            {
                foreach (ChartModifierBase objModifier in GetModifiers())
                    objModifier.OnModifierMouseUp(e.GetPosition(this));
            };
            MouseWheel += (s, e) =>
            {
                ModifierMouseArgs objArgs = new ModifierMouseArgs()
                {
                    Delta = e.Delta,
                    Modifier = Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? MouseModifier.Ctrl : MouseModifier.None,
                };
                foreach (ChartModifierBase objModifier in GetModifiers())
                    objModifier.OnModifierMouseWheel(objArgs);
            };
        }

        /// <summary>
        /// 只畫透明底，讓滑鼠事件可以命中
        /// </summary>
        protected override void OnRender(DrawingContext objDrawingContext)
        {
            objDrawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        /// <summary>
        /// 取得修飾器（群組展開），並讓它們知道所屬面板
        /// </summary>
        private IEnumerable<ChartModifierBase> GetModifiers()
        {
            List<ChartModifierBase> arrModifier = new List<ChartModifierBase>();
            if (m_objChartModifier is ModifierGroup objGroup)
                arrModifier.AddRange(objGroup.ChildModifiers);
            else if (m_objChartModifier != null)
                arrModifier.Add(m_objChartModifier);
            foreach (ChartModifierBase objModifier in arrModifier)
                Adopt(objModifier).ParentSurface = this;
            return arrModifier;
        }

        /// <summary>
        /// 子元素沿用面板的 DataContext，使其繫結生效
        /// </summary>
        private T Adopt<T>(T objElement) where T : FrameworkElement
        {
            if (objElement != null && BindingOperations.GetBinding(objElement, DataContextProperty) == null)
                objElement.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
            return objElement;
        }
    }
}
