/*
 * Adds nothing to PropFeatureList; only the type name differs.
 */
namespace VelteLix {
	public interface SelectionPropFeatureList : PropFeatureList {
	}
}
