/*
 * List of feature-information entities; all its members come from GenericModelEntityListImpl, and
 * the constructor only forwards both identifiers.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class FeatureInfoListImpl : GenericModelEntityListImpl<VelteLix.PhysicsPkg.FeatureInfo>, VelteLix.PhysicsPkg.FeatureInfoList
  {
    internal FeatureInfoListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
