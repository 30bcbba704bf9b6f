// Stand-in for the native renderer's error log (flgraphics3d::ErrorLog): one instance taking the
// report level, the flush flag and the log target; nothing is logged.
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

        public static ErrorLog get_log_instance()
        {
            return instance;
        }

        public void set_report_level(Level level)
        {
        }

        public void flush_after_each_message(bool flag)
        {
        }

        public void set_target(string target)
        {
        }
    }
}
