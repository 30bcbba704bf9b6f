/*
 * Adds nothing to GeomObjectSelection; HideDraw derives from this type.
 */
namespace VelteLix {
	public interface LocalGeomObjectSelection : GeomObjectSelection {
	}
}
