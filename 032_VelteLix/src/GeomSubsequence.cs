/*
 * Adds no members to GeomSequence; only the type itself differs.
 */
namespace VelteLix {
	public interface GeomSubsequence : GeomSequence {
	}
}
