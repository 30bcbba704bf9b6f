/*
 * A PropFeature subtype that declares no members here.
 */
namespace VelteLix {
	public interface SelectionPropFeature : PropFeature {
	}
}
