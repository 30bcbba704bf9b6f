/*
 * Times a named group of work. One stopwatch runs from construction until Stop(), and per-category
 * stopwatches add up time across repeated Start(category) and Stop(category) pairs. PrintAll
 * formats the total and each non-zero category into a text report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Rennetor.Util
{
public class TimerGroup
{
    private static int PAD_TOP = 30;
    private static int PAD_CATEGORY = 20;
    public String Name { get; set; }
    public String Description { get; set; }
    private Stopwatch sw = new Stopwatch();
    /// <summary>
    /// One stopwatch per category, created on its first Start; restarting a stopped stopwatch
    /// resumes it, so time accumulates across runs.
    /// </summary>
    private IDictionary<String, Stopwatch> categoryMap = new Dictionary<String, Stopwatch>();

    private string lastCategory;

    public TimerGroup(String name)
	{
        sw.Start();
		Name = name;
		Description = "";
	}

	public void Stop()
    {
        sw.Stop();
	}

    public void Start(String category)
	{
        if (!categoryMap.ContainsKey(category)) {
            categoryMap.Add(category, new Stopwatch());
        }
        categoryMap[category].Start();
        lastCategory = category;
	}

	/// <summary>
	/// The category must have been started before, otherwise the dictionary lookup throws.
	/// </summary>
	public void Stop(String category)
	{
        categoryMap[category].Stop();
	}

    public void StopLast()
    {
        Stop(lastCategory);
    }

    public long ElapsedMillisecond()
	{
		return sw.ElapsedMilliseconds;
	}

    public String PrintAll()
	{
        StringBuilder sb = new StringBuilder();

        var timeStr = sw.ElapsedMilliseconds.ToString().PadLeft(4);
        sb.AppendLine(Name.PadRight(PAD_TOP) + "  " + timeStr + " ms  " + Description);

        var display = new List<String>();
        foreach (var kv in categoryMap) {            
            if (kv.Value.ElapsedMilliseconds > 0) {
                timeStr = kv.Value.ElapsedMilliseconds.ToString().PadLeft(4);
                display.Add("  " + kv.Key.PadRight(PAD_CATEGORY) + "  " + timeStr + " ms");
            }
        }
        // Each entry begins with two spaces and then the key, so sorting orders the lines by
        // category name; for example "load" at 12 ms becomes two spaces, "load" padded to 20
        // characters, two spaces, then "  12 ms".
        display.Sort();
        foreach (var msg in display) {
            sb.AppendLine(msg);                
        }
       
        return sb.ToString();
	}
}

}
