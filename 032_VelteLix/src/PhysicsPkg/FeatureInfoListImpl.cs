using VelteLix.Engine;
using com.rennetor.model;
using com.rennetor.model.util;


namespace VelteLix.PhysicsPkg
{
  public class FeatureInfoListImpl : GenericModelEntityListImpl<VelteLix.PhysicsPkg.FeatureInfo>, VelteLix.PhysicsPkg.FeatureInfoList
  {
    internal FeatureInfoListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
