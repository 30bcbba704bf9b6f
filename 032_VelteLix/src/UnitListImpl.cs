/*
 * Creates units in a unit list through three create overloads that all send the name "create" to
 * APIEngine.RunMethod. They differ only in their argument pairs: three strings, a name with an
 * int[] dimension, or a name with units and powers arrays. Each result is cast to Unit.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class UnitListImpl : global::VelteLix.ModelEntityListImpl<global::VelteLix.Unit>, global::VelteLix.UnitList {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal UnitListImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit create(string name, string symbol, string quantity) {
			global::VelteLix.UnitListImpl target = this;
			string methodName = "create";
			// Three STRING pairs in name, symbol, quantity order give six entries.
			object[] arguments = new object[6];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = name;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = symbol;
			arguments[4] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[5] = quantity;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit create(string name, int[] dim) {
			global::VelteLix.UnitListImpl target = this;
			string methodName = "create";
			// Four entries: the name behind STRING, then the dim array behind INTARRAY.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = name;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INTARRAY;
			arguments[3] = dim;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit create(string name, string[] units, int[] powers) {
			global::VelteLix.UnitListImpl target = this;
			string methodName = "create";
			// Also six entries like the first overload, but the tags at 2 and 4 are STRINGARRAY
			// and INTARRAY, which is what separates the two six-entry calls.
			object[] arguments = new object[6];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = name;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			arguments[3] = units;
			arguments[4] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INTARRAY;
			arguments[5] = powers;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
	}
}
