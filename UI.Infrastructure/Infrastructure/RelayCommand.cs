/*
 * Commands that hand Execute and CanExecute to delegates. CanExecuteChanged follows WPF's
 * CommandManager, so the buttons bound to a command re-query it whenever input happens.
 */
using System;
using System.Windows.Input;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        /// <summary>
        /// Runs the handler without the command parameter and with no predicate, so CanExecute is
        /// always true.
        /// </summary>
        public RelayCommand(Action execute)
            : this(parameter => execute(), null)
        {
        }

        /// <summary>For a handler that takes the command parameter.</summary>
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            // Failing here, at construction, keeps Execute from ever meeting a null delegate.
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // The command never raises this itself, so a change to what the predicate reads shows
            // only at WPF's next requery (CommandManager.InvalidateRequerySuggested forces one).
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A missing predicate means the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// Same as RelayCommand, but the delegates take a typed parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // The predicate also sees the cast value, so an unexpected parameter is judged as
            // default(T), not refused.
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Cast(parameter));
        }

        /// <summary>A parameter of another type (or none) reaches the delegates as default(T).</summary>
        static T Cast(object parameter)
        {
            // No conversion happens: for T int, the string "5" gives 0, and null gives 0; for T
            // string, null stays null.
            return parameter is T ? (T)parameter : default(T);
        }
    }
}
