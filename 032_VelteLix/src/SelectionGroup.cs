/*
 * An interface with no base and no members, usable only as a type.
 */
namespace VelteLix {
	public interface SelectionGroup {
	}
}
