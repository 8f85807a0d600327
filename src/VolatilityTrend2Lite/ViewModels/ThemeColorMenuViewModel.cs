/*
 * Wraps a ThemeColorMenu model as a bindable menu item. Each property reads and writes straight
 * through to the model and raises a change notification only when the value actually differs.
 * Click hands the item itself to the assigned command.
 */
using System;
using Prism.Mvvm;
using SciChart.Charting.Model.DataSeries;
using System.Windows;
using System.Windows.Input;
using VolatilityTrend2Lite.ViewModels;
using VolatilityTrend2Lite.Utilities;
using VolatilityTrend2Lite.Models;
using VolatilityTrend2Lite.Enums;
namespace VolatilityTrend2Lite.ViewModels
{
    public class ThemeColorMenuViewModel : BindableBase
    {
        /// <summary>
        /// Holds all the state the properties expose; the view model keeps no copies of its own, so
        /// changes made directly on this model raise no notification.
        /// </summary>
        ThemeColorMenu m_objModel = new ThemeColorMenu();
        private DelegateCommand<ThemeColorMenuViewModel> m_objClickCommand;
        public Boolean IsChecked
        {
            get => m_objModel.IsChecked;
            set
            {
                // Returning early on an equal value keeps bindings from receiving a redundant
                // PropertyChanged event.
                if (m_objModel.IsChecked == value)
                    return;

                m_objModel.IsChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        public Boolean IsShowDelete
        {
            get => m_objModel.IsShowDelete;
            set
            {
                if (m_objModel.IsShowDelete == value)
                    return;

                m_objModel.IsShowDelete = value;
                RaisePropertyChanged("IsShowDelete");
            }
        }
        public String Header
        {
            get => m_objModel.Header;
            set
            {
                if (m_objModel.Header == value)
                    return;

                m_objModel.Header = value;
                RaisePropertyChanged("Header");
            }
        }
        public String LineColorSetting
        {
            get => m_objModel.LineColorSetting;
            set
            {
                if (m_objModel.LineColorSetting == value)
                    return;

                m_objModel.LineColorSetting = value;
                RaisePropertyChanged("LineColorSetting");
            }
        }
        public ThemeColor ThemeColorType
        {
            get => m_objModel.ThemeColorType;
            set
            {
                if (m_objModel.ThemeColorType == value)
                    return;

                m_objModel.ThemeColorType = value;
                RaisePropertyChanged("ThemeColorType");
            }
        }
        public ICommand ClickCommand
        {
            get => m_objClickCommand;
            set
            {
                // The as-cast turns any ICommand that is not a
                // DelegateCommand<ThemeColorMenuViewModel> into null, which leaves Click doing
                // nothing.
                m_objClickCommand = value as DelegateCommand<ThemeColorMenuViewModel>;
            }
        }
        public ThemeColorMenuViewModel()
        {
            // These go through the setters, so a notification is raised only if the model did not
            // already hold false.
            IsChecked = false;
            IsShowDelete = false;
        }
        public void Click()
        {
            // When no command is assigned, Click does nothing. Otherwise the command receives this
            // item as its parameter, which lets one handler shared by several items tell which
            // entry was chosen.
            if (ClickCommand != null)
            {
                ClickCommand.Execute(this);
            }
        }
    }
}
