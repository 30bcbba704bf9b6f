/*
 * Reads and edits the properties of one feature. Scalars, arrays and matrices of bool, double, int
 * and string are written whole through set or element by element through setIndex, and read back
 * through typed getters. Some properties also hold keyed entries, which are written with setEntry
 * and found again through getEntryKeys, getEntryKeyIndex and getString with a key. Every writer,
 * including remove and move, returns the feature so edits chain. properties, hasProperty and
 * getValueType let a caller check a name before touching it.
 */

namespace VelteLix
{
	public interface PropFeature : SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer
	{
		/// <summary>
		/// Each value type has a scalar, an array and a jagged-matrix overload. A matrix is passed
		/// as an array of row arrays, so nothing in the signature forces the rows to share a
		/// length.
		/// </summary>
		PropFeature set(
			string name,
			bool value
		);

		PropFeature set(
			string name,
			bool[] value
		);

		PropFeature set(
			string name,
			bool[][] value
		);

		PropFeature set(
			string name,
			double value
		);

		PropFeature set(
			string name,
			double[] value
		);

		PropFeature set(
			string name,
			double[][] value
		);

		PropFeature set(
			string name,
			int value
		);

		PropFeature set(
			string name,
			int[] value
		);

		PropFeature set(
			string name,
			int[][] value
		);

		/// <summary>
		/// A bare null value is ambiguous among the string and array overloads and needs a cast,
		/// for example set("p", (string)null).
		/// </summary>
		PropFeature set(
			string name,
			string value
		);

		PropFeature set(
			string name,
			string[] value
		);

		PropFeature set(
			string name,
			string[][] value
		);

		/// <summary>
		/// Adds an entry with the key key and the value value to the property name.
		/// </summary>
		PropFeature setEntry(
			string name,
			string key,
			string value
		);

		/// <summary>
		/// Adds an entry with the key key and the value value to the property name.
		/// </summary>
		PropFeature setEntry(
			string name,
			string key,
			double value
		);

		/// <summary>
		/// Adds an entry with the key key and the value value to the property name.
		/// </summary>
		PropFeature setEntry(
			string name,
			string key,
			int value
		);

		/// <summary>
		/// Adds an entry with the key key and the value value to the property name.
		/// </summary>
		PropFeature setEntry(
			string name,
			string key,
			bool value
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the string value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			string value,
			int index
		);

		/// <summary>
		/// Sets the string element at the indices firstIndex and secondIndex in the property name to the string value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			string value,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// Sets the string elements starting at the index index in the property name to
		/// the string array value.
		/// </summary>
		PropFeature setIndex(
			string name,
			string[] value,
			int index
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the double value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			double value,
			int index
		);

		/// <summary>
		/// Sets the string element at the indices firstIndex and secondIndex in the property name to the double value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			double value,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// Sets the string elements starting at the index index in the property name to
		/// the double array value.
		/// </summary>
		PropFeature setIndex(
			string name,
			double[] value,
			int index
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the integer value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			int value,
			int index
		);

		/// <summary>
		/// Sets the string element at the indices firstIndex and secondIndex in the property name to the integer value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			int value,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// Sets the string elements starting at the index index in the property name to
		/// the integer array value.
		/// </summary>
		PropFeature setIndex(
			string name,
			int[] value,
			int index
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the boolean value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			bool value,
			int index
		);

		/// <summary>
		/// Sets the string element at the indices firstIndex and secondIndex in the property name to the boolean value value.
		/// </summary>
		PropFeature setIndex(
			string name,
			bool value,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// Sets the string elements starting at the index index in the property name to
		/// the boolean array value.
		/// </summary>
		PropFeature setIndex(
			string name,
			bool[] value,
			int index
		);

		/// <summary>
		/// Obtains a key index for the key key in the property name.
		/// </summary>
		int getEntryKeyIndex(
			string name,
			string key
		);

		/// <summary>
		/// Obtains the key names in the property name.
		/// </summary>
		string[] getEntryKeys(string name);

		/// <summary>
		/// Obtains the int array of the property prpName.
		/// </summary>
		int[] getIntArray(string name);

		/// <summary>
		/// Obtains the integer matrix of the property prpName.
		/// </summary>
		int[][] getIntMatrix(string name);

		/// <summary>
		/// Obtains the boolean of the property prpName.
		/// </summary>
		bool getBoolean(string name);

		/// <summary>
		/// Obtains the boolean array of the property prpName.
		/// </summary>
		bool[] getBooleanArray(string name);

		/// <summary>
		/// Obtains the boolean 2D-matrix of the property prpName.
		/// </summary>
		bool[][] getBooleanMatrix(string name);

		/// <summary>
		/// Obtains the double of the property prpName.
		/// </summary>
		double getDouble(string name);

		/// <summary>
		/// Obtains the string of the property prpName.
		/// </summary>
		string getString(string name);

		/// <summary>
		/// The second argument picks the overload: an int selects the index form and a string
		/// selects the key form. So getString("p", 2) and getString("p", "2") call different
		/// methods.
		/// </summary>
		string getString(string name, int index);

		/// <summary>
		/// Two indices address one element of a two-level property, matching the two-index setIndex
		/// writers.
		/// </summary>
		string getString(
			string name,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// The key form reads what setEntry writes. setEntry("p", "k", 3) puts 3 under key k, while
		/// setIndex("p", "k", 3) has the same argument types but writes the string k at index 3.
		/// </summary>
		string getString(string name, string key);

		/// <summary>
		/// Obtains the double array of the property prpName.
		/// </summary>
		double[] getDoubleArray(string name);

		/// <summary>
		/// Obtains the double matrix of the property prpName.
		/// </summary>
		double[][] getDoubleMatrix(string name);

		/// <summary>
		/// Obtains the string array of the property prpName.
		/// </summary>
		string[] getStringArray(string name);

		/// <summary>
		/// Obtains the string matrix of the property prpName.
		/// </summary>
		string[][] getStringMatrix(string name);

		/// <summary>
		/// Obtains the integer of the property prpName.
		/// </summary>
		int getInt(string name);

		/// <summary>
		/// Obtains the value type of the property name.
		/// </summary>
		string getValueType(string name);

		/// <summary>
		/// Obtains the POM type of the property feature.
		/// </summary>
		string getType();

		/// <summary>
		/// Obtains all properties of the current feature.
		/// </summary>
		string[] properties();

		/// <summary>
		/// Returns the selection kept under the given name. hasSelection below reports whether the
		/// feature has a selection at all.
		/// </summary>
		AbstractSelection selection(
			string name
		);

		bool hasSelection();

		bool hasProperty(string name);

		/// <summary>
		/// Takes a property name and one index and returns the feature, so this call can sit in the
		/// same chain as set and setIndex calls.
		/// </summary>
		PropFeature remove(string name, int index);

		/// <summary>
		/// The three ints are read as a first index, a last index and a new position, in that
		/// order. All three are int, so swapping them still compiles.
		/// </summary>
		PropFeature move(
			string name,
			int firstIndex,
			int lastIndex,
			int newPosition
		);

		/// <summary>
		/// Obtains the allowed property values for the property name.
		/// </summary>
		string[] getAllowedPropertyValues(string name);
	}
}
