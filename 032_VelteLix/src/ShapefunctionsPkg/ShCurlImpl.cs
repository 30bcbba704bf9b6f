/*
 * Adds no members; both identifiers go unchanged to the ShapeFeatureImpl constructor.
 */
using VelteLix.Engine;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShCurlImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShCurl
  {
    internal ShCurlImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
