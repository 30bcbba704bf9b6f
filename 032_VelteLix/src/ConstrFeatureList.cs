/*
 * A GenericModelEntityList whose elements are ConstrFeature; it declares nothing further.
 */
namespace VelteLix {
	public interface ConstrFeatureList : GenericModelEntityList<ConstrFeature> {
	}
}
