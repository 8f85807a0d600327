/*
 * Minimal ICommand that runs a typed action with the command parameter and asks an optional
 * predicate whether it may run; WPF re-checks the predicate through CommandManager requery events.
 */
using System;
using System.Windows.Input;

namespace VolatilityTrend2Lite.Utilities
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> m_funExecute;
        private readonly Func<bool> m_funCanExecute;

        public DelegateCommand(Action<T> funExecute)
            : this(funExecute, null)
        {
        }

        public DelegateCommand(Action<T> funExecute, Func<bool> funCanExecute)
        {
            m_funExecute = funExecute;
            m_funCanExecute = funCanExecute;
        }

        public bool CanExecute(object objParameter)
        {
            // No predicate means always enabled, and the parameter plays no part in the decision.
            return m_funCanExecute == null || m_funCanExecute();
        }

        public void Execute(object objParameter)
        {
            // The parameter is cast straight to T, so a parameter of another type throws
            // InvalidCastException.
            m_funExecute((T)objParameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, so the enabled state refreshes
            // whenever WPF requeries.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
