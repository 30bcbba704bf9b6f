/*
 * Names a GeomObjectSelectionFeature subtype without adding any members of its own.
 */
namespace VelteLix {
	public interface CumulativeSelection : GeomObjectSelectionFeature {
	}
}
