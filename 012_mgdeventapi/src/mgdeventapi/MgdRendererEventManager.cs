/*
 * The process-wide dispatcher of renderer events: the renderer's event listener hands every event
 * it receives to HandleNativeEvent, which passes it to each listener of OnMgdRendererEvent in the
 * order they subscribed.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("csgraphics_wpf_cad")]

namespace mgdeventapi
{
    public delegate void MgdRendererEventHandler(MgdRendererEvent rendererEvent);

    public class MgdRendererEventManager
    {
        private static MgdRendererEventManager instance;
        private static readonly object instanceLock = new object();

        public event MgdRendererEventHandler OnMgdRendererEvent;

        private MgdRendererEventManager()
        {
        }

        public static MgdRendererEventManager GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new MgdRendererEventManager();
                }
                return instance;
            }
        }

        public void HandleNativeEvent(MgdRendererEvent rendererEvent)
        {
            MgdRendererEventHandler handler = OnMgdRendererEvent;
            if (handler != null)
            {
                handler(rendererEvent);
            }
        }
    }
}
