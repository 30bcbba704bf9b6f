/*
 * Wraps a table feature so callers can read and write its headers, rows, columns and real and
 * imaginary data, and pass file paths to save, importData, loadFile and saveFile, with every
 * method forwarding to APIEngine.RunMethod. Each call builds an object array of tag/value pairs,
 * where the PrimitiveDataTypeSerializer tag names the value's kind, for example STRINGARRAY before
 * a string[] or DOUBLEMATRIX before a double[][]. Overloads that share a name, such as the two
 * addRow forms, send the same method name and differ only in how many pairs they pass. Return
 * values are cast from object, so a type mismatch surfaces as a cast exception at the call site.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class TableFeatureImpl : global::VelteLix.ResultBaseFeatureImpl, global::VelteLix.TableFeature {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal TableFeatureImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] getColumnHeaders() {
			// Reads the headers back through the engine; the string[] cast yields null if
			// RunMethod returns null and throws InvalidCastException for any other type.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "getColumnHeaders", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void setColumnHeaders(string[] value) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "setColumnHeaders";
			object[] arguments = new object[2];
			// A string[] is marked STRINGARRAY, not STRING, keeping the tag consistent with the
			// value stored at the next index.
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			arguments[1] = value;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void addColumns(string[] headers, double[][] realData) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "addColumns";
			// Four slots for two parameters: headers with its STRINGARRAY tag at 0 and 1, the real
			// matrix with its DOUBLEMATRIX tag at 2 and 3.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			arguments[1] = headers;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEMATRIX;
			arguments[3] = realData;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void addColumns(string[] headers, double[][] realData, double[][] imagData) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "addColumns";
			// Extends the two-argument layout with a third pair at 4 and 5 for the imaginary
			// matrix, so the array grows from 4 to 6 entries while real data stays ahead of
			// imaginary data.
			object[] arguments = new object[6];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			arguments[1] = headers;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEMATRIX;
			arguments[3] = realData;
			arguments[4] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEMATRIX;
			arguments[5] = imagData;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void addRow(double[] realData) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "addRow";
			object[] arguments = new object[2];
			// A single row is a one-dimensional double[], tagged DOUBLEARRAY, unlike the
			// DOUBLEMATRIX used by the column overloads.
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEARRAY;
			arguments[1] = realData;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void addRow(double[] realData, double[] imagData) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "addRow";
			// Real row then imaginary row, each as its own DOUBLEARRAY pair; the two arrays are
			// passed as given, without comparing their lengths.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEARRAY;
			arguments[1] = realData;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEARRAY;
			arguments[3] = imagData;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] getReal() {
			// Returns the real part as a jagged array; getFilledReal sends a different name with
			// the same empty argument list and the same double[][] cast.
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "getReal", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] getFilledReal() {
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "getFilledReal", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] getImag() {
			// Imaginary counterpart of getReal; it sends only the method name, so what comes back
			// for a table where isComplex is false depends entirely on RunMethod.
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "getImag", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[][] getFilledImag() {
			return ((double[][])(global::VelteLix.Engine.APIEngine.RunMethod(this, "getFilledImag", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[] getRealRow(int index) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "getRealRow";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			// The int index is boxed into the object array behind an INT tag; no range check is
			// made before the call.
			arguments[1] = index;
			return ((double[])(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double[] getImagRow(int index) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "getImagRow";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			arguments[1] = index;
			return ((double[])(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void clearTableData() {
			// Sends no arguments and discards RunMethod's result.
			global::VelteLix.Engine.APIEngine.RunMethod(this, "clearTableData", new object[0]);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void setTableData(double[][] realData) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "setTableData";
			object[] arguments = new object[2];
			// Sends the whole matrix as one DOUBLEMATRIX pair; the overload below adds a second
			// pair for the imaginary part.
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEMATRIX;
			arguments[1] = realData;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void setTableData(double[][] realData, double[][] imagData) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "setTableData";
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEMATRIX;
			arguments[1] = realData;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLEMATRIX;
			arguments[3] = imagData;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[][] getTableData(bool fullPrecision) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "getTableData";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.BOOLEAN;
			// fullPrecision is boxed as bool behind a BOOLEAN tag; the result is a jagged string
			// array, so values come back as text rather than doubles.
			arguments[1] = fullPrecision;
			return ((string[][])(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] getTableRow(int index, bool fullPrecision) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "getTableRow";
			// Index first, then precision flag: INT pair at 0 and 1, BOOLEAN pair at 2 and 3.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			arguments[1] = index;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.BOOLEAN;
			arguments[3] = fullPrecision;
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int getNRows() {
			// Unboxing cast: a null result throws NullReferenceException, and a boxed value of any
			// type other than int, even a long, throws InvalidCastException.
			return ((int)(global::VelteLix.Engine.APIEngine.RunMethod(this, "getNRows", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public bool isComplex() {
			// Same unboxing rule as getNRows, here for bool.
			return ((bool)(global::VelteLix.Engine.APIEngine.RunMethod(this, "isComplex", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void removeRow(int index) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "removeRow";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			arguments[1] = index;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void removeColumn(int index) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "removeColumn";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			arguments[1] = index;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void save(string filename) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "save";
			object[] arguments = new object[2];
			// The one-argument save sends a single STRING pair; the overload below appends a
			// BOOLEAN pair for fullPrecision under the same name.
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = filename;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void save(string filename, bool fullPrecision) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "save";
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = filename;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.BOOLEAN;
			arguments[3] = fullPrecision;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void importData(string filename) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "importData";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = filename;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void loadFile(string path) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "loadFile";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = path;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void loadFile(string path, string sheet, string cell) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "loadFile";
			// Three STRING pairs in path, sheet, cell order make six entries, against two for the
			// path-only loadFile above.
			object[] arguments = new object[6];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = path;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = sheet;
			arguments[4] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[5] = cell;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void saveFile(string path) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "saveFile";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = path;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void saveFile(string path, string sheet, string cell, bool includeHeaders, bool overwrite) {
			global::VelteLix.TableFeatureImpl target = this;
			string methodName = "saveFile";
			// Five parameters make ten entries: STRING pairs for path, sheet and cell at 0 to 5,
			// then BOOLEAN pairs for includeHeaders at 6 and 7 and for overwrite at 8 and 9.
			// Reordering the assignments changes which value sits behind which tag.
			object[] arguments = new object[10];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = path;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = sheet;
			arguments[4] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[5] = cell;
			arguments[6] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.BOOLEAN;
			arguments[7] = includeHeaders;
			arguments[8] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.BOOLEAN;
			arguments[9] = overwrite;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
	}
}
