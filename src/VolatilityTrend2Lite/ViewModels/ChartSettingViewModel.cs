/*
 * Holds the editable chart settings: a bindable list of custom trading-time sessions backed by a
 * ChartSetting model, plus the commands that add and delete those sessions. The default
 * trading-time ranges given to SetTimeRange seed the start and end of each session created by the
 * add command, using the first range's open time and the last range's close time. Each session
 * added by the add command, by AddTradingTime or by DeepClone receives this instance's single
 * delete command, so running it on a session removes that session from this list. DeepClone copies
 * every session, but the default range list is shared by reference between the original and the
 * copy.
 */
using ColorDialog;
using Puzzle.Predefine.Command;
using Puzzle.Predefine.Interfaces.Culture;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using VolatilityTrend2Lite.Enums;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Utilities;

namespace VolatilityTrend2Lite.ViewModels
{
    /// <summary>
    /// 圖表設定ViewModel
    /// </summary>
    internal class ChartSettingViewModel : BindableBase
    {
        /// <summary>
        /// 圖表設定Model
        /// </summary>
        private ChartSetting m_objModel = new ChartSetting();

        /// <summary>
        /// 自訂交易時間
        /// </summary>
        public ObservableCollection<CustomTradingTimeSettingViewModel> TradingTime
        {
            get
            {
                // The model's collection object itself is returned, so adding or removing items
                // through this property changes the model directly.
                return this.m_objModel.TradingTime;
            }

            set
            {
                // The comparison is by reference: assigning the same collection instance raises no
                // notification. Changes inside the collection are reported by the collection, not
                // by this property.
                if (this.m_objModel.TradingTime == value) return;

                this.m_objModel.TradingTime = value;

                RaisePropertyChanged(nameof(TradingTime));
            }
        }

        /// <summary>
        /// 預設交易時間
        /// </summary>
        private List<TradingTimeInfo> m_arrTimeRange;

        /// <summary>
        /// 增加交易時間
        /// </summary>
        private RelayCommand m_objAddTradingTimeCommand;

        /// <summary>
        /// 增加交易時間
        /// </summary>
        public ICommand AddTradingTimeCommand
        {
            get
            {
                return m_objAddTradingTimeCommand;
            }
        }

        /// <summary>
        /// 刪除交易時間
        /// </summary>
        private DelegateCommand<CustomTradingTimeSettingViewModel> m_objCustomTradingTimeSettingDeleteCommand;

        /// <summary>
        /// 語系物件
        /// </summary>
        private ILanguageSupport m_objLanguageSupport = VolatilityTrend2LiteModule.m_objLanguageSupport;

        /// <summary>
        /// 建構
        /// </summary>
        public ChartSettingViewModel()
        {
            // The model's list is replaced by a fresh empty collection. The commands are created
            // right after it, so the delete command exists before any session can be added.
            this.TradingTime = new ObservableCollection<CustomTradingTimeSettingViewModel>();
            this.m_objAddTradingTimeCommand = new RelayCommand(OnAddTradingTime);
            this.m_objCustomTradingTimeSettingDeleteCommand = new DelegateCommand<CustomTradingTimeSettingViewModel>(OnCustomTradingTimeSettingDelete);
        }

        /// <summary>
        /// 增加交易時間
        /// </summary>
        private void OnAddTradingTime()
        {
            // If SetTimeRange has not been called, m_arrTimeRange is null and the new session
            // keeps the model's default times. Example: ranges 08:45–12:00 and 13:00–13:45 give a
            // session from 08:45:00 to 13:45:00.
            CustomTradingTimeSettingViewModel objCustomTradingTimeSettingViewModel = new CustomTradingTimeSettingViewModel(this.m_arrTimeRange);

            // A new session starts with the localized untitled text as its title until the user
            // renames it.
            objCustomTradingTimeSettingViewModel.Title = this.m_objLanguageSupport.GetString("VolatilityTrend2.Untitled");

            // The shared delete command carries the session as its parameter, and
            // OnCustomTradingTimeSettingDelete removes that session from this instance's
            // TradingTime.
            objCustomTradingTimeSettingViewModel.DeleteCommand = this.m_objCustomTradingTimeSettingDeleteCommand;

            this.TradingTime.Add(objCustomTradingTimeSettingViewModel);
        }

        /// <summary>
        /// 增加交易時間
        /// </summary>
        /// <param name="objCustomTradingTime"></param>
        public void AddTradingTime(CustomTradingTimeSettingViewModel objCustomTradingTime)
        {
            // Any delete command the session already had is overwritten. A session cloned from
            // another settings object is therefore rebound to this list, so deleting it here
            // leaves the source list unchanged.
            objCustomTradingTime.DeleteCommand = this.m_objCustomTradingTimeSettingDeleteCommand;

            this.TradingTime.Add(objCustomTradingTime);
        }

        /// <summary>
        /// 刪除交易時間
        /// </summary>
        /// <param name="objViewModel"></param>
        private void OnCustomTradingTimeSettingDelete(CustomTradingTimeSettingViewModel objViewModel)
        {
            // Remove uses the collection's equality lookup. A session that is not in the list, or
            // a null parameter, leaves the list unchanged.
            this.TradingTime.Remove(objViewModel);
        }

        /// <summary>
        /// 深度複製
        /// </summary>
        /// <returns></returns>
        public ChartSettingViewModel DeepClone()
        {
            // The new instance runs its own constructor, so it starts with an empty collection and
            // its own commands.
            ChartSettingViewModel objChartSetting = new ChartSettingViewModel();

            // The same list reference is passed, not a copy. Later changes to that list are seen
            // by both objects.
            objChartSetting.SetTimeRange(this.m_arrTimeRange);

            // Each session is cloned and then added through AddTradingTime, so the copies use the
            // clone's delete command rather than the original's.
            foreach (CustomTradingTimeSettingViewModel objViewModel in this.TradingTime)
                objChartSetting.AddTradingTime(objViewModel.DeepClone());

            return objChartSetting;
        }

        /// <summary>
        /// 設定交易時間
        /// </summary>
        /// <param name="arrTimeRange"></param>
        public void SetTimeRange(List<TradingTimeInfo> arrTimeRange)
        {
            // The list is only stored. Sessions that already exist keep their times, and only
            // sessions created by the add command afterwards are seeded from it.
            this.m_arrTimeRange = arrTimeRange;
        }
    }

    /// <summary>
    /// 自訂交易時間設定ViewModel
    /// </summary>
    internal class CustomTradingTimeSettingViewModel : BindableBase
    {
        /// <summary>
        /// 分鐘交易時間設定Model
        /// </summary>
        private CustomTradingTimeSetting m_objModel = new CustomTradingTimeSetting();

        /// <summary>
        /// 是否啟用
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return this.m_objModel.IsEnable;
            }

            set
            {
                // Every setter in this class returns early when the value is unchanged, so
                // PropertyChanged fires only on a real change.
                if (this.m_objModel.IsEnable == value) return;

                this.m_objModel.IsEnable = value;

                RaisePropertyChanged(nameof(IsEnable));
            }
        }

        /// <summary>
        /// 交易時段標題
        /// </summary>
        public string Title
        {
            get
            {
                return m_objModel.Title;
            }

            set
            {
                if (m_objModel.Title == value) return;

                m_objModel.Title = value;

                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// 開始-時
        /// </summary>
        public int StartHour
        {
            get
            {
                return m_objModel.StartHour;
            }

            set
            {
                // No range check is made here: any int, for example 25 or -1, is stored and
                // reported unchanged.
                if (m_objModel.StartHour == value) return;

                m_objModel.StartHour = value;

                RaisePropertyChanged(nameof(StartHour));
            }
        }

        /// <summary>
        /// 開始-分
        /// </summary>
        public int StartMinute
        {
            get
            {
                return m_objModel.StartMinute;
            }

            set
            {
                if (m_objModel.StartMinute == value) return;

                m_objModel.StartMinute = value;

                RaisePropertyChanged(nameof(StartMinute));
            }
        }

        /// <summary>
        /// 開始-秒
        /// </summary>
        public int StartSecond
        {
            get
            {
                return m_objModel.StartSecond;
            }

            set
            {
                if (m_objModel.StartSecond == value) return;

                m_objModel.StartSecond = value;

                RaisePropertyChanged(nameof(StartSecond));
            }
        }
        /// <summary>
        /// 結束-時
        /// </summary>
        public int EndHour
        {
            get
            {
                return m_objModel.EndHour;
            }

            set
            {
                if (m_objModel.EndHour == value) return;

                m_objModel.EndHour = value;

                RaisePropertyChanged(nameof(EndHour));
            }
        }

        /// <summary>
        /// 結束-分
        /// </summary>
        public int EndMinute
        {
            get
            {
                return m_objModel.EndMinute;
            }

            set
            {
                if (m_objModel.EndMinute == value) return;

                m_objModel.EndMinute = value;

                RaisePropertyChanged(nameof(EndMinute));
            }
        }

        /// <summary>
        /// 結束-秒
        /// </summary>
        public int EndSecond
        {
            get
            {
                return m_objModel.EndSecond;
            }

            set
            {
                if (m_objModel.EndSecond == value) return;

                m_objModel.EndSecond = value;

                RaisePropertyChanged(nameof(EndSecond));
            }
        }

        /// <summary>
        /// 刪除交易時間
        /// </summary>
        private DelegateCommand<CustomTradingTimeSettingViewModel> m_objDeleteCommand;

        /// <summary>
        /// 建構
        /// </summary>
        /// <param name="arrTradingTimeInfo"></param>
        public CustomTradingTimeSettingViewModel(List<TradingTimeInfo> arrTradingTimeInfo = null)
        {
            // A null or empty list skips seeding and leaves all six time fields at the model's
            // defaults.
            if (arrTradingTimeInfo != null && arrTradingTimeInfo.Count != 0)
            {
                // The first open time and the last close time are combined in list order with no
                // sorting. The seeded span therefore covers the whole day only if the ranges are
                // ordered by time.
                TradingTimeInfo objTradingTime = new TradingTimeInfo();

                objTradingTime.OpenTime = arrTradingTimeInfo[0].OpenTime;

                objTradingTime.CloseTime = arrTradingTimeInfo[arrTradingTimeInfo.Count - 1].CloseTime;

                // Only hour, minute and second are copied; the date part and fractions of a second
                // are dropped.
                StartHour = objTradingTime.OpenTime.Hour;

                StartMinute = objTradingTime.OpenTime.Minute;

                StartSecond = objTradingTime.OpenTime.Second;

                EndHour = objTradingTime.CloseTime.Hour;

                EndMinute = objTradingTime.CloseTime.Minute;

                EndSecond = objTradingTime.CloseTime.Second;
            }
        }

        /// <summary>
        /// 刪除交易時間
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return this.m_objDeleteCommand;
            }

            set
            {
                // The `as` cast stores null for any ICommand that is not a DelegateCommand of this
                // view model type, and the getter then returns null.
                this.m_objDeleteCommand = value as DelegateCommand<CustomTradingTimeSettingViewModel>;
            }
        }

        /// <summary>
        /// 深度複製
        /// </summary>
        /// <returns></returns>
        public CustomTradingTimeSettingViewModel DeepClone()
        {
            // Null is passed so that no default range is applied, because every field is copied
            // explicitly below. DeleteCommand is not copied, so the clone has none until
            // AddTradingTime assigns one.
            CustomTradingTimeSettingViewModel objCustomTradingTime = new CustomTradingTimeSettingViewModel(null);

            objCustomTradingTime.Title = this.Title;

            objCustomTradingTime.IsEnable = this.IsEnable;

            objCustomTradingTime.StartHour = this.StartHour;

            objCustomTradingTime.StartMinute = this.StartMinute;

            objCustomTradingTime.StartSecond = this.StartSecond;

            objCustomTradingTime.EndHour = this.EndHour;

            objCustomTradingTime.EndMinute = this.EndMinute;

            objCustomTradingTime.EndSecond = this.EndSecond;

            return objCustomTradingTime;
        }
    }
}
