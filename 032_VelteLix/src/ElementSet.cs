/*
 * Declares nothing beyond Expr, so all of its members are inherited from Expr.
 */
namespace VelteLix {
	public interface ElementSet : Expr {
	}
}
