/*
 * An empty ShapeFeature subtype, kept as a separately named type.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShHWDisc : ShapeFeature {
	}
}
