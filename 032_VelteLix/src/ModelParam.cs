/*
 * Reads named parameters or variables as a real value, a complex pair or a unit string, and moves
 * the whole set to and from files.
 */
namespace VelteLix
{
	public interface ModelParam : ExpressionBase, ModelEntity, PrimitiveModelEntity
	{
		/// <summary>
		/// Obtains the value of a dimensionless parameter or variable.
		/// </summary>
		double evaluate(string name);

		/// <summary>
		/// Obtains the complex parameter or variable with the name name. An
		/// array of length two containing the real and imaginary parts of the
		/// complex value
		/// </summary>
		double[] evaluateComplex(string name);

		/// <summary>
		/// Obtains the physical unit associated with a parameter or variable.
		/// </summary>
		string evaluateUnit(string name);

		void loadFile(string path);

		/// <summary>
		/// A char argument gives the delimiter. The next overload instead takes a spreadsheet sheet
		/// and a cell, both as strings.
		/// </summary>
		void loadFile(string path, char delim);
		void loadFile(
			string path,
			string sheet,
			string cell
		);

		void saveFile(string path);

		void saveFile(string path, char delim);

		void saveFile(
			string path,
			string sheet,
			string cell,
			bool includeHeaders,
			bool overwrite
		);
	}
}
