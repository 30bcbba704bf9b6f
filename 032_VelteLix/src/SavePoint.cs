/*
 * An empty PrimitiveModelEntity subtype with no members of its own.
 */
namespace VelteLix {
	public interface SavePoint : PrimitiveModelEntity {
	}
}
