using System.Collections.Generic;
using Rennetor.NData;

namespace IxteTia
{
    /// <summary>
    /// The times the server reports for its tasks (in seconds), the last one per task name.
    /// </summary>
    public static class TaskTimeManager
    {
        private static readonly Dictionary<string, double> taskTimes = new Dictionary<string, double>();

        public static void addTaskTimes(NTimeInfo timeInfo)
        {
            if (timeInfo.TaskNames == null || timeInfo.TaskTimes == null)
            {
                return;
            }
            lock (taskTimes)
            {
                for (int i = 0; i < timeInfo.TaskNames.Length && i < timeInfo.TaskTimes.Length; i++)
                {
                    taskTimes[timeInfo.TaskNames[i]] = timeInfo.TaskTimes[i];
                }
            }
        }

        /// <summary>
        /// The last time reported for the task, 0 if none was.
        /// </summary>
        public static double getTaskTime(string taskName)
        {
            lock (taskTimes)
            {
                double time;
                return taskTimes.TryGetValue(taskName, out time) ? time : 0.0;
            }
        }
    }
}
