/*
 * Exposes a study object's operations as thin wrappers around APIEngine.RunMethod. Each wrapper
 * passes this instance, a method name string and a flat argument array. Arguments travel as pairs:
 * a PrimitiveDataTypeSerializer tag followed by the value, so a method with n parameters builds an
 * array of 2n entries, and a parameterless one sends an empty array. Results come back as object
 * and are cast to the declared return type, while the void methods drop whatever RunMethod
 * returns.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class StudyImpl : global::VelteLix.ModelEntityImpl, global::VelteLix.Study {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal StudyImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.StudyFeatureList feature() {
			// The one-argument overload below sends the same name "feature"; only the empty
			// argument array sets this call apart from it, and here the result is cast to a list
			// type rather than to a single feature.
			return ((global::VelteLix.StudyFeatureList)(global::VelteLix.Engine.APIEngine.RunMethod(this, "feature", new object[0])));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.StudyFeature feature(string study) {
			global::VelteLix.StudyImpl target = this;
			string methodName = "feature";
			object[] arguments = new object[2];
			// Index 0 holds the type tag and index 1 the value, the same tag-then-value order that
			// every wrapper in this file follows; swapping them would put the value where the tag
			// belongs.
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = study;
			return ((global::VelteLix.StudyFeature)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void run() {
			// run and runNoGen differ only in the name string passed; neither sends arguments nor
			// returns a value.
			global::VelteLix.Engine.APIEngine.RunMethod(this, "run", new object[0]);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void runNoGen() {
			global::VelteLix.Engine.APIEngine.RunMethod(this, "runNoGen", new object[0]);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void createAutoSequences(string type) {
			global::VelteLix.StudyImpl target = this;
			string methodName = "createAutoSequences";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = type;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public void showAutoSequences(string type) {
			global::VelteLix.StudyImpl target = this;
			string methodName = "showAutoSequences";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = type;
			global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments);
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public string[] getSolverSequences(string type) {
			global::VelteLix.StudyImpl target = this;
			string methodName = "getSolverSequences";
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = type;
			// The cast to string[] passes a null result through as null and throws
			// InvalidCastException if RunMethod hands back any other type.
			return ((string[])(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.StudyFeature create(string tag, string type) {
			global::VelteLix.StudyImpl target = this;
			string methodName = "create";
			// Two string parameters give four slots, tag at 1 and type at 3, each preceded by its
			// STRING marker at 0 and 2.
			object[] arguments = new object[4];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = tag;
			arguments[2] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[3] = type;
			return ((global::VelteLix.StudyFeature)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
	}
}
