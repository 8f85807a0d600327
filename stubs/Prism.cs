// 替代品（stand-in）：Prism 函式庫（NuGet 無法取得）的最小可用替代，只含本專案呼叫的成員。
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Prism.Mvvm
{
    /// <summary>
    /// 屬性變更通知基底
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string strPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyName));
        }
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterInstance<T>(T objInstance);
    }

    public interface IContainerProvider
    {
        T Resolve<T>();
    }

    /// <summary>
    /// 以型別對應實體的簡易容器
    /// </summary>
    public class Container : IContainerRegistry, IContainerProvider
    {
        private readonly Dictionary<Type, object> m_mapInstance = new Dictionary<Type, object>();

        public void RegisterInstance<T>(T objInstance)
        {
            m_mapInstance[typeof(T)] = objInstance;
        }

        public T Resolve<T>()
        {
            // An unregistered type throws KeyNotFoundException from the dictionary here; Prism's
            // containers report a failed resolve with their own resolution exception.
            return (T)m_mapInstance[typeof(T)];
        }
    }
}

namespace Prism.Modularity
{
    using Prism.Ioc;

    public interface IModule
    {
        void RegisterTypes(IContainerRegistry objContainerRegistry);
        void OnInitialized(IContainerProvider objContainerProvider);
    }
}
