using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class MultiphysicsCouplingListImpl : ModelEntityListImpl<VelteLix.PhysicsPkg.MultiphysicsCoupling>, VelteLix.PhysicsPkg.MultiphysicsCouplingList
  {
    internal MultiphysicsCouplingListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    public VelteLix.PhysicsPkg.MultiphysicsCoupling create(string tag, string feature, string geom, int dim)
    {
      return (VelteLix.PhysicsPkg.MultiphysicsCoupling)APIEngine.RunMethod(this, "create", new object[] {
        0,
        tag,
        0,
        feature,
        0,
        geom,
        5,
        dim
      });
    }


    public VelteLix.PhysicsPkg.MultiphysicsCoupling create(string tag, string feature, string geom)
    {
      return (VelteLix.PhysicsPkg.MultiphysicsCoupling)APIEngine.RunMethod(this, "create", new object[] {
        0,
        tag,
        0,
        feature,
        0,
        geom
      });
    }


    public void move(string tag, int newPosition)
    {
      APIEngine.RunMethod(this, "move", new object[] {
        0,
        tag,
        5,
        newPosition
      });
    }
    #endregion

  }


}
