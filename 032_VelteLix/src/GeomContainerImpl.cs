/*
 * Adds no members of its own, so every call goes through the inherited GeomInfoImpl methods for
 * this model and object ID.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomContainerImpl : GeomInfoImpl, GeomContainer
  {
    #region Constructors

    internal GeomContainerImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion
  }
}
