/*
 * A SelectionList subtype that declares nothing of its own.
 */
namespace VelteLix {
	public interface SavePointSelectionList : SelectionList {
	}
}
