/*
 * Extends LocalGeomObjectSelection, and through it GeomObjectSelection, adding no members.
 */
namespace VelteLix {
	public interface HideDraw : LocalGeomObjectSelection {
	}
}
