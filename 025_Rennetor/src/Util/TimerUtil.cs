/*
 * Process-wide singleton that appends a TimerGroup report, plus an optional trailing message, to
 * the file named by the cs.clienttimelog property; nothing is written when that property is null
 * or the group's total is zero ms.
 */
using System;
using System.IO;

namespace Rennetor.Util
{
public class TimerUtil
{
    private static TimerUtil instance;
    public static TimerUtil GetInstance()
    {
        if (instance == null) {
            instance = new TimerUtil();
        }
        return instance;
    }

	public void UpdateLog(TimerGroup timer)
	{
        UpdateLog(timer, "");
	}

    public void UpdateLog(TimerGroup timer, String msg)
    {
        lock (SyncLock) {
            String logFile = SystemUtil.GetProperty("cs.clienttimelog");
            if (logFile != null && timer.ElapsedMillisecond() > 0) {
                System.IO.File.AppendAllText(logFile, timer.PrintAll() + msg);
            }
        }
    }
    private readonly object SyncLock = new Object();
}

}
