/*
 * Extends no interface and declares no members, so it serves only as a type.
 */
namespace VelteLix {
	public interface SelectionContainer {
	}
}
