/*
 * Reaches a coupling's feature-information entries through APIEngine.RunMethod, either the whole
 * list or one entry picked by tag.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class MultiphysicsCouplingImpl : ParameterEntityImpl, VelteLix.PhysicsPkg.MultiphysicsCoupling
  {
    internal MultiphysicsCouplingImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    public VelteLix.PhysicsPkg.FeatureInfoList featureInfo()
    {
      return (VelteLix.PhysicsPkg.FeatureInfoList)APIEngine.RunMethod(this, "featureInfo");
    }


    /// <summary>
    /// The tag is sent as one STRING pair, and the reply is cast to FeatureInfo, a single entry
    /// rather than a list.
    /// </summary>
    public VelteLix.PhysicsPkg.FeatureInfo featureInfo(string tag)
    {
      return (VelteLix.PhysicsPkg.FeatureInfo)APIEngine.RunMethod(this, "featureInfo", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        tag
      });
    }
    #endregion

  }


}
