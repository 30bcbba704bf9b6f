/*
 * An empty ShapeFeature subtype, usable wherever a ShapeFeature is expected.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShDRM : ShapeFeature {
	}
}
