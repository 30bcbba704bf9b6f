/*
 * Work-plane feature type with no members beyond an internal constructor that hands ModelID and
 * ObjectID to GeomFeatureImpl.
 */
namespace VelteLix {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
	public class WorkPlaneFeatureImpl : global::VelteLix.GeomFeatureImpl, global::VelteLix.WorkPlaneFeature {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ModelMethods", "1.0.0.0")]
		internal WorkPlaneFeatureImpl(int ModelID, int ObjectID) : 
				base(ModelID, ObjectID) {
		}
	}
}
