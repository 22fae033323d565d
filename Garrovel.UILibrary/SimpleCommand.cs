using System;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// A RelayCommand written with its check first.
    /// </summary>
    public class SimpleCommand<T> : RelayCommand<T>
    {
        public SimpleCommand(Func<T, bool> canExecute, Action<T> execute)
            : base(execute, canExecute)
        {
        }
    }
}
