// Stand-in for the native CAD graphics API (cscadcontext3d.CadGraphics3dRenderAPI) that the render
// bridge loads by reflection from csgraphics_wpf_cad.dll: it keeps, per desktop tag, the areas,
// scale and render mode it is given, and renders nothing.
using System.Collections.Generic;

namespace cscadcontext3d
{
    public class CadGraphics3dRenderAPI
    {
        private class DesktopState
        {
            public int[] RenderArea = new int[6];
            public int[] ReservedArea = new int[4];
            public float WorldScale = 1.0f;
            public int RenderMode;
        }

        private static readonly Dictionary<string, DesktopState> desktops = new Dictionary<string, DesktopState>();
        private static string initializedDesktop;

        private static DesktopState Get(string desktopTag)
        {
            lock (desktops)
            {
                DesktopState state;
                if (!desktops.TryGetValue(desktopTag ?? "", out state))
                {
                    state = new DesktopState();
                    desktops[desktopTag ?? ""] = state;
                }
                return state;
            }
        }

        public static void initialize(string desktopHash, bool loadSystemFonts)
        {
            initializedDesktop = desktopHash;
        }

        public static void printNotify(string desktopTag)
        {
        }

        public static void repaintNotify(string desktopTag)
        {
        }

        public static bool renderScene(string desktopTag)
        {
            return initializedDesktop != null;
        }

        public static void renderDecorations(string desktopTag)
        {
        }

        public static void repaintPostNotify(string desktopTag)
        {
        }

        public static void destroyNotify(string desktopTag)
        {
            lock (desktops)
            {
                desktops.Remove(desktopTag ?? "");
            }
        }

        public static void setRenderArea(string desktopTag, int canvasWidth, int canvasHeight, int left, int bottom, int width, int height)
        {
            Get(desktopTag).RenderArea = new[] { canvasWidth, canvasHeight, left, bottom, width, height };
        }

        public static void setReservedArea(string desktopTag, int left, int right, int top, int bottom)
        {
            Get(desktopTag).ReservedArea = new[] { left, right, top, bottom };
        }

        public static void handleMouseClick(string desktopTag, int screenX, int screenY, int button)
        {
        }

        public static void handleMouseLos(string desktopTag, double x1, double y1, double z1, double x2, double y2, double z2)
        {
        }

        public static void setWorldScale(string desktopTag, float scale)
        {
            Get(desktopTag).WorldScale = scale;
        }

        public static int getRenderMode(string desktopTag)
        {
            return Get(desktopTag).RenderMode;
        }
    }
}
