/*
 * Uses three files: writeExceptionToLogFile appends to llsw.log, writeToFile and
 * writeExceptionToFile to Debug_output.txt, and the methods ending in 2 to Debug_output2.txt. Each
 * call checks for the folder afresh, so creating or removing it switches logging on or off while
 * running. Write errors are swallowed and do not reach the caller. Each entry starts with the
 * current culture's long date and long time, and exception entries carry the message and stack
 * trace between dashed separator lines.
 */
using System;
using System.IO;
using LLutil;

namespace Rennetor.FendaTix.AddIn {

/// <summary>
/// Appends debug messages and exceptions to log files in C:\RennetorTemp when that folder exists.
/// </summary>
public static class DebugMsgOut {
  /// <summary>
  /// Static constructor: runs before the class is first used and sets the stored level to DEBUG.
  /// </summary>
  static DebugMsgOut()
  {
    currentLogLevel = LogLevel.DEBUG;
  }

  private static LogLevel currentLogLevel;

  public static LogLevel CurrentLogLevel {
    get { return currentLogLevel; }
    set
    {
      currentLogLevel = value;
    }
  }

  public static void writeExceptionToLogFile(Exception ex, LogLevel logLevel) {
    try {
      // Returns without writing when the folder is missing; AppendAllText creates the log file
      // itself on the first write.
      if (!Directory.Exists("C:\\RennetorTemp"))
        return;

      // The entry is written as three separate appends, each opening and closing the file.
      File.AppendAllText("C:\\RennetorTemp\\llsw.log", @"-------------------------------------------------------------------------------------------------" + System.Environment.NewLine);
      File.AppendAllText("C:\\RennetorTemp\\llsw.log", DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + @": Exception Message: " + ex.Message + System.Environment.NewLine + "Stack trace : " + ex.StackTrace + System.Environment.NewLine);
      File.AppendAllText("C:\\RennetorTemp\\llsw.log", @"-------------------------------------------------------------------------------------------------" + System.Environment.NewLine);

    }
    catch (Exception e)
    {
    }

  }

  /// ***************************************************************
  /// <summary>Writes msg In a Log File</summary>
  /// <param name="msg">To be written</param>
  public static void writeToFile(string msg, LogLevel logLevel) {
    try {
      if (!Directory.Exists("C:\\RennetorTemp"))
        return;
      // An entry reads "<long date>,<long time>: msg" followed by a newline.
      File.AppendAllText("C:\\RennetorTemp\\Debug_output.txt", DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + ": " + msg + Environment.NewLine);

    }
    catch (Exception e)
    {
    }

  }

  /// ***************************************************************
  /// <summary>Writes exception msg In a Log File</summary>
  /// <param name="ex">Exception message to be written</param>
  public static void writeExceptionToFile(Exception ex, LogLevel logLevel) {
    try {
      if (!Directory.Exists("C:\\RennetorTemp"))
        return;

      File.AppendAllText("C:\\RennetorTemp\\Debug_output.txt", @"-------------------------------------------------------------------------------------------------" + Environment.NewLine);
      File.AppendAllText("C:\\RennetorTemp\\Debug_output.txt", DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + @": Exception Message: " + ex.Message + Environment.NewLine + "Stack trace : " + ex.StackTrace + Environment.NewLine);
      File.AppendAllText("C:\\RennetorTemp\\Debug_output.txt", @"-------------------------------------------------------------------------------------------------" + Environment.NewLine);

    }
    catch (Exception e)
    {
    }
  }
  /// <summary>
  /// Same format as writeToFile, but the entry goes to Debug_output2.txt.
  /// </summary>
  public static void writeToFile2(string msg, LogLevel logLevel) {
    try {
      if (!Directory.Exists("C:\\RennetorTemp"))
        return;
      File.AppendAllText("C:\\RennetorTemp\\Debug_output2.txt", DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + ": " + msg + Environment.NewLine);

    }
    catch (Exception e)
    {
    }

  }

  /// ***************************************************************
  /// <summary>Writes exception msg In a Log File</summary>
  /// <param name="ex">Exception message to be written</param>
  public static void writeExceptionToFile2(Exception ex, LogLevel logLevel) {
    try {
      if (!Directory.Exists("C:\\RennetorTemp"))
        return;

      File.AppendAllText("C:\\RennetorTemp\\Debug_output2.txt", @"-------------------------------------------------------------------------------------------------" + Environment.NewLine);
      File.AppendAllText("C:\\RennetorTemp\\Debug_output2.txt", DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToLongTimeString() + @": Exception Message: " + ex.Message + Environment.NewLine + "Stack trace : " + ex.StackTrace + Environment.NewLine);
      File.AppendAllText("C:\\RennetorTemp\\Debug_output2.txt", @"-------------------------------------------------------------------------------------------------" + Environment.NewLine);

    }
    catch (Exception e)
    {
    }
  }
}
}
