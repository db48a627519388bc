/*
 * Static logging front for the app. Each line carries a timestamp and goes through TheLogger;
 * LogWhen names the calling method, and LogCurrentMemoryUsage adds the memory use reported by
 * DeviceStatus.
 */
using System;
using System.Diagnostics;
using Microsoft.Phone.Info;

namespace RingToneMaker.Utils
{
    public static class RingtoneMakerLogger
    {
        /// <summary>
        /// Where in a method a line is written.
        /// </summary>
        public enum LogTiming
        {
            Enter,
            Middle,
            Exit
        }

        public static void Log(string message)
        {
            TheLogger.Instance().WriteLogLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }

        public static void LogWhen(LogTiming timing)
        {
            Log(timing + " " + CallerName());
        }

        public static void LogCurrentMemoryUsage(LogTiming timing)
        {
            Log(timing + " " + CallerName() + " memory " + DeviceStatus.ApplicationCurrentMemoryUsage + " peak " + DeviceStatus.ApplicationPeakMemoryUsage);
        }

        // The frame above the logger's own two frames is the method that logs.
        private static string CallerName()
        {
            var method = new StackFrame(2).GetMethod();
            return method == null ? "?" : method.DeclaringType.Name + "." + method.Name;
        }
    }
}
