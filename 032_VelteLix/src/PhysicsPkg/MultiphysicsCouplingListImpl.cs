/*
 * Creates and reorders couplings by passing tagged arguments to APIEngine.RunMethod, while other
 * list members come from ModelEntityListImpl. The two create overloads differ only in whether an
 * INT-tagged dim pair follows tag, feature and geom.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class MultiphysicsCouplingListImpl : ModelEntityListImpl<VelteLix.PhysicsPkg.MultiphysicsCoupling>, VelteLix.PhysicsPkg.MultiphysicsCouplingList
  {
    internal MultiphysicsCouplingListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    /// <summary>
    /// For example, create("c1", "f", "g", 2) sends { STRING, "c1", STRING, "f", STRING, "g", INT,
    /// 2 } and casts the reply to MultiphysicsCoupling.
    /// </summary>
    public VelteLix.PhysicsPkg.MultiphysicsCoupling create(string tag, string feature, string geom, int dim)
    {
      return (VelteLix.PhysicsPkg.MultiphysicsCoupling)APIEngine.RunMethod(this, "create", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag,
        PrimitiveDataTypeSerializer.STRING,
        feature,
        PrimitiveDataTypeSerializer.STRING,
        geom,
        PrimitiveDataTypeSerializer.INT,
        dim
      });
    }


    public VelteLix.PhysicsPkg.MultiphysicsCoupling create(string tag, string feature, string geom)
    {
      return (VelteLix.PhysicsPkg.MultiphysicsCoupling)APIEngine.RunMethod(this, "create", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag,
        PrimitiveDataTypeSerializer.STRING,
        feature,
        PrimitiveDataTypeSerializer.STRING,
        geom
      });
    }


    /// <summary>
    /// The tag goes before newPosition. Whatever RunMethod returns is discarded, so this call
    /// reports no outcome to the caller.
    /// </summary>
    public void move(string tag, int newPosition)
    {
      APIEngine.RunMethod(this, "move", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag,
        PrimitiveDataTypeSerializer.INT,
        newPosition
      });
    }
    #endregion

  }


}
