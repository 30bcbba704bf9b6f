/*
 * Adds no members to ShapeFeature; only the type itself is new.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShDens : ShapeFeature {
	}
}
