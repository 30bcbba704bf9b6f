/*
 * List of physics properties; its members come from ModelEntityListImpl, and the constructor only
 * forwards both identifiers.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsPropListImpl : ModelEntityListImpl<VelteLix.PhysicsPkg.PhysicsProp>, VelteLix.PhysicsPkg.PhysicsPropList
  {
    internal PhysicsPropListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
  }


}
