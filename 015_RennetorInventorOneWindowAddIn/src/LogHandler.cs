/*
 * Provides static logging used across the add-in. Messages and exceptions go to the trace
 * listeners and to each registered log file, depending on flags that all start false, so nothing
 * is written until a caller enables them. Exceptions are also kept in a queue that is trimmed back
 * to the ten most recent. Failures while writing are sent to Trace and are never thrown to the
 * caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Rennetor.InventorOneWindowAddIn
{
    class LogHandler
    {
        public static ConcurrentQueue<Exception> LastExceptions = new ConcurrentQueue<Exception>();

        public static bool LogToDebug = false;
        public static bool logToTrace = false;

        public static bool LogToFiles = false;
        /// <summary>
        /// Holds the registered output files; each message is appended to every file in this list.
        /// </summary>
        private static List<FileInfo> m_logOutPutFiles = new List<FileInfo>();

        public static void AddLogOutputFiles(FileInfo logOutputFile)
        {
            try
            {
                // Paths are compared ignoring case, so "C:\Logs\a.txt" and "c:\logs\A.TXT" are
                // registered only once.
                if (m_logOutPutFiles.Exists(f => string.Equals(f.FullName, logOutputFile.FullName, StringComparison.OrdinalIgnoreCase)) == false)
                {
                    m_logOutPutFiles.Add(logOutputFile);
                }
            }
            catch (Exception anyEx)
            {
                Trace.WriteLine(anyEx);
            }
        }

        public static void Log(string message)
        {
            if (logToTrace)
            {
                Trace.WriteLine(message);
            }

            if (LogToFiles)
            {
                try
                {
                    // The try wraps the whole loop, so one failed write skips the remaining files
                    // for this message.
                    foreach (FileInfo logOutputFile in m_logOutPutFiles)
                    {
                        File.AppendAllText(logOutputFile.FullName, message + Environment.NewLine);
                    }
                }
                catch (Exception anyEx)
                {
                    Trace.WriteLine(anyEx);
                }
            }
        }

        public static void LogException(Exception exception)
        {
            LastExceptions.Enqueue(exception);
            // After each enqueue the oldest entries are dropped until ten remain, so an eleventh
            // exception removes the first. If TryDequeue fails because the queue is empty, the
            // loop ends.
            if (LastExceptions.Count > 10)
            {
                Exception dummy;
                while ((LastExceptions.Count > 10) && (LastExceptions.TryDequeue(out dummy)));
            }

            if (logToTrace)
            {
                Trace.WriteLine(exception);
            }

            if (LogToFiles)
            {
                try
                {
                    foreach (FileInfo logOutputFile in m_logOutPutFiles)
                    {
                        // The exception is written through its ToString, which includes its type,
                        // message and stack trace.
                        File.AppendAllText(logOutputFile.FullName, exception + Environment.NewLine);
                    }
                }
                catch (Exception anyEx)
                {
                    Trace.WriteLine(anyEx);
                }
            }
        }

        public static void LogException(Exception exception, string message)
        {
            LastExceptions.Enqueue(exception);
            if (LastExceptions.Count > 10)
            {
                Exception dummy;
                while((LastExceptions.Count > 10) && (LastExceptions.TryDequeue(out dummy)));
            }

            if (logToTrace)
            {
                // This overload writes the caller's message on the line before the exception.
                Trace.WriteLine(message);
                Trace.WriteLine(exception);
            }

            if (LogToFiles)
            {
                try
                {
                    foreach (FileInfo logOutputFile in m_logOutPutFiles)
                    {
                        File.AppendAllText(logOutputFile.FullName, message + Environment.NewLine + exception + Environment.NewLine);
                    }
                }
                catch (Exception anyEx)
                {
                    Trace.WriteLine(anyEx);
                }
            }
        }
    }
}
