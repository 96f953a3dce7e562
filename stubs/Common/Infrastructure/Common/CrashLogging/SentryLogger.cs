// Stand-in for Common.Infrastructure.Common.CrashLogging (outside framework): working replacement, crash reports go to the local log only.
using System;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Common.CrashLogging
{
    /// <summary>
    /// Records unhandled exceptions in the local log; nothing is sent anywhere.
    /// </summary>
    public static class SentryLogger
    {
        public static void CaptureUnhandledException(Exception exception)
        {
            Log.Error(exception, "Unhandled exception");
        }
    }
}
