/*
 * Reads and sets the intRule, weak and condition values of this entity through
 * APIEngine.RunMethod. intRule and weak each have a parameterless getter returning string[], plus
 * setters that take a whole array, a single string, or a position with a string. Every setter
 * returns the Weak cast from RunMethod's result, so calls can be chained. condition follows the
 * same getter and setter pairing, and selection returns an XDLocalSelection.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class WeakImpl : global::VelteLix.SelectionEntityImpl, global::VelteLix.Weak {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal WeakImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Weak intRule(string[] irlist) {
			global::VelteLix.WeakImpl target = this;
			string methodName = "intRule";
			// The whole list goes as one STRINGARRAY pair; the single-string overload below sends
			// STRING instead.
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			arguments[1] = irlist;
			return ((global::VelteLix.Weak)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Weak intRule(int pos, string irule) {
			global::VelteLix.WeakImpl target = this;
			string methodName = "intRule";
			// Position first, as an INT pair at 0 and 1, then the rule as a STRING pair at 2 and
			// 3, four entries in all.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			arguments[1] = pos;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = irule;
			return ((global::VelteLix.Weak)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] intRule() {
			// The only intRule overload with an empty argument array, and the only one cast to
			// string[] rather than Weak.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "intRule", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Weak intRule(string irule) {
			global::VelteLix.WeakImpl target = this;
			string methodName = "intRule";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = irule;
			return ((global::VelteLix.Weak)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] weak() {
			// The getter form; its string[] cast returns null unchanged if RunMethod returns null.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(this, "weak", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Weak weak(string[] wlist) {
			global::VelteLix.WeakImpl target = this;
			string methodName = "weak";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRINGARRAY;
			// weak(string[]) and weak(string) both build two-entry arrays under the same name; the
			// tag, STRINGARRAY or STRING, is what tells them apart.
			arguments[1] = wlist;
			return ((global::VelteLix.Weak)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Weak weak(string wname) {
			global::VelteLix.WeakImpl target = this;
			string methodName = "weak";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = wname;
			return ((global::VelteLix.Weak)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Weak weak(int pos, string wexpr) {
			global::VelteLix.WeakImpl target = this;
			string methodName = "weak";
			object[] arguments = new object[4];
			// Same INT-then-STRING layout as intRule(int, string), with wexpr in place of the
			// rule.
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.INT;
			arguments[1] = pos;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = wexpr;
			return ((global::VelteLix.Weak)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string condition() {
			return ((string)(global::VelteLix.Engine.APIEngine.RunMethod(this, "condition", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Weak condition(string condition) {
			global::VelteLix.WeakImpl target = this;
			string methodName = "condition";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = condition;
			// The returned reference comes from RunMethod's result cast to Weak, not from this.
			return ((global::VelteLix.Weak)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.XDLocalSelection selection() {
			// Casts to XDLocalSelection, whose extraDim methods are defined in
			// XDLocalSelectionImpl.
			return ((global::VelteLix.XDLocalSelection)(global::VelteLix.Engine.APIEngine.RunMethod(this, "selection", new object[0])));
		}
	}
}
