/*
 * Adds no members; the constructor hands both identifiers unchanged to ShapeFeatureImpl.
 */
using VelteLix.Engine;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShDensImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShDens
  {
    internal ShDensImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
