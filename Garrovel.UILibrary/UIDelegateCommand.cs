using System;
using System.Windows.Input;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// A command that is always executable and runs the action with its parameter on the calling
    /// thread.
    /// </summary>
    public class UIDelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public UIDelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
