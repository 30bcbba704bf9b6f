/*
 * An empty ShapeFeature subtype that adds no members of its own.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShEulB3D : ShapeFeature {
	}
}
