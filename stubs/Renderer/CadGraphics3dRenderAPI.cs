// Stand-in for the native CAD graphics API (cscadcontext3d.CadGraphics3dRenderAPI) that the render
// bridge loads by reflection from csgraphics_wpf_cad.dll: it keeps whether it was initialized, takes
// the areas and scale it is given, and renders nothing (render mode 0).
namespace cscadcontext3d
{
    public class CadGraphics3dRenderAPI
    {
        private static string initializedDesktop;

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
        }

        public static void setRenderArea(string desktopTag, int canvasWidth, int canvasHeight, int left, int bottom, int width, int height)
        {
        }

        public static void setReservedArea(string desktopTag, int left, int right, int top, int bottom)
        {
        }

        public static void handleMouseClick(string desktopTag, int screenX, int screenY, int button)
        {
        }

        public static void handleMouseLos(string desktopTag, double x1, double y1, double z1, double x2, double y2, double z2)
        {
        }

        public static void setWorldScale(string desktopTag, float scale)
        {
        }

        public static int getRenderMode(string desktopTag)
        {
            return 0;
        }
    }
}
