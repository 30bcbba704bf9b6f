// Stand-in for the native CAD render context (cscadcontext3d.ManagedCadContext): it is told by the
// renderer's event source when render data changed, which it reports through ContextChanged.
// Nothing is drawn.
using System;
using System.Collections.Generic;

namespace cscadcontext3d
{
    public delegate void ContextChangedHandler();

    public class ManagedCadContext : IDisposable
    {
        private static readonly List<ManagedCadContext> liveContexts = new List<ManagedCadContext>();
        private static bool initialized;

        public event ContextChangedHandler ContextChanged;

        public static bool init()
        {
            initialized = true;
            return initialized;
        }

        public static void setErrorLogTarget(string target)
        {
            flgraphics3d.ErrorLog.get_log_instance().set_target(target);
        }

        public ManagedCadContext(string desktopTag, string canvasTag, int dpi)
        {
            lock (liveContexts)
            {
                liveContexts.Add(this);
            }
        }

        internal static void NotifyContextsChanged()
        {
            ManagedCadContext[] contexts;
            lock (liveContexts)
            {
                contexts = liveContexts.ToArray();
            }
            foreach (ManagedCadContext context in contexts)
            {
                ContextChangedHandler handler = context.ContextChanged;
                if (handler != null)
                {
                    handler();
                }
            }
        }

        public void Dispose()
        {
            lock (liveContexts)
            {
                liveContexts.Remove(this);
            }
        }
    }
}
