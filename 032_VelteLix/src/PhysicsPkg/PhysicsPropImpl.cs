/*
 * Reads and writes named property values by forwarding every call to APIEngine.RunMethod with the
 * method name and an object array of type-tag and value pairs. The many set and setIndex overloads
 * give each C# argument type its own PrimitiveDataTypeSerializer tag, from STRING through
 * INTMATRIX and BOOLEAN. Compile-time overload resolution picks the tag; no runtime check here
 * does. Getters cast the reply to the requested shape, so asking for the wrong shape fails at the
 * cast. Writers return the result typed as PhysicsProp so calls can be chained.
 */
using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsPropImpl : ModelEntityImpl, VelteLix.PhysicsPkg.PhysicsProp
  {
    internal PhysicsPropImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    /// <summary>
    /// Each getter sends only the name as a STRING pair. Which getter is called alone decides the
    /// cast applied to the reply.
    /// </summary>
    public string getString(string pname)
    {
      return (string)APIEngine.RunMethod(this, "getString", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname
      });
    }


    public string[] getStringArray(string pname)
    {
      return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname
      });
    }


    /// <summary>
    /// getDblStringArray and getStringMatrix send the same layout and both cast to string[][]; they
    /// differ only in the method name passed on.
    /// </summary>
    public string[][] getDblStringArray(string pname)
    {
      return (string[][])APIEngine.RunMethod(this, "getDblStringArray", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname
      });
    }


    public string[][] getStringMatrix(string pname)
    {
      return (string[][])APIEngine.RunMethod(this, "getStringMatrix", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname
      });
    }


    /// <summary>
    /// A null reply casts to a null double[] without error, unlike the bool readers below, which
    /// throw when unboxing null.
    /// </summary>
    public double[] getDoubleArray(string name)
    {
      return (double[])APIEngine.RunMethod(this, "getDoubleArray", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    /// <summary>
    /// The cast is to a jagged double[][], so a reply held as a rectangular double[,] would fail
    /// it.
    /// </summary>
    public double[][] getDoubleMatrix(string name)
    {
      return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    /// <summary>
    /// A string value is tagged STRING even when it holds digits such as "3", so no numeric tag is
    /// applied.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, string value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.STRING,
        value
      });
    }


    /// <summary>
    /// The tag follows from overload choice. set(p, 3.0) lands here with DOUBLE, and so does a
    /// long, which has no implicit conversion to int. set(p, 3) binds to the int overload and sends
    /// INT instead.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, double value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.DOUBLE,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        value
      });
    }


    /// <summary>
    /// The array reference is placed straight into the object array under STRINGARRAY; this method
    /// makes no copy.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, string[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.STRINGARRAY,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, double[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.DOUBLEARRAY,
        value
      });
    }


    /// <summary>
    /// int[] has its own INTARRAY tag. C# has no implicit conversion from int[] to double[], so an
    /// int array always lands here.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INTARRAY,
        value
      });
    }


    /// <summary>
    /// The matrix forms take jagged arrays under a MATRIX tag. A plain string[] binds to the
    /// STRINGARRAY overload instead.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, string[][] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.STRINGMATRIX,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, double[][] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.DOUBLEMATRIX,
        value
      });
    }


    /// <summary>
    /// A bare null literal is ambiguous among the reference-type overloads and does not compile, so
    /// a caller must cast null to the intended type to pick a tag.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int[][] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INTMATRIX,
        value
      });
    }


    /// <summary>
    /// The positional forms put pos between name and value: set("p", 2, "x") sends { STRING, "p",
    /// INT, 2, STRING, "x" }.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, string value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos,
        PrimitiveDataTypeSerializer.STRING,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, double value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos,
        PrimitiveDataTypeSerializer.DOUBLE,
        value
      });
    }


    /// <summary>
    /// Here pos and value are both tagged INT, so only their order tells them apart, and swapping
    /// the arguments still compiles.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, int value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos,
        PrimitiveDataTypeSerializer.INT,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, string[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos,
        PrimitiveDataTypeSerializer.STRINGARRAY,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, double[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos,
        PrimitiveDataTypeSerializer.DOUBLEARRAY,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, int[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos,
        PrimitiveDataTypeSerializer.INTARRAY,
        value
      });
    }


    /// <summary>
    /// Two positions come before the value: set("p", 1, 2, 0.5) sends { STRING, "p", INT, 1, INT,
    /// 2, DOUBLE, 0.5 }.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos1, int pos2, string value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos1,
        PrimitiveDataTypeSerializer.INT,
        pos2,
        PrimitiveDataTypeSerializer.STRING,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos1, int pos2, double value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos1,
        PrimitiveDataTypeSerializer.INT,
        pos2,
        PrimitiveDataTypeSerializer.DOUBLE,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos1, int pos2, int value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname,
        PrimitiveDataTypeSerializer.INT,
        pos1,
        PrimitiveDataTypeSerializer.INT,
        pos2,
        PrimitiveDataTypeSerializer.INT,
        value
      });
    }


    /// <summary>
    /// setIndex reverses the set layout and puts the value before the index. setIndex("p", "x", 2)
    /// sends { STRING, "p", STRING, "x", INT, 2 }, while set("p", 2, "x") sends the INT pair first
    /// under a different method name.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, string value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.STRING,
        value,
        PrimitiveDataTypeSerializer.INT,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, string value, int firstIndex, int secondIndex)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.STRING,
        value,
        PrimitiveDataTypeSerializer.INT,
        firstIndex,
        PrimitiveDataTypeSerializer.INT,
        secondIndex
      });
    }


    /// <summary>
    /// The array value is tagged STRINGARRAY and followed by a single INT index.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, string[] value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.STRINGARRAY,
        value,
        PrimitiveDataTypeSerializer.INT,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, double value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.DOUBLE,
        value,
        PrimitiveDataTypeSerializer.INT,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, double value, int firstIndex, int secondIndex)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.DOUBLE,
        value,
        PrimitiveDataTypeSerializer.INT,
        firstIndex,
        PrimitiveDataTypeSerializer.INT,
        secondIndex
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, double[] value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.DOUBLEARRAY,
        value,
        PrimitiveDataTypeSerializer.INT,
        index
      });
    }


    /// <summary>
    /// setIndex(p, 3, 1) binds here and sends INT then INT, whereas setIndex(p, 3.0, 1) goes to the
    /// double overload, so the type of the literal picks the tag.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, int value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.INT,
        value,
        PrimitiveDataTypeSerializer.INT,
        index
      });
    }


    /// <summary>
    /// All three numbers are ints, so value, firstIndex and secondIndex are told apart only by
    /// their place in the array.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, int value, int firstIndex, int secondIndex)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.INT,
        value,
        PrimitiveDataTypeSerializer.INT,
        firstIndex,
        PrimitiveDataTypeSerializer.INT,
        secondIndex
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, int[] value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.INTARRAY,
        value,
        PrimitiveDataTypeSerializer.INT,
        index
      });
    }


    /// <summary>
    /// Returns the engine's string unchanged; it is not mapped to any PrimitiveDataTypeSerializer
    /// tag here.
    /// </summary>
    public string getValueType(string name)
    {
      return (string)APIEngine.RunMethod(this, "getValueType", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    /// <summary>
    /// Unboxes the reply to bool, so a null reply throws NullReferenceException.
    /// </summary>
    public bool hasProperty(string name)
    {
      return (bool)APIEngine.RunMethod(this, "hasProperty", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    /// <summary>
    /// Calls RunMethod with no argument array and casts the names to string[].
    /// </summary>
    public string[] properties()
    {
      return (string[])APIEngine.RunMethod(this, "properties");
    }


    public string[] getAllowedPropertyValues(string name)
    {
      return (string[])APIEngine.RunMethod(this, "getAllowedPropertyValues", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    /// <summary>
    /// A bool argument binds here with BOOLEAN. bool has no implicit conversion to int or double,
    /// so it cannot reach the numeric overloads.
    /// </summary>
    public VelteLix.PhysicsPkg.PhysicsProp set(string name, bool value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.BOOLEAN,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, bool value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name,
        PrimitiveDataTypeSerializer.BOOLEAN,
        value,
        PrimitiveDataTypeSerializer.INT,
        index
      });
    }


    /// <summary>
    /// Like hasProperty and hasParam, this unboxes the reply to bool, so a null reply throws rather
    /// than reading as false.
    /// </summary>
    public bool getBoolean(string name)
    {
      return (bool)APIEngine.RunMethod(this, "getBoolean", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        name
      });
    }


    /// <summary>
    /// Sent under its own method name, hasParam is a separate call from hasProperty, and nothing in
    /// this class maps one to the other.
    /// </summary>
    public bool hasParam(string pname)
    {
      return (bool)APIEngine.RunMethod(this, "hasParam", new object[] {
        PrimitiveDataTypeSerializer.STRING,
        pname
      });
    }


    public string[] param()
    {
      return (string[])APIEngine.RunMethod(this, "param");
    }
    #endregion

  }


}
