/*
 * An empty ShapeFeature subtype that differs only in its type name.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShUWHelm : ShapeFeature {
	}
}
