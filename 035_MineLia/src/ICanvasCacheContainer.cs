/*
 * Lets an object hand out its canvas cache on request.
 */
using MineLia.Util;

namespace MineLia {
  public interface ICanvasCacheContainer {
    CanvasCache GetCanvasCache();
  }
}
