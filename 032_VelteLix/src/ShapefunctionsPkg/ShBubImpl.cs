/*
 * Adds no members; the constructor forwards both identifiers unchanged to ShapeFeatureImpl.
 */
using VelteLix.Engine;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShBubImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShBub
  {
    internal ShBubImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
