/*
 * Picks a folder for log files, trying a per-user Rennetor logs folder, then a shared all-users
 * folder, then a folder under the temp directory. Each candidate method creates its
 * LiveLinkforAutoCAD subfolder if needed. When that fails with an IO or permission error, the
 * method logs the failure to the boot log and returns an empty string, and GetLoggingPath moves on
 * to the next candidate.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using System;
	using System.IO;

	public class LogPathResolver
	{
		private BootLog _BootLog = BootLog.Instance;

		public string GetLoggingPath()
		{
			// Worked out first, so the temp folder is created even when an earlier candidate wins.
			var tempLogPath = GetTempLogPath();

			var logPath = GetRennetorLogPath();

			if (!string.IsNullOrEmpty(logPath))
			{
				return logPath;
			}

			logPath = GetAllUserLogPath();

			if (!string.IsNullOrEmpty(logPath))
			{
				return logPath;
			}

			// Also empty when the temp folder could not be created, so callers can receive an
			// empty string.
			return tempLogPath;
		}
		
		string GetRennetorLogPath()
		{
            string path = Environment.GetEnvironmentVariable("USERPROFILE");
            path = System.IO.Path.Combine(path,".rennetor","v50", "logs");
			
            // Only used when the .rennetor\v50\logs folder already exists. Unlike the other
            // candidates this parent is never created, so on a machine without it the all-users
            // folder is chosen.
            if(Directory.Exists(path))
            {
                path = Path.Combine(path, @"LiveLinkforAutoCAD");

                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (System.IO.IOException ioe)
                {
                    _BootLog.AddToLog(string.Format("GetRennetorLogPath threw an IOException with following details: {0}",ioe.ToString()));
                    return string.Empty;
                }
                catch (System.UnauthorizedAccessException uae)
                {
                    _BootLog.AddToLog(string.Format("GetRennetorLogPath threw an UnauthorizedAccessException with following details: {0}",uae.ToString()));
                    return string.Empty;
                }

                return path;
            }

            return string.Empty;
		}
		
		string GetAllUserLogPath()
		{
			var path = string.Empty;
			
			try
			{
				path = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");

				// The relative part holds a backslash, so one CreateDirectory call makes both
				// folder levels below the all-users profile.
				path = Path.Combine(path, @"RENNETOR\LiveLinkforAutoCAD");

				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}
			catch (System.IO.IOException ioe)
			{
				_BootLog.AddToLog(string.Format("GetAllUserLogPath threw an IOException with following details: {0}",ioe.ToString()));
                return string.Empty;
			}
			catch (System.UnauthorizedAccessException uae)
			{
				_BootLog.AddToLog(string.Format("GetAllUserLogPath threw an UnauthorizedAccessException with following details: {0}",uae.ToString()));
                return string.Empty;
			}
			
			return path;
		}
		
		string GetTempLogPath()
		{
			var path = string.Empty;

			try
			{
				path = Path.GetTempPath();

				path = Path.Combine(path, @"LiveLinkforAutoCAD");

				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}
			catch (System.IO.IOException ioe)
			{
				_BootLog.AddToLog(string.Format("GetTempLogPath threw an IOException with following details: {0}",ioe.ToString()));
                return string.Empty;
			}
			catch (System.UnauthorizedAccessException uae)
			{
				_BootLog.AddToLog(string.Format("GetTempLogPath threw an UnauthorizedAccessException with following details: {0}",uae.ToString()));
                return string.Empty;
			}
			
			return path;
		}
	}
}
