/*
 * Manages a list of geometry features by tag: creating features at the end or after a given tag,
 * and moving a tagged feature to a new index. Each method sends string and integer arguments as
 * typed pairs to APIEngine.RunMethod, and the create methods cast the result to GeomFeature.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomFeatureListImpl : PropFeatureListImpl, GeomFeatureList
  {
    #region Constructors

    internal GeomFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomFeatureList Members

    public GeomFeature create(string featureTag, string featureType)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, featureTag, PrimitiveDataTypeSerializer.STRING, featureType};
      return (GeomFeature)(APIEngine.RunMethod(this, "create", Params));
    }

    public GeomFeature createAfter(string featureTag, string featureType, string positionTag)
    {
      // Positional order is featureTag, featureType, positionTag, which gives six elements in all.
      // For example, createAfter("f2", "t", "f1") yields {STRING, "f2", STRING, "t", STRING,
      // "f1"}.
      object[] Params = {PrimitiveDataTypeSerializer.STRING, featureTag, PrimitiveDataTypeSerializer.STRING, featureType, PrimitiveDataTypeSerializer.STRING, positionTag};
      return (GeomFeature)(APIEngine.RunMethod(this, "createAfter", Params));
    }

    public void move(string tag, int newPosition)
    {
      // A STRING pair followed by an INT pair; newPosition is sent as given, with no bounds check
      // here.
      object[] Params = {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition};
      APIEngine.RunMethod(this, "move", Params);
    }


    #endregion
  }
}
