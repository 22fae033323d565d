/*
 * Relays each trigger oscilloscope call for a module to every registered ITriggerDataEvent
 * listener through Notify. The agent implements the same interface, so the code that drives the
 * capture calls it as if it were a single listener, and the agent reaches all listeners registered
 * at that moment.
 */
namespace Garrovel.ProjectEventAgent
{
    /// <summary>
    /// Listens to the trigger oscilloscope: armed, stopped, capture state, and the reading of the
    /// capture (progress, the TriggerData, the ReadDataModuleResult).
    /// </summary>
    public interface ITriggerDataEvent
    {
        void OnStart(string moduleGuid);
        void OnStop(string moduleGuid);
        void OnStateChanged(string moduleGuid, int state, string message);
        void OnStartReadData(string moduleGuid);
        void OnReadDataProgress(string moduleGuid, double progress, double total);
        void OnReadDataFinished(string moduleGuid, object result);
        void OnReadData(string moduleGuid, object triggerData);
    }

    public class TriggerDataEventAgent : EventAgentBase<ITriggerDataEvent>, ITriggerDataEvent
    {
        /// <summary>
        /// Each lambda captures the arguments, so every listener receives the same values in
        /// registration order.
        /// </summary>
        public void OnStart(string moduleGuid) => Notify(l => l.OnStart(moduleGuid));
        public void OnStop(string moduleGuid) => Notify(l => l.OnStop(moduleGuid));
        public void OnStateChanged(string moduleGuid, int state, string message) => Notify(l => l.OnStateChanged(moduleGuid, state, message));
        public void OnStartReadData(string moduleGuid) => Notify(l => l.OnStartReadData(moduleGuid));
        /// <summary>
        /// Progress and total are passed on unchanged as two values; no ratio is computed here, so
        /// each listener gets, say, 30 and 120 rather than 0.25.
        /// </summary>
        public void OnReadDataProgress(string moduleGuid, double progress, double total) => Notify(l => l.OnReadDataProgress(moduleGuid, progress, total));
        public void OnReadDataFinished(string moduleGuid, object result) => Notify(l => l.OnReadDataFinished(moduleGuid, result));
        public void OnReadData(string moduleGuid, object triggerData) => Notify(l => l.OnReadData(moduleGuid, triggerData));
    }
}
