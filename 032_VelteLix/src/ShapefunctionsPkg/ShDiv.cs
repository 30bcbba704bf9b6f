/*
 * Declares nothing beyond ShapeFeature, from which it inherits all members.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShDiv : ShapeFeature {
	}
}
