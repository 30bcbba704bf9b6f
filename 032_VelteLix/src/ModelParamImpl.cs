using VelteLix.Engine;


namespace VelteLix
{
	public class ModelParamImpl : ExpressionBaseImpl, ModelParam
	{

		#region Constructors

		internal ModelParamImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

		#endregion

		#region Methods

		public double evaluate(string name) {
			return (double) APIEngine.RunMethod(this, "evaluate", 0, name);
		}

		public double[] evaluateComplex(string name) {
			return (double[]) APIEngine.RunMethod(this, "evaluateComplex", 0, name);
		}

		public string evaluateUnit(string name) {
			return (string) APIEngine.RunMethod(this, "evaluateUnit", 0, name);
		}



		public void loadFile(string path) {
			APIEngine.RunMethod(this, "loadFile", 0, path);
		}

		public void loadFile(string path, char delim) {
			APIEngine.RunMethod(this, "loadFile", 0, path, 21, delim);
		}

		public void loadFile(string path, string sheet, string cell) {
			APIEngine.RunMethod(this, "loadFile", 0, path, 0, sheet, 0, cell);
		}

		public void saveFile(string path) {
			APIEngine.RunMethod(this, "saveFile", 0, path);
		}

		public void saveFile(string path, char delim) {
			APIEngine.RunMethod(this, "saveFile", 0, path, 21, delim);
		}

		public void saveFile(string path, string sheet, string cell, bool includeHeaders, bool overwrite) {
			APIEngine.RunMethod(this, "saveFile", 0, path, 0, sheet, 0, cell, 3, includeHeaders, 3, overwrite);
		}

		#endregion
	}
}
