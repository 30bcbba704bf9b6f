/*
 * Wraps one physics feature that can hold child features of its own. Each method forwards to
 * APIEngine.RunMethod with its name and tagged arguments, then casts the reply. feature() and
 * featureInfo() return whole lists, their tag overloads return one entry, and create adds a child
 * under this feature. Nothing is kept in fields, so each call asks the engine again.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsFeatureImpl : ParameterEntityImpl, VelteLix.PhysicsPkg.PhysicsFeature
  {
    internal PhysicsFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    /// <summary>
    /// No field holds the list, so every call goes back through RunMethod rather than reusing an
    /// earlier result.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsFeatureList feature()
    {
      return (VelteLix.PhysicsPkg.PhysicsFeatureList)APIEngine.RunMethod(this, "feature");
    }


    public VelteLix.PhysicsPkg.PhysicsFeature feature(string tag)
    {
      return (VelteLix.PhysicsPkg.PhysicsFeature)APIEngine.RunMethod(this, "feature", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag
      });
    }


    public string getType()
    {
      return (string)APIEngine.RunMethod(this, "getType");
    }


    public VelteLix.PhysicsPkg.FeatureInfoList featureInfo()
    {
      return (VelteLix.PhysicsPkg.FeatureInfoList)APIEngine.RunMethod(this, "featureInfo");
    }


    public VelteLix.PhysicsPkg.FeatureInfo featureInfo(string tag)
    {
      return (VelteLix.PhysicsPkg.FeatureInfo)APIEngine.RunMethod(this, "featureInfo", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag
      });
    }


    public VelteLix.XDLocalSelection selection()
    {
      return (VelteLix.XDLocalSelection)APIEngine.RunMethod(this, "selection");
    }


    public VelteLix.PhysicsPkg.PhysicsFeature create(string tag, string feature)
    {
      return (VelteLix.PhysicsPkg.PhysicsFeature)APIEngine.RunMethod(this, "create", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag,
        PrimitiveDataTypeSerializer.STRING,
        feature
      });
    }


    /// <summary>
    /// This adds an INT-tagged dim pair after feature. Passing 0 still sends the pair; it does not
    /// fall back to the two-argument form.
    /// </summary>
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
    #endregion

  }


}
