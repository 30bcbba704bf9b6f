/*
 * An empty ViewList subtype that differs only in its type.
 */
namespace VelteLix {
	public interface SavePointViewList : ViewList {
	}
}
