// Stand-in for the native renderer's log start-up and its stored renderer preference: the log settings
// go to the renderer's error log; the preferred renderer is kept in memory.
using flgraphics3d;

namespace CsCustom
{
    public static class ErrorLog
    {
        public static void init(string logFile, string logLevel, bool flush)
        {
            flgraphics3d.ErrorLog log = flgraphics3d.ErrorLog.get_log_instance();
            log.set_target(logFile);
            log.flush_after_each_message(flush);
            flgraphics3d.ErrorLog.Level level;
            if (System.Enum.TryParse("MESSAGE_" + logLevel.ToUpperInvariant(), out level))
            {
                log.set_report_level(level);
            }
        }
    }

    public class RendererPreferences
    {
        private static string storedRenderer = "ogl";

        public string Renderer { get; private set; }

        public static RendererPreferences GetRendererPreferences()
        {
            return new RendererPreferences { Renderer = storedRenderer };
        }

        public static void ChangeRenderer(string renderer)
        {
            storedRenderer = renderer;
        }
    }
}
