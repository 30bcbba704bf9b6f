// Stand-in for the native renderer's WPF 3D canvas (CsCustom.Canvas3D): starts the renderer and keeps
// its init status, and as a control keeps its target axis. Nothing is drawn, so the last render time
// stays 0.
using System;
using System.Windows.Controls;
using cscontext3d;
using Rennetor.Util;

namespace CsCustom
{
    public class Canvas3D : Control, ICanvas3D
    {
        public static ManagedRendererInitStatus RendererInitStatus { get; private set; }

        public static double LastRenderTimeMs { get; private set; }

        public static void init(string rendererType, bool allowDepthPeeling)
        {
            RendererInitStatus = ManagedRendererInitStatus.createFulfilled(rendererType);
        }

        public string TargetAxis { get; set; }

        public void SetKeyboardFocus()
        {
        }

        public void Dispose()
        {
        }
    }
}
