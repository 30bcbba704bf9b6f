/*
 * Reads and writes named properties through typed getters and a large family of set overloads,
 * each returning the entity so writes chain. set(name, value) replaces a whole value. Single
 * elements are written either with set, where the positions come before the value, or with
 * setIndex, where the index comes after it. properties, hasProperty, getValueType and
 * getAllowedPropertyValues let a caller inspect a property before writing it.
 */
namespace VelteLix
{
	public interface ParameterEntity : SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer, ParameterContainer
	{
		string getString(string name);

		string[] getStringArray(string name);

		string[][] getDblStringArray(string name);

		string[][] getStringMatrix(string name);

		double[] getDoubleArray(string name);

		double[][] getDoubleMatrix(string name);

		/// <summary>
		/// A bare null value matches every string and array overload at once, so it does not
		/// compile without a cast to the type meant. An integer literal such as 3 selects the int
		/// overload, not the double one.
		/// </summary>
		ParameterEntity set(string name, string value);

		ParameterEntity set(string name, double value);

		ParameterEntity set(string name, int value);

		ParameterEntity set(string name, string[] value);

		ParameterEntity set(string name, double[] value);

		ParameterEntity set(string name, int[] value);

		ParameterEntity set(string name, string[][] value);

		ParameterEntity set(string name, double[][] value);

		ParameterEntity set(string name, int[][] value);

		/// <summary>
		/// The position comes before the value here. set("p", 1, 5) writes 5 at position 1, while
		/// setIndex("p", 1, 5) has the same argument types but writes 1 at index 5.
		/// </summary>
		ParameterEntity set(string name, int pos, string value);

		ParameterEntity set(string name, int pos, double value);

		ParameterEntity set(string name, int pos, int value);

		ParameterEntity set(string name, int pos, string[] value);

		ParameterEntity set(string name, int pos, double[] value);

		ParameterEntity set(string name, int pos, int[] value);

		/// <summary>
		/// Two positions address one element of a two-level value. The three overloads mirror the
		/// single-position ones for string, double and int.
		/// </summary>
		ParameterEntity set(string name, int pos1, int pos2, string value);

		ParameterEntity set(string name, int pos1, int pos2, double value);

		ParameterEntity set(string name, int pos1, int pos2, int value);

		/// <summary>
		/// Sets the string element at the index index in the property name to the string value value.
		/// </summary>
		ParameterEntity setIndex(string name, string value, int index);

		/// <summary>
		/// Sets the string element at the indices firstIndex and secondIndex in the property name to the string value value.
		/// </summary>
		ParameterEntity setIndex(
			string name,
			string value,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the string array value.
		/// </summary>
		ParameterEntity setIndex(
			string name,
			string[] value,
			int index
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the double value value.
		/// </summary>
		ParameterEntity setIndex(string name, double value, int index);

		/// <summary>
		/// Sets the string element at the indices firstIndex and secondIndex in the property name to the double value value.
		/// </summary>
		ParameterEntity setIndex(
			string name,
			double value,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the double array value.
		/// </summary>
		ParameterEntity setIndex(
			string name,
			double[] value,
			int index
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the integer value value.
		/// </summary>
		ParameterEntity setIndex(string name, int value, int index);

		/// <summary>
		/// Sets the string element at the indices firstIndex and secondIndex in the property name to the integer value value.
		/// </summary>
		ParameterEntity setIndex(
			string name,
			int value,
			int firstIndex,
			int secondIndex
		);

		/// <summary>
		/// Sets the string element at the index index in the property name to the integer array value.
		/// </summary>
		ParameterEntity setIndex(
			string name,
			int[] value,
			int index
		);

		string getValueType(string name);

		bool hasProperty(string name);

		string[] properties();

		string[] getAllowedPropertyValues(string name);

		/// <summary>
		/// The bool writers return the entity like every other set and setIndex overload, and
		/// getBoolean reads the value back.
		/// </summary>
		ParameterEntity set(string name, bool value);

		ParameterEntity setIndex(
			string name,
			bool value,
			int index
		);

		bool getBoolean(string name);
	}
}
