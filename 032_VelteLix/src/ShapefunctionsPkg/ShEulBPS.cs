/*
 * Extends ShapeFeature and declares no further members.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShEulBPS : ShapeFeature {
	}
}
