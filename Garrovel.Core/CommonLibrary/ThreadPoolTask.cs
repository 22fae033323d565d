/*
 * Runs OnExecute on a background thread that each Start creates, sleeping the interval before
 * every run. The volatile _stopped flag, set by Stop and read by that thread, ends it. The
 * interval is read again before each sleep, but the priority is taken only when Start builds the
 * thread.
 */
using System.Threading;

namespace Garrovel.CommonLibrary
{
    /// <summary>
    /// A task whose body, OnExecute, runs on its own thread: after each time interval, once per
    /// Start(false), or over and over with Start(true) until Stop.
    /// </summary>
    public abstract class ThreadPoolTask
    {
        private object _data;
        private int _timeInterval;
        private ThreadPriority _priority = ThreadPriority.Normal;
        private Thread _thread;
        private volatile bool _stopped;

        protected abstract void OnExecute();

        public void SetData(object data) => _data = data;

        public object GetData() => _data;

        public void SetTimeInterval(int milliseconds) => _timeInterval = milliseconds;

        public void SetPriority(ThreadPriority priority) => _priority = priority;

        public void Start(bool isLoop)
        {
            _stopped = false;
            _thread = new Thread(() =>
            {
                do
                {
                    Thread.Sleep(_timeInterval);
                    // A stop during the sleep is seen only here, after the sleep ends, and
                    // OnExecute then does not run.
                    if (_stopped) return;
                    OnExecute();
                }
                while (isLoop && !_stopped);
            })
            { IsBackground = true, Priority = _priority };
            _thread.Start();
        }

        public void Stop(bool wait, int timeout)
        {
            _stopped = true;
            var thread = _thread;
            // Joining the task's own thread would only wait out the timeout, so that case skips
            // the wait.
            if (wait && thread != null && thread != Thread.CurrentThread) thread.Join(timeout);
        }
    }
}
