/*
 * List of physics fields; its members come from ModelEntityListImpl, and the constructor only
 * forwards both identifiers.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsFieldListImpl : ModelEntityListImpl<VelteLix.PhysicsPkg.PhysicsField>, VelteLix.PhysicsPkg.PhysicsFieldList
  {
    internal PhysicsFieldListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
