/*
 * Adds no members of its own beyond what GeomInfoImpl already provides for the same model and
 * object IDs.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomInfoBaseImpl : GeomInfoImpl, GeomInfoBase
  {
    #region Constructors

    internal GeomInfoBaseImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion
  }
}
