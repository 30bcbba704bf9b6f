using System;

namespace Rennetor.Util
{
    /// <summary>
    /// A 3D canvas of a view, as the canvas caches keep it; disposed with its view.
    /// </summary>
    public interface ICanvas3D : IDisposable
    {
    }
}
