/*
 * Typed list of Study entities whose only addition is create, which sends the tag to
 * APIEngine.RunMethod and casts the result to Study.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class StudyListImpl : global::VelteLix.GenericModelEntityListImpl<global::VelteLix.Study>, global::VelteLix.StudyList {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal StudyListImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		public global::VelteLix.Study create(string tag) {
			global::VelteLix.StudyListImpl target = this;
			string methodName = "create";
			// One parameter gives a two-entry array, the STRING marker followed by the tag.
			object[] arguments = new object[2];
			arguments[0] = global::VelteLix.Engine.PrimitiveDataTypeSerializer.STRING;
			arguments[1] = tag;
			return ((global::VelteLix.Study)(global::VelteLix.Engine.APIEngine.RunMethod(target, methodName, arguments)));
		}
	}
}
