/*
 * Adds no members; ShapeFeatureImpl receives both identifiers unchanged from the constructor.
 */
using VelteLix.Engine;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShBarImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShBar
  {
    internal ShBarImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
