/*
 * Maps lowercase level names to native error-log levels. It forwards the report level and the
 * flush setting to the log object that flgraphics3d.ErrorLog.get_log_instance returns.
 */
using System;
using System.Runtime.InteropServices;

namespace cscontext3d
{
	public class ManagedErrorLog
	{
        /// <summary>
        /// These values match the numbers listed for setReportLevel, but setReportLevel compares
        /// strings and maps straight to the native enum.
        /// </summary>
        public enum Level
        {
            MOUSE_DEBUG_LEVEL = 6,
            DEBUG_LEVEL = 5,
            JNI_LEVEL = 4,
            INFO_LEVEL = 3,
            WARNING_LEVEL = 2,
            ERROR_LEVEL = 1,
            NO_LEVEL = 0
        };

        /// <summary>
        /// level_ can either be 'error' = 1, 'warning' = 2, 'info' = 3, 'jni' = 4, 'debug' = 5, 'mousedebug' = 6 or 'no' = 0
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool setReportLevel(String level_)
        {
            flgraphics3d.ErrorLog.Level level;
            // String.Equals is case-sensitive and ordinal, so "Error" is rejected. A null level_
            // throws NullReferenceException before any name is compared.
            if (level_.Equals("error"))
            {
                level = flgraphics3d.ErrorLog.Level.MESSAGE_ERROR;
            }
            else if (level_.Equals("warning"))
            {
                level = flgraphics3d.ErrorLog.Level.MESSAGE_WARNING;
            }
            else if (level_.Equals("info"))
            {
                level = flgraphics3d.ErrorLog.Level.MESSAGE_INFO;
            }
            else if (level_.Equals("jni"))
            {
                level = flgraphics3d.ErrorLog.Level.MESSAGE_JNI;
            }
            else if (level_.Equals("debug"))
            {
                level = flgraphics3d.ErrorLog.Level.MESSAGE_DEBUG;
            }
            else if (level_.Equals("mousedebug"))
            {
                level = flgraphics3d.ErrorLog.Level.MESSAGE_MOUSEDEBUG;
            }
            else if (level_.Equals("no"))
            {
                level = flgraphics3d.ErrorLog.Level.MESSAGE_NO;
            }
            else
            {
                // An unknown name returns false and leaves the current report level unchanged.
                return false;
            }

            flgraphics3d.ErrorLog.get_log_instance().set_report_level(level);

            return true;
        }

        public static unsafe void flushAfterEachMessage([MarshalAs(UnmanagedType.U1)] bool flag_)
        {
            // The flag is passed straight through; nothing is stored on the managed side.
            flgraphics3d.ErrorLog.get_log_instance().flush_after_each_message(flag_);
        }
	}
}
