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
      object[] Params = {0, tag, 5, sdim};
      return (GeomSequence)(APIEngine.RunMethod(this, "create", Params));
    }

    public GeomSequence create(string geomTag, string meshTag, string fileName)
    {
      object[] Params = {0, geomTag, 0, meshTag, 0, fileName};
      return (GeomSequence)(APIEngine.RunMethod(this, "create", Params));
    }

    public void run()
    {
      APIEngine.RunMethod(this, "run");
    }

    public GeomSequence create(string tag, string type, int sdim)
    {
      object[] Params = {0, tag, 0, type, 5, sdim};
      return (GeomSequence)(APIEngine.RunMethod(this, "create", Params));
    }

    public void load(string[] tags, string filename, string[] partTagsInFile)
    {
      object[] Params = {1, tags, 0, filename, 1, partTagsInFile};
      APIEngine.RunMethod(this, "load", Params);
    }

    public void link(string[] tags, string filename, string[] partTagsInFile)
    {
      object[] Params = {1, tags, 0, filename, 1, partTagsInFile};
      APIEngine.RunMethod(this, "link", Params);
    }

    public void move(string tag, int newPosition)
    {
      object[] Params = {0, tag, 5, newPosition};
      APIEngine.RunMethod(this, "move", Params);
    }


    #endregion
  }
}
