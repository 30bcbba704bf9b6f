/*
 * Wraps a physics entity: it reads the entity's geometry and type and hands out its properties,
 * features, fields, feature information and diagram. Each is fetched through APIEngine.RunMethod
 * and cast to the matching wrapper type. Accessors come in pairs: the argument-free form returns
 * the whole list and the STRING-tagged form returns one member. create adds features at this level
 * with the same argument layout as the feature lists, and selection members come from
 * SelectionEntityImpl.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsImpl : SelectionEntityImpl, VelteLix.PhysicsPkg.Physics
  {
    internal PhysicsImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    public string geom()
    {
      return (string)APIEngine.RunMethod(this, "geom");
    }


    public VelteLix.PhysicsPkg.PhysicsPropList prop()
    {
      return (VelteLix.PhysicsPkg.PhysicsPropList)APIEngine.RunMethod(this, "prop");
    }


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


    /// <summary>
    /// Inside this body, the parameter named field shadows the method name. It is sent as one
    /// STRING pair and yields a single PhysicsField, whereas field() below returns the list.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsField field(string field)
    {
      return (VelteLix.PhysicsPkg.PhysicsField)APIEngine.RunMethod(this, "field", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        field
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp prop(string propname)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "prop", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        propname
      });
    }


    public VelteLix.PhysicsPkg.PhysicsFieldList field()
    {
      return (VelteLix.PhysicsPkg.PhysicsFieldList)APIEngine.RunMethod(this, "field");
    }


    public string getType()
    {
      return (string)APIEngine.RunMethod(this, "getType");
    }


    public VelteLix.Diagram diagram()
    {
      return (VelteLix.Diagram)APIEngine.RunMethod(this, "diagram");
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


    /// <summary>
    /// For example, create("f1", "T") sends { STRING, "f1", STRING, "T" }. The three-argument form
    /// appends INT and dim after these.
    /// </summary>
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
    #endregion

  }


}
