/*
 * Extends ShapeFeature without declaring any members of its own.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShCurl : ShapeFeature {
	}
}
