/*
 * An empty LocalSelection subtype on which SavePointHideGeom builds.
 */
namespace VelteLix {
	public interface HideGeom : LocalSelection {
	}
}
