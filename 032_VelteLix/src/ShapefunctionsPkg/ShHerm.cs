/*
 * Declares no members, offering exactly what ShapeFeature declares.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShHerm : ShapeFeature {
	}
}
