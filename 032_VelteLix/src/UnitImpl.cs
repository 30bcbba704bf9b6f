/*
 * Reads and sets the properties of a unit through APIEngine.RunMethod, one call per method. Most
 * properties come as an overload pair under one name. The parameterless form returns a plain value
 * such as a string, double or array, while the one-argument form sends a value and returns a Unit,
 * so calls can be chained. Each argument travels as a PrimitiveDataTypeSerializer tag followed by
 * the value.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class UnitImpl : global::VelteLix.ModelEntityImpl, global::VelteLix.Unit {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal UnitImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public int[] dimension() {
			// The int[] cast passes a null result through as null and throws InvalidCastException
			// for any other type.
			return ((int[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "dimension", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string symbol() {
			return ((string)(global::VelteLix.Engine.APIEngine.RunMethod(this, "symbol", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double scale() {
			// Unboxing to double: a null result throws NullReferenceException, and a boxed float
			// or int throws InvalidCastException rather than converting.
			return ((double)(global::VelteLix.Engine.APIEngine.RunMethod(this, "scale", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public double offset() {
			return ((double)(global::VelteLix.Engine.APIEngine.RunMethod(this, "offset", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit definition(string[] units, int[] powers) {
			global::VelteLix.UnitImpl target = this;
			string methodName = "definition";
			// units and powers go as two separate pairs, STRINGARRAY at 0 and 1 and INTARRAY at 2
			// and 3; their lengths are not compared before the call.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			arguments[1] = units;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INTARRAY;
			arguments[3] = powers;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit symbol(string symbol) {
			global::VelteLix.UnitImpl target = this;
			string methodName = "symbol";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = symbol;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit scale(double scale) {
			global::VelteLix.UnitImpl target = this;
			string methodName = "scale";
			object[] arguments = new object[2];
			// The double is boxed behind the DOUBLE tag; offset below uses the same two-entry
			// layout.
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLE;
			arguments[1] = scale;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit offset(double offset) {
			global::VelteLix.UnitImpl target = this;
			string methodName = "offset";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.DOUBLE;
			arguments[1] = offset;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string quantity() {
			return ((string)(global::VelteLix.Engine.APIEngine.RunMethod(this, "quantity", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit quantity(string id) {
			// The quantity getter returns a string, while this overload returns a Unit, so it can
			// be followed by another setter.
			global::VelteLix.UnitImpl target = this;
			string methodName = "quantity";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = id;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] aliases() {
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "aliases", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit aliases(string[] aliases) {
			global::VelteLix.UnitImpl target = this;
			string methodName = "aliases";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			// The whole string[] goes in one STRINGARRAY pair, so a single call sends every alias
			// at once.
			arguments[1] = aliases;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
	}
}
