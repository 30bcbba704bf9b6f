/*
 * Adds no members; ShVec is ShapeFeature under another type name.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShVec : ShapeFeature {
	}
}
