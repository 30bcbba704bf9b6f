/*
 * Declares nothing beyond PropFeature; only the type name sets it apart.
 */
namespace VelteLix {
	public interface PropFeatureWithImpl : PropFeature {
	}
}
