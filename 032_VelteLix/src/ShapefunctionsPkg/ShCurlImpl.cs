using VelteLix.Engine;
using com.rennetor.model;
using com.rennetor.model.util;


namespace VelteLix.ShapefunctionsPkg
{
  public class ShCurlImpl : ShapeFeatureImpl, VelteLix.ShapefunctionsPkg.ShCurl
  {
    internal ShCurlImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
