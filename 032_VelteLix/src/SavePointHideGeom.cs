/*
 * Extends HideGeom, and so LocalSelection, without adding any members.
 */
namespace VelteLix {
	public interface SavePointHideGeom : HideGeom {
	}
}
