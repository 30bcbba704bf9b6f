using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class ParameterEntityImpl : SelectionEntityImpl, ParameterEntity
    {
        internal ParameterEntityImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public string getString(String name)
        {
            return (string)APIEngine.RunMethod(this, "getString", 0, name);
        }

        public String[] getStringArray(String name)
        {
            return (String[])APIEngine.RunMethod(this, "getStringArray", 0, name);
        }

        public String[][] getDblStringArray(String name)
        {
            return (String[][])APIEngine.RunMethod(this, "getDblStringArray", 0, name);
        }

        public String[][] getStringMatrix(String name)
        {
            return (String[][])APIEngine.RunMethod(this, "getStringMatrix", 0, name);
        }

        public double[] getDoubleArray(String name)
        {
            return (double[])APIEngine.RunMethod(this, "getDoubleArray", 0, name);
        }

        public double[][] getDoubleMatrix(String name)
        {
            return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", 0, name);
        }

        public ParameterEntity set(String name, String value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 0, value);
        }

        public ParameterEntity set(String name, double value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 12, value);
        }

        public ParameterEntity set(String name, int value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, value);
        }

        public ParameterEntity set(String name, String[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 1, value);
        }

        public ParameterEntity set(String name, double[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 13, value);
        }

        public ParameterEntity set(String name, int[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 6, value);
        }

        public ParameterEntity set(String name, String[][] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 2, value);
        }

        public ParameterEntity set(String name, double[][] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 14, value);
        }

        public ParameterEntity set(String name, int[][] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 7, value);
        }

        public ParameterEntity set(String name, int pos, String value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos, 0, value);
        }

        public ParameterEntity set(String name, int pos, double value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos, 12, value);
        }

        public ParameterEntity set(String name, int pos, int value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos, 5, value);
        }

        public ParameterEntity set(String name, int pos, String[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos, 1, value);
        }

        public ParameterEntity set(String name, int pos, double[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos, 13, value);
        }

        public ParameterEntity set(String name, int pos, int[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos, 6, value);
        }

        public ParameterEntity set(String name, int pos1, int pos2, String value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos1, 5, pos2, 0, value);
        }

        public ParameterEntity set(String name, int pos1, int pos2, double value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos1, 5, pos2, 12, value);
        }

        public ParameterEntity set(String name, int pos1, int pos2, int value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 5, pos1, 5, pos2, 5, value);
        }

        public ParameterEntity setIndex(String name, String value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 0, value, 5, index);
        }

        public ParameterEntity setIndex(String name, String value, int firstIndex, int secondIndex)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 0, value, 5, firstIndex, 5, secondIndex);
        }

        public ParameterEntity setIndex(String name, String[] value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 1, value, 5, index);
        }

        public ParameterEntity setIndex(String name, double value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 12, value, 5, index);
        }

        public ParameterEntity setIndex(String name, double value, int firstIndex, int secondIndex)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 12, value, 5, firstIndex, 5, secondIndex);
        }

        public ParameterEntity setIndex(String name, double[] value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 13, value, 5, index);
        }

        public ParameterEntity setIndex(String name, int value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 5, value, 5, index);
        }

        public ParameterEntity setIndex(String name, int value, int firstIndex, int secondIndex)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 5, value, 5, firstIndex, 5, secondIndex);
        }

        public ParameterEntity setIndex(String name, int[] value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 6, value, 5, index);
        }

        public String getValueType(String name)
        {
            return (String)APIEngine.RunMethod(this, "getValueType", 0, name);
        }

        public bool hasProperty(String name)
        {
            return (bool)APIEngine.RunMethod(this, "hasProperty", 0, name);
        }

        public String[] properties()
        {
            return (String[])APIEngine.RunMethod(this, "properties");
        }

        public String[] getAllowedPropertyValues(String name)
        {
            return (String[])APIEngine.RunMethod(this, "getAllowedPropertyValues", 0, name);
        }

        public ParameterEntity set(String name, bool value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", 0, name, 3, value);
        }

        public ParameterEntity setIndex(String name, bool value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", 0, name, 3, value, 5, index);
        }

        public bool getBoolean(String name)
        {
            return (bool)APIEngine.RunMethod(this, "getBoolean", 0, name);
        }

        public bool hasParam(String pname)
        {
            return (bool)APIEngine.RunMethod(this, "hasParam", 0, pname);
        }

        public String[] param()
        {
            return (String[])APIEngine.RunMethod(this, "param");
        }
    }
}
