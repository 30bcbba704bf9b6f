/*
 * Typed list of Weak entities that adds nothing of its own; construction and list behaviour come
 * from GenericModelEntityListImpl<Weak>.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class WeakListImpl : global::VelteLix.GenericModelEntityListImpl<global::VelteLix.Weak>, global::VelteLix.WeakList {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal WeakListImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
	}
}
