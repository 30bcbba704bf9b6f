using VelteLix.Engine;
using com.rennetor.model;
using com.rennetor.model.util;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShBarImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShBar
  {
    internal ShBarImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
