using VelteLix.Engine;


namespace VelteLix.PhysicsPkg
{
  public class PhysicsPropImpl : ModelEntityImpl, VelteLix.PhysicsPkg.PhysicsProp
  {
    internal PhysicsPropImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
    {
    }
    #region Public methods
    public string getString(string pname)
    {
      return (string)APIEngine.RunMethod(this, "getString", new object[] {
        0,
        pname
      });
    }


    public string[] getStringArray(string pname)
    {
      return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {
        0,
        pname
      });
    }


    public string[][] getDblStringArray(string pname)
    {
      return (string[][])APIEngine.RunMethod(this, "getDblStringArray", new object[] {
        0,
        pname
      });
    }


    public string[][] getStringMatrix(string pname)
    {
      return (string[][])APIEngine.RunMethod(this, "getStringMatrix", new object[] {
        0,
        pname
      });
    }


    public double[] getDoubleArray(string name)
    {
      return (double[])APIEngine.RunMethod(this, "getDoubleArray", new object[] {
        0,
        name
      });
    }


    public double[][] getDoubleMatrix(string name)
    {
      return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", new object[] {
        0,
        name
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, string value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        0,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, double value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        12,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, string[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        1,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, double[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        13,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        6,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, string[][] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        2,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, double[][] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        14,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int[][] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        7,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, string value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos,
        0,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, double value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos,
        12,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, int value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos,
        5,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, string[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos,
        1,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, double[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos,
        13,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos, int[] value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos,
        6,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos1, int pos2, string value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos1,
        5,
        pos2,
        0,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos1, int pos2, double value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos1,
        5,
        pos2,
        12,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string pname, int pos1, int pos2, int value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        pname,
        5,
        pos1,
        5,
        pos2,
        5,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, string value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        0,
        value,
        5,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, string value, int firstIndex, int secondIndex)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        0,
        value,
        5,
        firstIndex,
        5,
        secondIndex
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, string[] value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        1,
        value,
        5,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, double value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        12,
        value,
        5,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, double value, int firstIndex, int secondIndex)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        12,
        value,
        5,
        firstIndex,
        5,
        secondIndex
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, double[] value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        13,
        value,
        5,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, int value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        5,
        value,
        5,
        index
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, int value, int firstIndex, int secondIndex)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        5,
        value,
        5,
        firstIndex,
        5,
        secondIndex
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, int[] value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        6,
        value,
        5,
        index
      });
    }


    public string getValueType(string name)
    {
      return (string)APIEngine.RunMethod(this, "getValueType", new object[] {
        0,
        name
      });
    }


    public bool hasProperty(string name)
    {
      return (bool)APIEngine.RunMethod(this, "hasProperty", new object[] {
        0,
        name
      });
    }


    public string[] properties()
    {
      return (string[])APIEngine.RunMethod(this, "properties");
    }


    public string[] getAllowedPropertyValues(string name)
    {
      return (string[])APIEngine.RunMethod(this, "getAllowedPropertyValues", new object[] {
        0,
        name
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp set(string name, bool value)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "set", new object[] {
        0,
        name,
        3,
        value
      });
    }


    public VelteLix.PhysicsPkg.PhysicsProp setIndex(string name, bool value, int index)
    {
      return (VelteLix.PhysicsPkg.PhysicsProp)APIEngine.RunMethod(this, "setIndex", new object[] {
        0,
        name,
        3,
        value,
        5,
        index
      });
    }


    public bool getBoolean(string name)
    {
      return (bool)APIEngine.RunMethod(this, "getBoolean", new object[] {
        0,
        name
      });
    }


    public bool hasParam(string pname)
    {
      return (bool)APIEngine.RunMethod(this, "hasParam", new object[] {
        0,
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
