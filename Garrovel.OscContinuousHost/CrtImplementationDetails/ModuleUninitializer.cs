/*
 * Keeps a stack of event handlers that run when the application domain unloads or the process
 * exits. The single static instance subscribes SingletonDomainUnload to both events in its
 * constructor. AddHandler pushes handlers under the shared static lock, and the unload callback
 * enumerates them under the same lock. Because a Stack enumerates from the top, handlers run in
 * reverse order of registration.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
    internal class ModuleUninitializer : Stack
    {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(lock_, ref lockTaken);
                // PrepareDelegate readies the handler in advance so it can run inside the
                // constrained region during unload.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                // The lock is released only if Enter actually took it, so a failure before
                // acquisition never exits a lock this thread does not hold.
                if (lockTaken)
                {
                    Monitor.Exit(lock_);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = SingletonDomainUnload;
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(lock_, ref lockTaken);
                // Holding the lock here keeps AddHandler from changing the stack while it is being
                // enumerated.
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lock_);
                }
            }
        }

        private static Object lock_ = new Object();

        internal static ModuleUninitializer _ModuleUninitializer = null;
    }
}
