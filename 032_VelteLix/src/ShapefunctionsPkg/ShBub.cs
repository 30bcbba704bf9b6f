/*
 * A ShapeFeature subtype that adds nothing beyond its own type name.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShBub : ShapeFeature {
	}
}
