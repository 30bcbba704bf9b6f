/*
 * Extends GeomInfo without new members; GeomObject builds on this type.
 */
namespace VelteLix {
	public interface GeomContainer : GeomInfo {
	}
}
