/*
 * Combines ViewBase and ViewFeature into one type without adding members.
 */
namespace VelteLix {
	public interface View : ViewBase, ViewFeature {
	}
}
