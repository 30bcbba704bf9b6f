/*
 * Adds nothing to ShapeFeature; all of its members are inherited.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShHScalar : ShapeFeature {
	}
}
