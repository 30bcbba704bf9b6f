/*
 * Reads and sets a physics field's name and component names through APIEngine.RunMethod. The
 * argument-free overloads read values. The others send tagged values and return the result typed
 * as PhysicsField, so further calls can follow on it.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsFieldImpl : ModelEntityImpl, VelteLix.PhysicsPkg.PhysicsField
  {
    internal PhysicsFieldImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    public VelteLix.PhysicsPkg.PhysicsField component(string[] names)
    {
      return (VelteLix.PhysicsPkg.PhysicsField)APIEngine.RunMethod(this, "component", new object[] {
        PrimitiveDataTypeSerializer.STRINGARRAY,
        names
      });
    }


    /// <summary>
    /// pos is sent first as INT and name second as STRING, so a single position can be given
    /// without sending the full array that component(string[]) takes.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsField component(int pos, string name)
    {
      return (VelteLix.PhysicsPkg.PhysicsField)APIEngine.RunMethod(this, "component", new object[] {
        PrimitiveDataTypeSerializer.INT,
        pos,
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    public string[] component()
    {
      return (string[])APIEngine.RunMethod(this, "component");
    }


    public string field()
    {
      return (string)APIEngine.RunMethod(this, "field");
    }


    public VelteLix.PhysicsPkg.PhysicsField field(string name)
    {
      return (VelteLix.PhysicsPkg.PhysicsField)APIEngine.RunMethod(this, "field", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }
    #endregion

  }


}
