/*
 * Adapts a delegate pair to ICommand so view models can expose actions to WPF bindings. Execute
 * forwards to the action, and CanExecute forwards to the predicate, treating a missing predicate
 * as always executable. CanExecuteChanged is tied to CommandManager.RequerySuggested, so WPF
 * re-queries on its own triggers.
 */
using System;
using System.Windows.Input;


namespace TELVAREN.WPF.Controls.Composition
{
    public class RelayCommand : ICommand
    {
        #region Fields

        private Predicate<object> _canExecuteMethod;
        private Action<object> _executeMethod;

        #endregion Fields

        #region Public Events

        public event EventHandler CanExecuteChanged
        {
            // Forwarding to RequerySuggested lets WPF re-query CanExecute on input and focus
            // changes; this class has no code that raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion Public Events

        #region Constructors

        public RelayCommand(Action<object> executeMethod) : this(executeMethod, null)
        {
        }

        public RelayCommand(Action<object> executeMethod, Predicate<object> canExecuteMethod)
        {
            if (executeMethod == null)
            {
                // The null action is rejected at construction, so Execute never calls a null
                // delegate.
                throw new ArgumentNullException();
            }
            else
            {
                _executeMethod = executeMethod;
                _canExecuteMethod = canExecuteMethod;
            }
        }

        #endregion Constructors

        #region Public Methods

        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        public void Execute(object parameter)
        {
            _executeMethod(parameter);
        }
        #endregion
    }
}
