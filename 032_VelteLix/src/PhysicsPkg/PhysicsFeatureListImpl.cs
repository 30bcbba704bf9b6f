/*
 * Creates and reorders physics features through APIEngine.RunMethod. The create signatures match
 * those on PhysicsFeatureImpl and PhysicsImpl, so the tagged arguments are the same whichever
 * object creates the feature.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsFeatureListImpl : ModelEntityListImpl<VelteLix.PhysicsPkg.PhysicsFeature>, VelteLix.PhysicsPkg.PhysicsFeatureList
  {
    internal PhysicsFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    public VelteLix.PhysicsPkg.PhysicsFeature create(string tag, string feature)
    {
      return (VelteLix.PhysicsPkg.PhysicsFeature)APIEngine.RunMethod(this, "create", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag,
        PrimitiveDataTypeSerializer.STRING,
        feature
      });
    }


    public VelteLix.PhysicsPkg.PhysicsFeature create(string tag, string feature, int dim)
    {
      return (VelteLix.PhysicsPkg.PhysicsFeature)APIEngine.RunMethod(this, "create", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag,
        PrimitiveDataTypeSerializer.STRING,
        feature,
        PrimitiveDataTypeSerializer.INT,
        dim
      });
    }


    /// <summary>
    /// Sends the tag as STRING and then newPosition as INT. Nothing is returned, so this method
    /// reports no outcome.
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
