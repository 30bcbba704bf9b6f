/*
 * An empty GeomInfo subtype, which MeshNative extends in turn.
 */
namespace VelteLix {
	public interface GeomInfoBase : GeomInfo {
	}
}
