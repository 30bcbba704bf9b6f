/*
 * Adds nothing to GeomContainer; GeomObjectList holds elements of this type.
 */
namespace VelteLix {
	public interface GeomObject : GeomContainer {
	}
}
