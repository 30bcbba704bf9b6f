/*
 * Declares a typed property store for a model feature. Values are read by name through getters for
 * specific types and written through set and setIndex overloads for strings, doubles, ints and
 * booleans, in scalar, vector and matrix shape. Every setter returns PhysicsProp, so calls can be
 * chained. Before writing a name, callers can inspect it with hasProperty, properties,
 * getValueType and getAllowedPropertyValues.
 */
namespace VelteLix.PhysicsPkg
{
    public interface PhysicsProp : ModelEntity, PrimitiveModelEntity, ParameterContainer
    {

        string getString(string pname);

        string[] getStringArray(string pname);

        string[][] getDblStringArray(string pname);

        string[][] getStringMatrix(string pname);

        double[] getDoubleArray(string name);

        double[][] getDoubleMatrix(string name);

        PhysicsProp set(string pname, string value);

        PhysicsProp set(string pname, double value);

        PhysicsProp set(string pname, int value);

        PhysicsProp set(string pname, string[] value);

        PhysicsProp set(string pname, double[] value);

        PhysicsProp set(string pname, int[] value);

        PhysicsProp set(string pname, string[][] value);

        PhysicsProp set(string pname, double[][] value);

        PhysicsProp set(string pname, int[][] value);

        /// <summary>
        /// These overloads put the position arguments between the name and the value, while
        /// setIndex puts them after the value, so the two orders must not be mixed up when
        /// switching between the methods.
        /// </summary>
        PhysicsProp set(string pname, int pos, string value);

        PhysicsProp set(string pname, int pos, double value);

        PhysicsProp set(string pname, int pos, int value);

        PhysicsProp set(string pname, int pos, string[] value);

        PhysicsProp set(string pname, int pos, double[] value);

        PhysicsProp set(string pname, int pos, int[] value);

        /// <summary>
        /// Two positions address a single matrix cell, while the one-position forms also accept a
        /// whole array value at that position.
        /// </summary>
        PhysicsProp set(string pname, int pos1, int pos2, string value);

        PhysicsProp set(string pname, int pos1, int pos2, double value);

        PhysicsProp set(string pname, int pos1, int pos2, int value);

        PhysicsProp setIndex(string name, string value, int index);

        PhysicsProp setIndex(string name, string value, int firstIndex, int secondIndex);

        PhysicsProp setIndex(string name, string[] value, int index);

        PhysicsProp setIndex(string name, double value, int index);

        PhysicsProp setIndex(string name, double value, int firstIndex, int secondIndex);

        PhysicsProp setIndex(string name, double[] value, int index);

        PhysicsProp setIndex(string name, int value, int index);

        PhysicsProp setIndex(string name, int value, int firstIndex, int secondIndex);

        PhysicsProp setIndex(string name, int[] value, int index);

        string getValueType(string name);

        bool hasProperty(string name);

        string[] properties();

        string[] getAllowedPropertyValues(string name);

        PhysicsProp set(string name, bool value);

        PhysicsProp setIndex(string name, bool value, int index);

        bool getBoolean(string name);
    }
}
