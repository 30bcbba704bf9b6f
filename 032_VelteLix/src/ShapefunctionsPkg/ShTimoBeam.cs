/*
 * Extends ShapeFeature without adding any members of its own.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShTimoBeam : ShapeFeature {
	}
}
