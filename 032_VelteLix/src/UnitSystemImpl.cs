/*
 * Gives access to the base, derived and additional units of a unit system, each through
 * APIEngine.RunMethod. Every category has two forms. With no argument it returns the whole
 * UnitList, and with a name it sends one STRING pair and returns a single Unit.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class UnitSystemImpl : global::VelteLix.ModelEntityImpl, global::VelteLix.UnitSystem {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal UnitSystemImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.UnitList baseUnit() {
			// Same method name as baseUnit(string); the empty argument array and the UnitList cast
			// set this form apart, and derivedUnit and additionalUnit follow the same pattern.
			return ((global::VelteLix.UnitList)(global::VelteLix.Engine.APIEngine.RunMethod(this, "baseUnit", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.UnitList derivedUnit() {
			return ((global::VelteLix.UnitList)(global::VelteLix.Engine.APIEngine.RunMethod(this, "derivedUnit", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.UnitList additionalUnit() {
			return ((global::VelteLix.UnitList)(global::VelteLix.Engine.APIEngine.RunMethod(this, "additionalUnit", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit baseUnit(string name) {
			// The name goes behind a STRING tag; the result is cast to Unit, so any result that is
			// not a Unit throws InvalidCastException.
			global::VelteLix.UnitSystemImpl target = this;
			string methodName = "baseUnit";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = name;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit derivedUnit(string name) {
			global::VelteLix.UnitSystemImpl target = this;
			string methodName = "derivedUnit";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = name;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Unit additionalUnit(string name) {
			// Differs from baseUnit and derivedUnit only in the method name string.
			global::VelteLix.UnitSystemImpl target = this;
			string methodName = "additionalUnit";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = name;
			return ((global::VelteLix.Unit)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
	}
}
