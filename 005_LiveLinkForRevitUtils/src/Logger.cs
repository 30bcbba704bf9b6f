/*
 * Appends log entries to one fixed log file, but only when its folder already exists. Both methods
 * write a date line before their content. Any failure while writing is sent to Trace and never
 * reaches the caller.
 */
using System;
using System.IO;
using System.Diagnostics;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils
    {
    public class Logger : ILogger
        {
        public Logger()
            {

            }

        public void Log( string message)
            {
            try
                {
                // The folder is never created here, so logging stays off until it exists.
                if (Directory.Exists( @"C:\RennetorTemp" ))
                    {
                    // ToShortDateString records the date only, so entries from the same day carry
                    // no time of day.
                    string s = DateTime.Now.ToShortDateString();
                    File.AppendAllText( @"C:\RennetorTemp\LiveLinkForRevitLog.log", string.Format( "{0}{1}", s, Environment.NewLine ) );
                    File.AppendAllText( @"C:\RennetorTemp\LiveLinkForRevitLog.log", string.Format( "{0}{1}", message, Environment.NewLine ) );
                    }
                }
            catch (Exception e)
                {
                // Swallowing the error keeps a failed log write from breaking the caller's
                // operation.
                Trace.WriteLine( e );
                //Do not report errors in LOG
                }
            }

        public void LogException( Exception exception)
            {
            try
                {
                if (Directory.Exists( @"C:\RennetorTemp" ))
                    {
                    string s = DateTime.Now.ToShortDateString();
                    // The date, message and stack trace go in as three separate appends of one
                    // line each.
                    File.AppendAllText( @"C:\RennetorTemp\LiveLinkForRevitLog.log", string.Format( "{0}{1}", s, Environment.NewLine ) );
                    File.AppendAllText( @"C:\RennetorTemp\LiveLinkForRevitLog.log", string.Format( "{0}{1}", exception.Message, Environment.NewLine ) );
                    File.AppendAllText( @"C:\RennetorTemp\LiveLinkForRevitLog.log", string.Format( "{0}{1}", exception.StackTrace, Environment.NewLine ) );
                    }
                }
            catch (Exception e)
                {
                Trace.WriteLine( e );
                //Do not report errors in LOG
                }
            }
        }
    }
