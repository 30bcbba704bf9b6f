/*
 * Declares render callbacks keyed by a desktop tag string: initialization with a root path,
 * destroy and repaint notices, scene and decoration rendering, mouse clicks, and the render area,
 * reserved margins and world scale.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public interface IRenderApiHandler
    {
        /// <summary>
        /// win32 is optional and is false when a caller omits it.
        /// </summary>
        void Init(string csRoot, bool win32 = false);

        void DestroyNotify(string desktopTag);

        void RepaintNotify(string desktopTag);

        bool RenderScene(string desktopTag);

        void RenderDecorations(string desktopTag);

        void HandleMouseClick(string desktopTag, int screenX, int screenY, int button);

        /// <summary>
        /// Takes two 3D points, x1_/y1_/z1_ and x2_/y2_/z2_, as doubles rather than screen pixels.
        /// </summary>
        void HandleLosMouseClick(string desktopTag, double x1_, double y1_, double z1_, double x2_, double y2_, double z2_);

        int GetRenderMode();

        void SetWorldScale(float scale);

        void SetRenderArea(string desktop, int canvasWidth, int canvasHeight, int left, int bottom, int width, int height);

        void SetReservedArea(string desktop, int left, int right, int top, int bottom);
    }
}
