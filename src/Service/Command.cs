/*
 * Wraps an action as an ICommand whose enabled state is a plain flag. Setting that flag raises
 * CanExecuteChanged, so bound controls query the command again.
 */
using System;
using System.Windows.Input;

namespace Fiber.Service
{
    /// <summary>
    /// A bindable command that runs an action with or without the command parameter.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> execute;
        private bool canExecute;

        public Command(Action<object> execute, bool canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Adapts a parameterless action by ignoring the parameter.
        /// </summary>
        public Command(Action execute, bool canExecute) : this(o => execute(), canExecute)
        {
        }

        public bool CanExecute
        {
            get => canExecute;
            // Raises the event on every set, even when the value is unchanged.
            set
            {
                canExecute = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter is ignored; only the flag decides.
        /// </summary>
        bool ICommand.CanExecute(object parameter) => canExecute;

        void ICommand.Execute(object parameter) => DoExecute(parameter);

        /// <summary>
        /// Runs the action even when the flag is false; only callers that go through ICommand check
        /// CanExecute first.
        /// </summary>
        public void DoExecute(object parameter)
        {
            execute?.Invoke(parameter);
        }
    }
}
