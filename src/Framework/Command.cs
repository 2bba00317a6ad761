using System;
using System.Windows.Input;

namespace AlriRex.Framework
{
    /// <summary>
    /// A command that runs a delegate, enabled while its condition holds.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool>? canExecute;

        public event EventHandler? CanExecuteChanged;

        public Command(Action<object> execute, Func<object, bool>? canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object? parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object? parameter)
        {
            execute(parameter);
        }

        /// <summary>
        /// Makes the bound controls ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds commands from delegates.
    /// </summary>
    public static class DelegatedCommand
    {
        /// <summary>
        /// A command that is always enabled.
        /// </summary>
        public static Command With(Action<object> execute)
        {
            return new Command(execute);
        }

        /// <summary>
        /// A command that is enabled while canExecute returns true.
        /// </summary>
        public static Command WithCondition(Action<object> execute, Func<object, bool> canExecute)
        {
            return new Command(execute, canExecute);
        }
    }
}
