/*
 * Reads and writes string settings of a model entity through paired get and set methods, and also
 * exposes a selection accessor. Each getter passes only the method name to APIEngine.RunMethod and
 * casts the returned object. Each setter packs its value behind a STRING type marker and discards
 * whatever RunMethod returns. The class holds no fields, so a getter reflects only what RunMethod
 * returns at the time of the call.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomExportImpl : ModelEntityImpl, GeomExport
  {
    #region Constructors

    internal GeomExportImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomExport Members

    public string getCompat()
    {
      // This is a reference cast, so a null result is returned as null, while a result that is not
      // a string throws InvalidCastException.
      return (string)(APIEngine.RunMethod(this, "getCompat"));
    }

    public void setCompat(string value)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, value};
      // The setter ignores any return value, so whatever RunMethod reports for the call is lost
      // here.
      APIEngine.RunMethod(this, "setCompat", Params);
    }

    public string getSTLFormat()
    {
      return (string)(APIEngine.RunMethod(this, "getSTLFormat"));
    }

    public void setSTLFormat(string value)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, value};
      APIEngine.RunMethod(this, "setSTLFormat", Params);
    }

    public string getLengthUnit()
    {
      return (string)(APIEngine.RunMethod(this, "getLengthUnit"));
    }

    public void setLengthUnit(string unit)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, unit};
      APIEngine.RunMethod(this, "setLengthUnit", Params);
    }

    public string getAcisVersion()
    {
      return (string)(APIEngine.RunMethod(this, "getAcisVersion"));
    }

    public void setAcisVersion(string version)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, version};
      APIEngine.RunMethod(this, "setAcisVersion", Params);
    }

    public GeomObjectSelection selection()
    {
      return (GeomObjectSelection)(APIEngine.RunMethod(this, "selection"));
    }
    #endregion
  }
}
