/*
 * Adapts a pair of delegates to ICommand so view models can bind buttons to methods.
 */
using System;
using System.Windows.Input;

namespace Bootstrapper.ViewModels.Util
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// A null predicate means the command can always run.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Nothing raises CanExecuteChanged on its own. Callers must call this when the predicate's
        /// answer changes.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
