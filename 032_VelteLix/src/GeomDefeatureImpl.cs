/*
 * Provides two tag-based operations. Each one sends a method name and one typed string argument to
 * APIEngine.RunMethod, then casts the returned object to GeomFeature, so a null result comes back
 * as null.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomDefeatureImpl : GeomFeatureImpl, GeomDefeature
  {
    #region Constructors

    internal GeomDefeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomDefeature Members

    public GeomFeature delete(string tag)
    {
      // Params alternates a type marker with its value, so one string argument yields a
      // two-element array: the STRING marker, then the tag.
      object[] Params = {PrimitiveDataTypeSerializer.STRING, tag};
      return (GeomFeature)(APIEngine.RunMethod(this, "delete", Params));
    }

    public GeomFeature deleteAll(string tag)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, tag};
      return (GeomFeature)(APIEngine.RunMethod(this, "deleteAll", Params));
    }


    #endregion
  }
}
