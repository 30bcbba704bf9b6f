// Stand-in for the native renderer's error log (flgraphics3d::ErrorLog): one instance keeping the
// report level, the flush flag and the log target in memory.
namespace flgraphics3d
{
    public class ErrorLog
    {
        public enum Level
        {
            MESSAGE_NO,
            MESSAGE_ERROR,
            MESSAGE_WARNING,
            MESSAGE_INFO,
            MESSAGE_JNI,
            MESSAGE_DEBUG,
            MESSAGE_MOUSEDEBUG
        }

        private static readonly ErrorLog instance = new ErrorLog();

        public Level ReportLevel { get; private set; } = Level.MESSAGE_ERROR;
        public bool FlushAfterEachMessage { get; private set; }
        public string Target { get; private set; } = "";

        public static ErrorLog get_log_instance()
        {
            return instance;
        }

        public void set_report_level(Level level)
        {
            ReportLevel = level;
        }

        public void flush_after_each_message(bool flag)
        {
            FlushAfterEachMessage = flag;
        }

        public void set_target(string target)
        {
            Target = target;
        }
    }
}
