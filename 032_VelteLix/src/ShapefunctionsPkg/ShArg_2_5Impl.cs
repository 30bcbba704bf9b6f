/*
 * Adds no members; the constructor passes both identifiers unchanged to ShapeFeatureImpl.
 */
using VelteLix.Engine;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShArg_2_5Impl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShArg_2_5
  {
    internal ShArg_2_5Impl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
