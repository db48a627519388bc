/*
 * Writes plain-text log lines to a file whose name is the fixed prefix plus a yyyyMMddHHmmss stamp
 * and ".txt". One shared instance is built on the first Instance() call, and its constructor opens
 * the file at once. WriteLogLine buffers lines, Flush pushes them to disk, and Dispose flushes and
 * closes the file. Every failure is swallowed, so logging never throws to callers.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Devices;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;

namespace RingToneMaker.Utils
{
    /// <summary>
    /// Logger keeps a log.
    /// </summary>
    public class TheLogger : IDisposable
    {
        /// <summary>
        /// Set once by Instance() and never cleared, so after Dispose the same instance is
        /// returned, and it can no longer write.
        /// </summary>
        static TheLogger m_inst = null;
        internal static string appLogFileName = "/Data/SharedData/OEM/Public/Ringtonemaker/log_ringtonemaker_";

        private StreamWriter sw;
        private bool fileLoggingEnabled = true;

        private TheLogger()
        {
            CreateNewLogFile();
        }

        private void CreateNewLogFile()
        {
            try
            {
                // If creating or opening the file fails, sw stays null, and WriteLogLine and Flush
                // then silently do nothing.
                String fileName = appLogFileName + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";

                // First, create the file
                using (File.Create(fileName)) { }
                // Now open the file as a StreamWriter
                sw = new StreamWriter(fileName);
            }
            catch (Exception e)
            {
            }
        }

        public void Flush()
        {
            if (sw != null)
            {
                try
                {
                    sw.Flush();
                }
                catch (Exception e)
                {
                }
            }
        }

        public void Dispose()
        {
            if (sw != null)
            {
                try
                {
                    sw.Flush();
                }
                catch (Exception e)
                {
                }
                sw.Dispose();
                sw = null;
            }
        }

        public static TheLogger Instance()
        {
            if (m_inst == null)
            {
                m_inst = new TheLogger();
            }
            return m_inst;
        }

        public void WriteLogLine(string entry)
        {
            if (sw != null && fileLoggingEnabled)
            {
                try
                {
                    sw.WriteLine(entry);
                }
                catch (Exception logError)
                {
                    // After the first failed write, all later lines are dropped for the life of
                    // this instance.
                    fileLoggingEnabled = false;
                }
            }
        }
    }
}
