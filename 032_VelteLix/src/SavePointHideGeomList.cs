/*
 * An empty HideGeomList subtype, kept as a separately named type.
 */
namespace VelteLix {
	public interface SavePointHideGeomList : HideGeomList {
	}
}
