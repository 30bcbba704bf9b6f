/*
 * Collects startup messages in one shared in-memory list, echoing each to Trace as it arrives, and
 * can later replay the whole list to a file, Debug or Trace. Other loader classes take the single
 * instance through Instance and call AddToLog. A caller later passes a folder and file name to
 * WriteToFile, which creates the folder if needed and overwrites the file with a timestamped
 * header followed by every stored message. Messages are never removed, so each write repeats all
 * earlier ones. File and folder failures are only written to Trace, never thrown.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Diagnostics;
	using Rennetor.LiveLink.AutoCAD.Interfaces;

	public class BootLog : ILog
	{
		/// <summary>
		/// Built once when the type is first used; the private constructor below keeps every caller
		/// on this one list.
		/// </summary>
		static readonly BootLog _Instance = new BootLog();

		BootLog() { }

		public static BootLog Instance
		{
			get { return _Instance; }
		}

		List<string> BootEvents = new List<string>();

        /// <summary>
        /// Null or empty messages are dropped, so they reach neither the list nor Trace.
        /// </summary>
        public void AddToLog(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                BootEvents.Add(message);
                Trace.WriteLine(message);
            }
        }
		
        public void WriteToFile(string path,string filename)
        {
            string msg = string.Format("boot log writing to file, path: {0} filename: {1}", path, filename);
            Trace.WriteLine(msg);

            if (!string.IsNullOrEmpty(path))
            {

                var bootLogPath = GetBootLogFilePath(path, filename);
                // An empty result means the folder could not be created, so nothing is written.
                if (string.IsNullOrEmpty(bootLogPath))
                {
                    return;
                }

                try
                {
                    // Passing false overwrites any earlier file of the same name rather than
                    // appending to it.
                    using (var streamWriter = new StreamWriter(bootLogPath, false))
                    {
                        streamWriter.WriteLine(string.Format("********************** RENNETOR LiveLink for AutoCAD BootLog {0} *************************", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));

                        WriteToFile(streamWriter);

                        streamWriter.Close();
                    }
                }
                catch (System.IO.IOException ioe)
                {
                    var ioMsg = string.Format("BootLog.WriteToFile threw an IOException with the following details {0}", ioe.ToString());
                    Trace.WriteLine(ioMsg);
                }
                catch (System.UnauthorizedAccessException uae)
                {
                    var uaMsg = string.Format("BootLog.WriteToFile threw an UnauthorizedAccessException with the following details {0}", uae.ToString());
                    Trace.WriteLine(uaMsg);
                }

                Trace.WriteLine("finished writing to boot log file");
            }
        }

        string GetBootLogFilePath(string path, string filename)
        {
            string result = string.Empty;

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                result = Path.Combine(path, filename);
            }
            catch (System.IO.IOException ioe)
            {
                var msg = string.Format("BootLog.GetBootLogFilePath threw an IOException with the following details {0}", ioe.ToString());
                Trace.WriteLine(msg);
            }
            catch (System.UnauthorizedAccessException uae)
            {
                var msg = string.Format("BootLog.GetBootLogFilePath threw an UnauthorizedAccessException with the following details {0}", uae.ToString());
                Trace.WriteLine(msg);
            }
            return result;
        }

        /// <summary>
        /// Writes the stored messages in insertion order with no header; the caller owns the writer
        /// and must close it.
        /// </summary>
        public void WriteToFile(StreamWriter streamWriter)
        {
            BootEvents.ForEach(x => streamWriter.WriteLine(x));
        }

        public void WriteToDebug()
        {
            BootEvents.ForEach(x => Debug.WriteLine(x));
        }

        public void WriteToTrace()
        {
            BootEvents.ForEach(x => Trace.WriteLine(x));
        }
	}
}
