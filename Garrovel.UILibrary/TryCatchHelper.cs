using System;
using System.Diagnostics;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// Runs an action or function and catches what it throws: the exception is written to the
    /// trace, and the call returns false (actions) or the default value (functions).
    /// </summary>
    public class TryCatchHelper
    {
        public bool Invoke(Action action)
        {
            return Invoke(() => { action(); return true; });
        }

        public bool Invoke<T>(Action<T> action, T arg)
        {
            return Invoke(() => { action(arg); return true; });
        }

        public bool Invoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            return Invoke(() => { action(arg1, arg2); return true; });
        }

        public TResult Invoke<T, TResult>(Func<T, TResult> func, T arg)
        {
            return Invoke(() => func(arg));
        }

        public TResult Invoke<TResult>(Func<TResult> func)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return default;
            }
        }
    }
}
