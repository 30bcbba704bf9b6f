/*
 * Manages a list of GeomSequence objects on top of ModelEntityListImpl: creation in three
 * overloads, loading or linking tagged parts from a file, reordering by tag, and a parameterless
 * run. Every method sends typed argument pairs to APIEngine.RunMethod. All three create overloads
 * use the same method name "create" and differ only in the sequence of type markers. The class
 * itself holds no state between calls.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomListImpl : ModelEntityListImpl<GeomSequence>, GeomList
  {
    #region Constructors

    internal GeomListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomList Members

    public GeomSequence create(string tag, int sdim)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, sdim};
      // For create("g1", 3), Params is {STRING, "g1", INT, 3}. The other overloads send (STRING,
      // STRING, STRING) and (STRING, STRING, INT) instead, so only the marker sequence tells them
      // apart.
      return (GeomSequence)(APIEngine.RunMethod(this, "create", Params));
    }

    public GeomSequence create(string geomTag, string meshTag, string fileName)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, geomTag, PrimitiveDataTypeSerializer.STRING, meshTag, PrimitiveDataTypeSerializer.STRING, fileName};
      return (GeomSequence)(APIEngine.RunMethod(this, "create", Params));
    }

    public void run()
    {
      // Sends no Params and discards any return value.
      APIEngine.RunMethod(this, "run");
    }

    public GeomSequence create(string tag, string type, int sdim)
    {
      // The type string sits between tag and sdim. For example, create("g1", "t", 3) sends
      // {STRING, "g1", STRING, "t", INT, 3}.
      object[] Params = {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, type, PrimitiveDataTypeSerializer.INT, sdim};
      return (GeomSequence)(APIEngine.RunMethod(this, "create", Params));
    }

    public void load(string[] tags, string filename, string[] partTagsInFile)
    {
      // load and link build identical Params, two STRINGARRAY pairs around one STRING pair, and
      // differ only in the method name. Nothing here checks that tags and partTagsInFile have
      // matching lengths.
      object[] Params = {PrimitiveDataTypeSerializer.STRINGARRAY, tags, PrimitiveDataTypeSerializer.STRING, filename, PrimitiveDataTypeSerializer.STRINGARRAY, partTagsInFile};
      APIEngine.RunMethod(this, "load", Params);
    }

    public void link(string[] tags, string filename, string[] partTagsInFile)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRINGARRAY, tags, PrimitiveDataTypeSerializer.STRING, filename, PrimitiveDataTypeSerializer.STRINGARRAY, partTagsInFile};
      APIEngine.RunMethod(this, "link", Params);
    }

    public void move(string tag, int newPosition)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition};
      // Same Params shape as GeomFeatureListImpl.move: a STRING pair, then an INT position sent
      // unchecked.
      APIEngine.RunMethod(this, "move", Params);
    }


    #endregion
  }
}
