/*
 * Every public method forwards to APIEngine.RunMethod, passing this object, the method name as a
 * string and an object array in which each argument follows a PrimitiveDataTypeSerializer tag
 * naming its type. The reply comes back as object and is cast to the declared return type, so a
 * reply of another shape fails at the cast. The only state is the pair of identifiers handed to
 * ModelEntityImpl.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class FeatureInfoImpl : ModelEntityImpl, VelteLix.PhysicsPkg.FeatureInfo
  {
    internal FeatureInfoImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    public string[][] getInfoTable(string id)
    {
      return (string[][])APIEngine.RunMethod(this, "getInfoTable", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        id
      });
    }


    /// <summary>
    /// A call with only an id binds to the one-argument overload, because C# prefers the normal
    /// form over the params expansion. When options are given, they are sent as one STRINGARRAY
    /// pair, and an explicit null is passed through as null.
    /// </summary>
    public string[][] getInfoTable(string id, params string[] options)
    {
      return (string[][])APIEngine.RunMethod(this, "getInfoTable", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        id,
        PrimitiveDataTypeSerializer.STRINGARRAY,
        options
      });
    }


    public VelteLix.PhysicsPkg.FeatureInfo set(string name, string[] expr)
    {
      return (VelteLix.PhysicsPkg.FeatureInfo)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.STRINGARRAY,
        expr
      });
    }


    /// <summary>
    /// sdim sits between name and expr, so the tags go STRING, INT, STRINGARRAY. The two-argument
    /// overload leaves the INT pair out entirely rather than sending a default.
    /// </summary>
    public VelteLix.PhysicsPkg.FeatureInfo set(string name, int sdim, string[] expr)
    {
      return (VelteLix.PhysicsPkg.FeatureInfo)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.INT,
        sdim,
        PrimitiveDataTypeSerializer.STRINGARRAY,
        expr
      });
    }


    public string[] getStringArray(string name)
    {
      return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    public string[] getStringArray(string name, int sdim)
    {
      return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.INT,
        sdim
      });
    }


    /// <summary>
    /// The reply is unboxed to bool, so a null reply throws NullReferenceException instead of
    /// reading as false.
    /// </summary>
    public bool isLocked(string name)
    {
      return (bool)APIEngine.RunMethod(this, "isLocked", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    public string removeLock(string name)
    {
      return (string)APIEngine.RunMethod(this, "removeLock", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    /// <summary>
    /// Unlike the other methods here, this passes no argument array at all.
    /// </summary>
    public VelteLix.PhysicsPkg.FeatureInfo clearLocks()
    {
      return (VelteLix.PhysicsPkg.FeatureInfo)APIEngine.RunMethod(this, "clearLocks");
    }
    #endregion

  }


}
