/*
 * An empty ShapeFeature subtype; all of its members come from ShapeFeature.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShArg_2_5 : ShapeFeature {
	}
}
