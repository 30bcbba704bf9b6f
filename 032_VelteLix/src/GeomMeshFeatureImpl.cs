/*
 * Adds status queries and a data import to PropFeatureImpl, and serves as the base that
 * GeomFeatureImpl extends. Each query sends only a method name to APIEngine.RunMethod, then
 * unboxes a bool or casts to a string. The flags are read on every call and never cached, so
 * consecutive calls can return different answers.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomMeshFeatureImpl : PropFeatureImpl, GeomMeshFeature
  {
    #region Constructors

    internal GeomMeshFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomMeshFeature Members

    public bool isBuilt()
    {
      // All four flag queries unbox a bool, so a null result throws NullReferenceException rather
      // than yielding false.
      return (bool)(APIEngine.RunMethod(this, "isBuilt"));
    }

    public bool hasError()
    {
      return (bool)(APIEngine.RunMethod(this, "hasError"));
    }

    public bool hasProblem()
    {
      return (bool)(APIEngine.RunMethod(this, "hasProblem"));
    }

    public bool hasWarning()
    {
      return (bool)(APIEngine.RunMethod(this, "hasWarning"));
    }

    public string message()
    {
      // message and status use reference casts, so either may return null.
      return (string)(APIEngine.RunMethod(this, "message"));
    }

    public string status()
    {
      return (string)(APIEngine.RunMethod(this, "status"));
    }

    public void importData()
    {
      // Sends no Params and discards any return value, so success or failure surfaces only through
      // what RunMethod throws or through later status queries.
      APIEngine.RunMethod(this, "importData");
    }

    #endregion
  }
}
