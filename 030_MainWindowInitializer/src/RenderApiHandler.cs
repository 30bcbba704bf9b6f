/*
 * Wraps a native graphics library in a remotable object, so that callers in another application
 * domain can drive rendering through it. Init must run before any other member, because m_openaApi
 * stays null until then. Init picks the 32- or 64-bit library under a root folder, checks that the
 * file exists, then loads and initializes it. Every other method passes its arguments on to the
 * loaded API, and most of them are keyed by a desktop tag string.
 */
using System;
using Rennetor.CsRenderBridge;
using System.IO;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;


namespace MainWindowInitializer
{
  [System.Serializable]
  public class RenderApiHandler : MarshalByRefObject, IRenderApiHandler
  {
    /// <summary>
    /// Holds the loaded native API; Init sets it, and every forwarding method reads it.
    /// </summary>
    private CsCadGraphicsApi m_openaApi = null;
    // On WPF dialogs the remote .NET call will causes timeout and the render process
    // is very slow. Disable lifetime service resolves the timeout issue.
    public override Object InitializeLifetimeService()
    {
      // A null lease object gives the remoted instance an unlimited lifetime, so the proxy does
      // not expire while it sits idle.
      return null;
    }
    public CsCadGraphicsApi CsCadGraphicsApi { get { return m_openaApi; } }
    public void Init(string csRoot, bool win32 = false)
    {
      // With csRoot "C:\cs" and win32 true, this yields "C:\cs\lib\win32\csgraphics_wpf_cad.dll";
      // with win32 false, it yields the win64 folder instead.
      string libPath = win32 ? csRoot + @"\lib\win32\csgraphics_wpf_cad.dll"
                             : csRoot + @"\lib\win64\csgraphics_wpf_cad.dll";
      // The check throws before anything is constructed, so m_openaApi keeps its previous value
      // when the library is missing.
      if (!File.Exists(libPath))
        throw new ArgumentException(libPath + " does not exist.");
      m_openaApi = new CsCadGraphicsApi(libPath);
      // Running in-process
      m_openaApi.initialize(csRoot, true);
    }
    public void DestroyNotify(string desktopTag)
    {
      m_openaApi.destroyNotify(desktopTag);
    }
    public void RepaintNotify(string desktopTag)
    {
      m_openaApi.repaintNotify(desktopTag);
    }
    public bool RenderScene(string desktopTag)
    {
      // Returns the native call's result unchanged.
      return m_openaApi.renderScene(desktopTag);
    }
    public void RenderDecorations(string desktopTag)
    {
      m_openaApi.renderDecorations(desktopTag);
    }
    public void HandleMouseClick(string desktopTag, int screenX, int screenY,
                                           int button)
    {
      m_openaApi.handleMouseClick(desktopTag, screenX, screenY,
                                           button);
    }
    public void HandleLosMouseClick(string desktopTag, double x1_, double y1_, double z1_,
                        double x2_, double y2_, double z2_)
    {
      m_openaApi.handleMouseLos(desktopTag, x1_, y1_, z1_, x2_, y2_, z2_);
    }
    public int GetRenderMode()
    {
      return m_openaApi.getRenderMode("");
    }
    public void SetWorldScale(float scale)
    {
      m_openaApi.setWorldScale("", scale);
    }
    // For RENNETOR native desktop to update open view size.
    public void SetRenderArea(string desktop, int canvasWidth, int canvasHeight, int left, int bottom, int width, int height)
    {
      m_openaApi.setRenderArea(desktop, canvasWidth, canvasHeight, left, bottom, width, height);
    }
    public void SetReservedArea(string desktop, int left, int right, int top, int bottom)
    {
      m_openaApi.setReservedArea(desktop, left, right, top, bottom);
    }
  }
}
