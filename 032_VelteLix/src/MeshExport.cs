/*
 * A PropFeature subtype with no members declared here.
 */
namespace VelteLix {
	public interface MeshExport : PropFeature {
	}
}
