using System;
using System.Diagnostics;

namespace Garrovel.CommonLibrary
{
    /// <summary>
    /// Reports an exception caught on a worker thread (to the trace) without throwing it again.
    /// </summary>
    public static class AppException
    {
        public static void ThrowThreadException(Exception ex)
        {
            Trace.WriteLine(ex);
        }
    }
}
