using Rennetor.Util;
using System;
using System.IO;
using System.Linq;

namespace Rennetor.Logging
{
    /// <summary>
    /// A class for logging. It logs to file.
    /// </summary>
    public class Logger
    {
        public static void Log(String message)
        {
            try
            {
                File.AppendAllText(SystemUtil.GetLogFilePath(), message + "\r\n");
            }
            catch (IOException)
            {
                // Ignore I/O errors from logging.
            }
        }
    }
}
