/*
 * Fixes the element type of GenericModelEntityList to CoeffFeature and adds no members.
 */
namespace VelteLix {
	public interface CoeffFeatureList : GenericModelEntityList<CoeffFeature> {
	}
}
