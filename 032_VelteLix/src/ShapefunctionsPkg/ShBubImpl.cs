using VelteLix.Engine;
using com.rennetor.model;
using com.rennetor.model.util;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShBubImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShBub
  {
    internal ShBubImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
