/*
 * Reads and writes named properties of an entity kept by the engine. Every method calls
 * APIEngine.RunMethod with this object, an operation name and a run of serializer-tag and value
 * pairs, then casts what comes back. Many overloads share one operation name, so the tags sent are
 * what set their requests apart, and the C# overload chosen at compile time decides those tags.
 * Setters cast the reply to ParameterEntity.
 */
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

        /// <summary>
        /// A reply of another type throws InvalidCastException, while a null reply passes through
        /// as null.
        /// </summary>
        public string getString(String name)
        {
            return (string)APIEngine.RunMethod(this, "getString", PrimitiveDataTypeSerializer.STRING, name);
        }

        public String[] getStringArray(String name)
        {
            return (String[])APIEngine.RunMethod(this, "getStringArray", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// Returns the same jagged type as getStringMatrix but sends a different operation name to
        /// the engine.
        /// </summary>
        public String[][] getDblStringArray(String name)
        {
            return (String[][])APIEngine.RunMethod(this, "getDblStringArray", PrimitiveDataTypeSerializer.STRING, name);
        }

        public String[][] getStringMatrix(String name)
        {
            return (String[][])APIEngine.RunMethod(this, "getStringMatrix", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// A reply that is not a double[] fails the cast with InvalidCastException; no element
        /// conversion is made.
        /// </summary>
        public double[] getDoubleArray(String name)
        {
            return (double[])APIEngine.RunMethod(this, "getDoubleArray", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// Jagged, not rectangular: the reply must be a double[][], so a double[,] would fail the
        /// cast.
        /// </summary>
        public double[][] getDoubleMatrix(String name)
        {
            return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// Sends the name and value both tagged STRING; the overloads below differ in the second
        /// tag, such as DOUBLE, INT or STRINGARRAY.
        /// </summary>
        public ParameterEntity set(String name, String value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value);
        }

        /// <summary>
        /// A call such as set("x", 2) binds to the int overload, not this one, so the value goes
        /// out tagged INT; pass 2.0 to send DOUBLE.
        /// </summary>
        public ParameterEntity set(String name, double value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value);
        }

        public ParameterEntity set(String name, int value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value);
        }

        /// <summary>
        /// Overload choice needs the static type: set("x", null) matches several reference-type
        /// overloads and will not compile without a cast.
        /// </summary>
        public ParameterEntity set(String name, String[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGARRAY, value);
        }

        public ParameterEntity set(String name, double[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEARRAY, value);
        }

        public ParameterEntity set(String name, int[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTARRAY, value);
        }

        /// <summary>
        /// Jagged arrays go out tagged as matrices (STRINGMATRIX, DOUBLEMATRIX, INTMATRIX), not as
        /// arrays of arrays.
        /// </summary>
        public ParameterEntity set(String name, String[][] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGMATRIX, value);
        }

        public ParameterEntity set(String name, double[][] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEMATRIX, value);
        }

        public ParameterEntity set(String name, int[][] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTMATRIX, value);
        }

        /// <summary>
        /// Positional form: the name, then an INT position, then the value. For example, set("t",
        /// 3, "a") sends STRING "t", INT 3 and STRING "a" in that order.
        /// </summary>
        public ParameterEntity set(String name, int pos, String value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.STRING, value);
        }

        public ParameterEntity set(String name, int pos, double value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.DOUBLE, value);
        }

        /// <summary>
        /// Both ints go out tagged INT, giving the same tag list as setIndex(name, int, int). Only
        /// the operation name and the meaning of each slot differ, and here the position comes
        /// first.
        /// </summary>
        public ParameterEntity set(String name, int pos, int value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.INT, value);
        }

        /// <summary>
        /// Pairs one position with a whole array value, tagged INT and then STRINGARRAY.
        /// </summary>
        public ParameterEntity set(String name, int pos, String[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.STRINGARRAY, value);
        }

        public ParameterEntity set(String name, int pos, double[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.DOUBLEARRAY, value);
        }

        public ParameterEntity set(String name, int pos, int[] value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.INTARRAY, value);
        }

        /// <summary>
        /// Two-position form: pos1 and then pos2, each tagged INT, come before the value. For
        /// example, set("m", 1, 2, 5.0) sends STRING "m", INT 1, INT 2 and DOUBLE 5.0.
        /// </summary>
        public ParameterEntity set(String name, int pos1, int pos2, String value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos1, PrimitiveDataTypeSerializer.INT, pos2, PrimitiveDataTypeSerializer.STRING, value);
        }

        public ParameterEntity set(String name, int pos1, int pos2, double value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos1, PrimitiveDataTypeSerializer.INT, pos2, PrimitiveDataTypeSerializer.DOUBLE, value);
        }

        /// <summary>
        /// With an int value all three trailing arguments are tagged INT, so only their order tells
        /// the positions from the value.
        /// </summary>
        public ParameterEntity set(String name, int pos1, int pos2, int value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, pos1, PrimitiveDataTypeSerializer.INT, pos2, PrimitiveDataTypeSerializer.INT, value);
        }

        /// <summary>
        /// Unlike set, setIndex puts the value before the index. setIndex("t", "a", 3) sends STRING
        /// "t", STRING "a", INT 3, whereas set("t", 3, "a") sends the INT first.
        /// </summary>
        public ParameterEntity setIndex(String name, String value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value, PrimitiveDataTypeSerializer.INT, index);
        }

        /// <summary>
        /// firstIndex and then secondIndex follow the value, in the same order as set's pos1 and
        /// pos2 but placed after the value instead of before it.
        /// </summary>
        public ParameterEntity setIndex(String name, String value, int firstIndex, int secondIndex)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex);
        }

        public ParameterEntity setIndex(String name, String[] value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGARRAY, value, PrimitiveDataTypeSerializer.INT, index);
        }

        /// <summary>
        /// setIndex("x", 2, 0) binds to the int-value overload, so write 2.0 to send DOUBLE.
        /// </summary>
        public ParameterEntity setIndex(String name, double value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value, PrimitiveDataTypeSerializer.INT, index);
        }

        public ParameterEntity setIndex(String name, double value, int firstIndex, int secondIndex)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex);
        }

        public ParameterEntity setIndex(String name, double[] value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEARRAY, value, PrimitiveDataTypeSerializer.INT, index);
        }

        /// <summary>
        /// The value and index are both INT here; swapping the arguments still compiles but sends a
        /// different request, so keep the value first.
        /// </summary>
        public ParameterEntity setIndex(String name, int value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value, PrimitiveDataTypeSerializer.INT, index);
        }

        public ParameterEntity setIndex(String name, int value, int firstIndex, int secondIndex)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex);
        }

        public ParameterEntity setIndex(String name, int[] value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTARRAY, value, PrimitiveDataTypeSerializer.INT, index);
        }

        public String getValueType(String name)
        {
            return (String)APIEngine.RunMethod(this, "getValueType", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// The reply is unboxed to bool, so a null reply throws NullReferenceException and a
        /// non-bool reply throws InvalidCastException, instead of yielding false.
        /// </summary>
        public bool hasProperty(String name)
        {
            return (bool)APIEngine.RunMethod(this, "hasProperty", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// Sends no arguments; the array is taken straight from the engine reply on each call, with
        /// nothing kept locally.
        /// </summary>
        public String[] properties()
        {
            return (String[])APIEngine.RunMethod(this, "properties");
        }

        public String[] getAllowedPropertyValues(String name)
        {
            return (String[])APIEngine.RunMethod(this, "getAllowedPropertyValues", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// A bool argument binds only here, as C# has no implicit conversion from bool to int,
        /// double or string; the value goes out tagged BOOLEAN.
        /// </summary>
        public ParameterEntity set(String name, bool value)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "set", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value);
        }

        /// <summary>
        /// Keeps the value-then-index order of the other setIndex overloads, with the value tagged
        /// BOOLEAN.
        /// </summary>
        public ParameterEntity setIndex(String name, bool value, int index)
        {
            return (ParameterEntity)APIEngine.RunMethod(this, "setIndex", PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value, PrimitiveDataTypeSerializer.INT, index);
        }

        /// <summary>
        /// Unboxed like hasProperty, so a null reply throws rather than giving false.
        /// </summary>
        public bool getBoolean(String name)
        {
            return (bool)APIEngine.RunMethod(this, "getBoolean", PrimitiveDataTypeSerializer.STRING, name);
        }

        /// <summary>
        /// Calls the separate hasParam operation rather than hasProperty; the same unboxing rule
        /// applies.
        /// </summary>
        public bool hasParam(String pname)
        {
            return (bool)APIEngine.RunMethod(this, "hasParam", PrimitiveDataTypeSerializer.STRING, pname);
        }

        /// <summary>
        /// Sends no arguments, and the reply array is handed back as it is, so changes made to it
        /// are not sent to the engine.
        /// </summary>
        public String[] param()
        {
            return (String[])APIEngine.RunMethod(this, "param");
        }
    }
}
