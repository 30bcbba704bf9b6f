using VelteLix.Engine;
using com.rennetor.model;
using com.rennetor.model.util;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsFieldListImpl : ModelEntityListImpl<VelteLix.PhysicsPkg.PhysicsField>, VelteLix.PhysicsPkg.PhysicsFieldList
  {
    internal PhysicsFieldListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
