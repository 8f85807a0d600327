/*
 * Exposes the volatility chart's line style as bindable properties over a StyleSetting model:
 * colour, visibility, last-bar marker, thickness, line type and update mode. The confirm and
 * cancel commands raise CloseWindow with true or false, so the subscriber can tell which button
 * closed the dialog. The change-colour command opens a small colour dialog preloaded with the
 * current colour and thickness. It writes both values back only when the dialog returns true. A
 * handler must be attached to CloseWindow before either command runs, because the event is invoked
 * directly.
 */
using ColorDialog;
using Puzzle.Predefine.Command;
using Puzzle.Predefine.Interfaces.Culture;
using Prism.Mvvm;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;

namespace VolatilityTrend2Lite.ViewModels
{
    /// <summary>
    /// 樣式設定ViewModel
    /// </summary>
    internal class StyleSettingViewModel : BindableBase
    {
        /// <summary>
        /// 樣式設定Model
        /// </summary>
        private StyleSetting m_objModel = new StyleSetting();

        /// <summary>
        /// 線圖顏色
        /// </summary>
        public SolidColorBrush LineColor
        {
            get
            {
                return this.m_objModel.LineColor;
            }

            set
            {
                // SolidColorBrush is compared by reference, so a new brush of the same colour
                // still counts as a change and raises LineColor.
                if (this.m_objModel.LineColor == value) return;

                this.m_objModel.LineColor = value;

                RaisePropertyChanged(nameof(LineColor));
            }
        }

        /// <summary>
        /// 是否顯示線圖
        /// </summary>
        public bool LineVisible
        {
            get
            {
                return this.m_objModel.LineVisible;
            }

            set
            {
                if (this.m_objModel.LineVisible == value) return;

                this.m_objModel.LineVisible = value;

                RaisePropertyChanged(nameof(LineVisible));
            }
        }

        /// <summary>
        /// 是否顯示最後一根bar圖示題示
        /// </summary>
        public bool ShowLineMarker
        {
            get
            {
                return this.m_objModel.ShowLineMarker;
            }

            set
            {
                if (this.m_objModel.ShowLineMarker == value) return;

                this.m_objModel.ShowLineMarker = value;

                RaisePropertyChanged(nameof(ShowLineMarker));
            }
        }

        /// <summary>
        /// 線圖粗細
        /// </summary>
        public int LineThickness
        {
            get
            {
                return this.m_objModel.LineThickness;
            }

            set
            {
                // Any int is accepted without bounds checking; the colour dialog is the only place
                // in this file that supplies a new thickness.
                if (this.m_objModel.LineThickness == value) return;

                this.m_objModel.LineThickness = value;

                RaisePropertyChanged(nameof(LineThickness));
            }
        }

        /// <summary>
        /// 波動率圖線型態
        /// </summary>
        public LineType LineTypeSelected
        {
            get
            {
                return this.m_objModel.LineTypeSelected;
            }

            set
            {
                // Enum values are compared by value, so selecting the current line type again
                // raises nothing.
                if (this.m_objModel.LineTypeSelected == value) return;

                this.m_objModel.LineTypeSelected = value;

                RaisePropertyChanged(nameof(LineTypeSelected));
            }
        }

        /// <summary>
        /// 波動率圖顯示方式
        /// </summary>
        public LineUpdateType LineUpdateTypeSelected
        {
            get
            {
                return this.m_objModel.LineUpdateTypeSelected;
            }

            set
            {
                if (this.m_objModel.LineUpdateTypeSelected == value) return;

                this.m_objModel.LineUpdateTypeSelected = value;

                RaisePropertyChanged(nameof(LineUpdateTypeSelected));
            }
        }

        /// <summary>
        /// 確認
        /// </summary>
        private readonly RelayCommand m_objDetermineCommand;

        /// <summary>
        /// 確認
        /// </summary>
        public ICommand DetermineCommand
        {
            get
            {
                return this.m_objDetermineCommand;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private readonly RelayCommand m_objCancelCommand;

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return this.m_objCancelCommand;
            }
        }

        /// <summary>
        /// 變更顏色
        /// </summary>
        private readonly RelayCommand m_objChangeColorCommand;

        /// <summary>
        /// 變更顏色
        /// </summary>
        public ICommand ChangeColorCommand
        {
            get
            {
                return this.m_objChangeColorCommand;
            }
        }

        /// <summary>
        /// 關閉視窗
        /// </summary>
        public event Action<bool> CloseWindow;

        /// <summary>
        /// 建構
        /// </summary>
        public StyleSettingViewModel()
        {
            // The three commands are created once and held in readonly fields, so bindings always
            // see the same instances.
            m_objDetermineCommand = new RelayCommand(OnDetermine);

            m_objCancelCommand = new RelayCommand(OnCancel);

            m_objChangeColorCommand = new RelayCommand(OnChangeColor);
        }

        /// <summary>
        /// 確認
        /// </summary>
        private void OnDetermine()
        {
            // True tells the CloseWindow subscriber that the user confirmed. The view model itself
            // neither saves nor reverts anything.
            this.CloseWindow.Invoke(true);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void OnCancel()
        {
            // False marks a cancel. Property changes made while the dialog was open are already in
            // the model, because every setter writes through at once.
            this.CloseWindow.Invoke(false);
        }

        /// <summary>
        /// 變更顏色
        /// </summary>
        private void OnChangeColor()
        {
            // LineColor must be non-null here, since its Color seeds the dialog together with the
            // current LineThickness.
            ColorDialog.SmallColorDialog objColorDialog = new SmallColorDialog(LineColor.Color, LineThickness);

            // Four localized strings from the module's language support supply the dialog's
            // confirm, cancel, title and thickness captions, passed in that order.
            objColorDialog.SetLanguage(VolatilityTrend2LiteModule.m_objLanguageSupport.GetString("ColorDialog.Determine"),
               VolatilityTrend2LiteModule.m_objLanguageSupport.GetString("ColorDialog.Cancel"),
               VolatilityTrend2LiteModule.m_objLanguageSupport.GetString("ColorDialog.Title"),
               VolatilityTrend2LiteModule.m_objLanguageSupport.GetString("ColorDialog.Thickness"));

            // ShowDialog returns a nullable bool. The `is true` test treats both false and null as
            // not confirmed, leaving colour and thickness untouched.
            if (objColorDialog.ShowDialog() is true)
            {
                // A fresh brush is created on every confirm. Because LineColor compares by
                // reference, this always raises a LineColor change even when the same colour is
                // picked.
                LineColor = new SolidColorBrush(objColorDialog.SelectedColor);

                 // Thickness is applied after the colour, and each raises its own change
                 // notification only if its value differs.
                 LineThickness = objColorDialog.SelectedThickness;
                
            }
        }
    }
}
