/*
 * Declares no members, so ShBar offers just what ShapeFeature declares.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShBar : ShapeFeature {
	}
}
