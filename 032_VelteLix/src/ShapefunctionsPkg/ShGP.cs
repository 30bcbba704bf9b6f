/*
 * A ShapeFeature subtype whose only addition is its type name.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShGP : ShapeFeature {
	}
}
