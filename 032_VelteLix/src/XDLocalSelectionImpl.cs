/*
 * Adds extraDim and extraDimSel access to a local selection, each method being a single
 * APIEngine.RunMethod call. Both come as getter and setter style pairs, but their shapes differ.
 * extraDim(string) returns this selection type, while extraDimSel(string) returns a plain
 * LocalSelection and its parameterless form returns string[].
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class XDLocalSelectionImpl : global::VelteLix.LocalSelectionImpl, global::VelteLix.XDLocalSelection {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal XDLocalSelectionImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string extraDim() {
			// Returns a single string; the overload below sends one STRING pair and returns an
			// XDLocalSelection.
			return ((string)(global::VelteLix.Engine.APIEngine.RunMethod(this, "extraDim", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.XDLocalSelection extraDim(string attachdimtag) {
			global::VelteLix.XDLocalSelectionImpl target = this;
			string methodName = "extraDim";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = attachdimtag;
			return ((global::VelteLix.XDLocalSelection)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.LocalSelection extraDimSel(string xdgeomtag) {
			// The tag goes as one STRING pair; the cast is to LocalSelection, not to
			// XDLocalSelection as in extraDim(string).
			global::VelteLix.XDLocalSelectionImpl target = this;
			string methodName = "extraDimSel";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = xdgeomtag;
			return ((global::VelteLix.LocalSelection)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] extraDimSel() {
			// Parameterless form; its result is cast to string[] rather than to a selection.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "extraDimSel", new object[0])));
		}
	}
}
