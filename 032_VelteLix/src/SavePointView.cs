/*
 * Extends View, and thereby ViewBase and ViewFeature, with no members.
 */
namespace VelteLix {
	public interface SavePointView : View {
	}
}
