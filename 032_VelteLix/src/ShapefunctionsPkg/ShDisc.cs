/*
 * A member-less ShapeFeature subtype with the distinct type name ShDisc.
 */
namespace VelteLix.ShapefunctionsPkg {
	public interface ShDisc : ShapeFeature {
	}
}
