/*
 * Typed list of unit systems that adds create, which sends a name and casts the result to
 * UnitSystem, and builtInTags, which returns a string[].
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class UnitSystemListImpl : global::VelteLix.ModelEntityListImpl<global::VelteLix.UnitSystem>, global::VelteLix.UnitSystemList {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal UnitSystemListImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.UnitSystem create(string name) {
			global::VelteLix.UnitSystemListImpl target = this;
			string methodName = "create";
			// One STRING pair carrying the name.
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = name;
			return ((global::VelteLix.UnitSystem)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] builtInTags() {
			// Parameterless call; the string[] cast passes null through and throws
			// InvalidCastException for other types.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "builtInTags", new object[0])));
		}
	}
}
