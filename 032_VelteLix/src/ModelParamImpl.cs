/*
 * Reads and stores model parameters through APIEngine.RunMethod, building on ExpressionBaseImpl.
 * The evaluate methods send one STRING-tagged name and cast the result to double, double[] or
 * string. loadFile and saveFile come in plain, delimited and sheet/cell forms, and the overloads
 * share a name, so the number and tags of the arguments are what distinguish them.
 */
using VelteLix.Engine;


namespace VelteLix
{
	public class ModelParamImpl : ExpressionBaseImpl, ModelParam
	{

		#region Constructors

		internal ModelParamImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

		#endregion

		#region Methods

		/// <summary>
		/// Unboxes to double, so a null result or a boxed value of another numeric type throws.
		/// </summary>
		public double evaluate(string name) {
			return (double) APIEngine.RunMethod(this, "evaluate", PrimitiveDataTypeSerializer.STRING, name);
		}

		public double[] evaluateComplex(string name) {
			return (double[]) APIEngine.RunMethod(this, "evaluateComplex", PrimitiveDataTypeSerializer.STRING, name);
		}

		public string evaluateUnit(string name) {
			return (string) APIEngine.RunMethod(this, "evaluateUnit", PrimitiveDataTypeSerializer.STRING, name);
		}



		public void loadFile(string path) {
			APIEngine.RunMethod(this, "loadFile", PrimitiveDataTypeSerializer.STRING, path);
		}

		/// <summary>
		/// The delimiter goes under the CHAR tag, so a character such as ';' is sent as a single
		/// char and not as a string.
		/// </summary>
		public void loadFile(string path, char delim) {
			APIEngine.RunMethod(this, "loadFile", PrimitiveDataTypeSerializer.STRING, path, PrimitiveDataTypeSerializer.CHAR, delim);
		}

		public void loadFile(string path, string sheet, string cell) {
			APIEngine.RunMethod(this, "loadFile", PrimitiveDataTypeSerializer.STRING, path, PrimitiveDataTypeSerializer.STRING, sheet, PrimitiveDataTypeSerializer.STRING, cell);
		}

		public void saveFile(string path) {
			APIEngine.RunMethod(this, "saveFile", PrimitiveDataTypeSerializer.STRING, path);
		}

		public void saveFile(string path, char delim) {
			APIEngine.RunMethod(this, "saveFile", PrimitiveDataTypeSerializer.STRING, path, PrimitiveDataTypeSerializer.CHAR, delim);
		}

		/// <summary>
		/// The five values go in the order path, sheet, cell, includeHeaders, overwrite, and each
		/// is preceded by its tag, so reordering the parameters here changes their meaning.
		/// </summary>
		public void saveFile(string path, string sheet, string cell, bool includeHeaders, bool overwrite) {
			APIEngine.RunMethod(this, "saveFile", PrimitiveDataTypeSerializer.STRING, path, PrimitiveDataTypeSerializer.STRING, sheet, PrimitiveDataTypeSerializer.STRING, cell, PrimitiveDataTypeSerializer.BOOLEAN, includeHeaders, PrimitiveDataTypeSerializer.BOOLEAN, overwrite);
		}

		#endregion
	}
}
