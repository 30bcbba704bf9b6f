/*
 * Joins SelectionEntity and ExpressionBase into one type without declaring any members itself.
 */
namespace VelteLix {
	public interface ExpressionEntity : SelectionEntity, ExpressionBase {
	}
}
