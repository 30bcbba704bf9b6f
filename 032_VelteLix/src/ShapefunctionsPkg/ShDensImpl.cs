using VelteLix.Engine;
using com.rennetor.model;
using com.rennetor.model.util;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShDensImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShDens
  {
    internal ShDensImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
