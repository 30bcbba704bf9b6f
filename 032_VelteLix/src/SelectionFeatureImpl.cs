/*
 * Forwards every property and selection operation of a selection feature to the engine through
 * APIEngine.RunMethod, passing the remote method name and an argument array. Each array alternates
 * a PrimitiveDataTypeSerializer tag with the value it describes, in parameter order, so same-named
 * remote methods can be told apart by their tags. The raw reply is cast to the declared return
 * type. A reply of the wrong type throws InvalidCastException, and unboxing a null reply to int,
 * bool or double throws NullReferenceException. Nothing is cached here, so each getter call makes
 * a fresh engine call.
 */
using VelteLix.Engine;
namespace VelteLix
{
	/// <summary>
	/// Where a base class has a same-named member, the new modifier hides it rather than overriding
	/// it, so a call made through a base-typed variable reaches the base version instead of these.
	/// </summary>
	public class SelectionFeatureImpl : SelectionImpl, SelectionFeature
	{

		/// <summary>
		/// Only the IDs are passed on; construction makes no engine call.
		/// </summary>
		internal SelectionFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}

		/// <summary>
		/// Sends modelTag as a single STRING-tagged pair, and the reply must be a SelectionFeature
		/// or the cast throws.
		/// </summary>
		public new SelectionFeature model(string modelTag)
		{
			return (SelectionFeature)APIEngine.RunMethod(this, "model", new object[] {PrimitiveDataTypeSerializer.STRING, modelTag});
		}

		/// <summary>
		/// All set overloads share one remote name, and C# picks the overload by the static type of
		/// the argument, which fixes the value tag. For example, set("n", 2) sends INT, while
		/// set("n", 2.0) sends DOUBLE.
		/// </summary>
		public new PropFeature set(string name, bool value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value});
		}

		/// <summary>
		/// One-dimensional arrays use the ARRAY tags, as with BOOLEANARRAY here.
		/// </summary>
		public new PropFeature set(string name, bool[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEANARRAY, value});
		}

		/// <summary>
		/// Jagged arrays map to the MATRIX tags, so a bool[][] goes out tagged BOOLEANMATRIX.
		/// </summary>
		public new PropFeature set(string name, bool[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEANMATRIX, value});
		}

		public new PropFeature set(string name, double value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value});
		}

		public new PropFeature set(string name, double[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEARRAY, value});
		}

		public new PropFeature set(string name, double[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEMATRIX, value});
		}

		/// <summary>
		/// An int argument selects this overload over the double one because an exact match wins in
		/// overload resolution.
		/// </summary>
		public new PropFeature set(string name, int value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value});
		}

		public new PropFeature set(string name, int[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTARRAY, value});
		}

		public new PropFeature set(string name, int[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTMATRIX, value});
		}

		/// <summary>
		/// A null passed through a string-typed variable binds here, but a bare null literal is
		/// ambiguous among the reference-type overloads and does not compile.
		/// </summary>
		public new PropFeature set(string name, string value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value});
		}

		public new PropFeature set(string name, string[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGARRAY, value});
		}

		public new PropFeature set(string name, string[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGMATRIX, value});
		}

		/// <summary>
		/// setEntry sends three tagged pairs: name and key always as STRING, then the value with a
		/// tag chosen by its type.
		/// </summary>
		public new PropFeature setEntry(string name, string key, string value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.STRING, value});
		}

		public new PropFeature setEntry(string name, string key, double value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.DOUBLE, value});
		}

		public new PropFeature setEntry(string name, string key, int value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.INT, value});
		}

		public new PropFeature setEntry(string name, string key, bool value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.BOOLEAN, value});
		}

		/// <summary>
		/// setIndex puts the value pair before the index pairs. The one-index forms send a single
		/// INT, and the two-index forms send two INTs in firstIndex, secondIndex order.
		/// </summary>
		public new PropFeature setIndex(string name, string value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature setIndex(string name, string value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex});
		}

		/// <summary>
		/// A whole array can be written at one index; it is tagged STRINGARRAY and followed by a
		/// single INT index.
		/// </summary>
		public new PropFeature setIndex(string name, string[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGARRAY, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature setIndex(string name, double value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature setIndex(string name, double value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex});
		}

		public new PropFeature setIndex(string name, double[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEARRAY, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature setIndex(string name, int value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature setIndex(string name, int value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex});
		}

		public new PropFeature setIndex(string name, int[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTARRAY, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature setIndex(string name, bool value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature setIndex(string name, bool value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex});
		}

		public new PropFeature setIndex(string name, bool[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEANARRAY, value, PrimitiveDataTypeSerializer.INT, index});
		}

		public new int getEntryKeyIndex(string name, string key)
		{
			// The reply is unboxed straight to int, so a reply boxed as long or short throws even
			// when the number would fit.
			return (int)APIEngine.RunMethod(this, "getEntryKeyIndex", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key});
		}

		public new string[] getEntryKeys(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getEntryKeys", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new int[] getIntArray(string name)
		{
			return (int[])APIEngine.RunMethod(this, "getIntArray", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new int[][] getIntMatrix(string name)
		{
			return (int[][])APIEngine.RunMethod(this, "getIntMatrix", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new bool getBoolean(string name)
		{
			return (bool)APIEngine.RunMethod(this, "getBoolean", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new bool[] getBooleanArray(string name)
		{
			return (bool[])APIEngine.RunMethod(this, "getBooleanArray", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new bool[][] getBooleanMatrix(string name)
		{
			return (bool[][])APIEngine.RunMethod(this, "getBooleanMatrix", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new double getDouble(string name)
		{
			return (double)APIEngine.RunMethod(this, "getDouble", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new string getString(string name)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		/// <summary>
		/// The four getString overloads share one remote name and differ only in what follows the
		/// name: nothing, one INT, two INTs or a STRING key. For example, getString("n", 0) sends
		/// STRING, "n", INT, 0.
		/// </summary>
		public new string getString(string name, int index)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, index});
		}

		public new string getString(string name, int firstIndex, int secondIndex)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex});
		}

		public new string getString(string name, string key)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key});
		}

		public new double[] getDoubleArray(string name)
		{
			return (double[])APIEngine.RunMethod(this, "getDoubleArray", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new double[][] getDoubleMatrix(string name)
		{
			return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new string[] getStringArray(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new string[][] getStringMatrix(string name)
		{
			return (string[][])APIEngine.RunMethod(this, "getStringMatrix", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new int getInt(string name)
		{
			return (int)APIEngine.RunMethod(this, "getInt", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new string getValueType(string name)
		{
			return (string)APIEngine.RunMethod(this, "getValueType", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public new string getType()
		{
			// Calls without arguments pass an empty array, not null, so RunMethod always receives
			// an array.
			return (string)APIEngine.RunMethod(this, "getType", new object[] {});
		}

		public new string[] properties()
		{
			return (string[])APIEngine.RunMethod(this, "properties", new object[] {});
		}

		/// <summary>
		/// Both selection overloads call the remote selection method. This one passes a name and
		/// casts the reply to AbstractSelection, while the parameterless one at the end casts it to
		/// LocalSelection, so each reply must match its cast.
		/// </summary>
		public new AbstractSelection selection(string name)
		{
			return (AbstractSelection)APIEngine.RunMethod(this, "selection", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

        public new bool hasSelection()
        {
            return (bool)APIEngine.RunMethod(this, "hasSelection", new object[] { });
        }

        public new bool hasProperty(string name)
        {
            return (bool)APIEngine.RunMethod(this, "hasProperty", new object[] {PrimitiveDataTypeSerializer.STRING, name});
        }

		/// <summary>
		/// remove sends name and then index.
		/// </summary>
		public new PropFeature remove(string name, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "remove", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, index});
		}

		public new PropFeature move(string name, int firstIndex, int lastIndex, int newPosition)
		{
			// The pairs go out as name, firstIndex, lastIndex, newPosition; swapping the arguments
			// changes the call without any compile error, because all three indices are int.
			return (PropFeature)APIEngine.RunMethod(this, "move", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, lastIndex, PrimitiveDataTypeSerializer.INT, newPosition});
		}

		public new string[] getAllowedPropertyValues(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getAllowedPropertyValues", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

        public new LocalSelection selection()
		{
            return (LocalSelection)APIEngine.RunMethod(this, "selection", new object[] { });
		}
    }
}
