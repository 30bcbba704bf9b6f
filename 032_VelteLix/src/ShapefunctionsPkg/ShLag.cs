/*
 * A ShapeFeature subtype with no members declared here.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShLag : ShapeFeature {
	}
}
