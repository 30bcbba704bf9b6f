/*
 * Extends GeomInfoBase, and through it GeomInfo, with no new members.
 */
namespace VelteLix {
	public interface MeshNative : GeomInfoBase {
	}
}
