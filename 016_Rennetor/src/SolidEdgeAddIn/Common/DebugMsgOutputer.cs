/*
 * Appends debug text and exception details to plain text files. It writes only when the target
 * folder already exists, and it swallows every error so that logging never disturbs the caller.
 * Two overloads use the writable static folder and file name, two take them as arguments, and one
 * always writes a timestamped entry to a fixed log file. Each line ends with CRLF. The optional
 * timestamp is the long date and the long time in the current culture, joined by a comma.
 */
using System;

using System.IO;

namespace Rennetor.SolidEdgeAddIn.Common
{
    public static class DebugMsgOutputer
    {
        /// <summary>
        /// These are public and writable, so any caller can send output elsewhere, or stop the
        /// default-target overloads by setting either field to null.
        /// </summary>
        public static string _debugFolder = @"C:\RennetorTemp";
        public static string _debugFileName = "SE_debug_output.txt";

        public static void writeToFile(string msg, bool writeTimeStamp = false)
        {
            try
            {
                if (_debugFolder != null && _debugFileName != null)
                {
                    // The folder is never created; if it is missing, the message is dropped
                    // without notice.
                    if (Directory.Exists(_debugFolder))
                    {
                        if (writeTimeStamp)
                        {
                            File.AppendAllText(Path.Combine(_debugFolder, _debugFileName), DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + ": " + msg + "\r\n");
                        }
                        else
                        {
                            File.AppendAllText(Path.Combine(_debugFolder, _debugFileName), msg + "\r\n");
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        public static void writeToFile(string msg, string debugFolder, string fileName, bool writeTimeStamp = false)
        {
            try
            {
                // There is no null check here: a null folder makes Directory.Exists return false,
                // and a null file name makes Path.Combine throw, which the catch below absorbs.
                if (Directory.Exists(debugFolder))
                {
                    if (writeTimeStamp)
                    {
                        File.AppendAllText(Path.Combine(debugFolder, fileName), DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + ": " + msg + "\r\n");
                    }
                    else
                    {
                        File.AppendAllText(Path.Combine(debugFolder, fileName), msg + "\r\n");
                    }
                }
            }
            catch (Exception) { }
        }
        public static void writeExceptionToFile(Exception ex, bool writeTimeStamp = false)
        {
            try
            {
                if (_debugFolder != null && _debugFileName != null)
                {
                    if (Directory.Exists(_debugFolder))
                    {
                        // Dashed lines frame each entry, and the three appends open the file
                        // separately, so a failure partway through can leave a partial entry.
                        File.AppendAllText(Path.Combine(_debugFolder, _debugFileName), "-------------------------------------------------------------------------------------------------\r\n");
                        if (writeTimeStamp)
                        {
                            File.AppendAllText(Path.Combine(_debugFolder, _debugFileName), DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + ": " + "Exception Message: " + ex.Message + "\r\nStack trace : " + ex.StackTrace + "\r\n");
                        }
                        else
                        {
                            File.AppendAllText(Path.Combine(_debugFolder, _debugFileName), "Exception Message: " + ex.Message + "\r\nStack trace : " + ex.StackTrace + "\r\n");
                        }
                        File.AppendAllText(Path.Combine(_debugFolder, _debugFileName), "-------------------------------------------------------------------------------------------------\r\n");
                    }
                }
            }
            catch(Exception) { }
        }
        /// <summary>
        /// Same layout as the exception overload above, but the folder and file come from the
        /// caller, with the same null handling as the message overload.
        /// </summary>
        public static void writeExceptionToFile(Exception ex, string debugFolder, string fileName, bool writeTimeStamp = false)
        {
            try
            {
                if (Directory.Exists(debugFolder))
                {
                    File.AppendAllText(Path.Combine(debugFolder, fileName), "-------------------------------------------------------------------------------------------------\r\n");
                    if (writeTimeStamp)
                    {
                        File.AppendAllText(Path.Combine(debugFolder, fileName), DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + ": " + "Exception Message: " + ex.Message + "\r\nStack trace : " + ex.StackTrace + "\r\n");
                    }
                    else
                    {
                        File.AppendAllText(Path.Combine(debugFolder, fileName), "Exception Message: " + ex.Message + "\r\nStack trace : " + ex.StackTrace + "\r\n");
                    }
                    File.AppendAllText(Path.Combine(debugFolder, fileName), "-------------------------------------------------------------------------------------------------\r\n");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Ignores the static folder and file fields and always writes a timestamped entry to the
        /// fixed folder and log file, so it still logs after those fields are changed or set to
        /// null.
        /// </summary>
        public static void writeExceptionToLogFile(Exception ex)
        {
            try
            {
                if (Directory.Exists(@"C:\RennetorTemp"))
                {
                    File.AppendAllText(Path.Combine(@"C:\RennetorTemp", @"llse.log"), "-------------------------------------------------------------------------------------------------\r\n");
                    File.AppendAllText(Path.Combine(@"C:\RennetorTemp", @"llse.log"), DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + ": " + "Exception Message: " + ex.Message + "\r\nStack trace : " + ex.StackTrace + "\r\n");
                    File.AppendAllText(Path.Combine(@"C:\RennetorTemp", @"llse.log"), "-------------------------------------------------------------------------------------------------\r\n");
                }
            }
            catch (Exception) { }
        }
    }
}
