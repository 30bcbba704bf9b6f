/*
 * GenericModelEntityList fixed to GeomObject elements, with no members of its own.
 */
namespace VelteLix {
	public interface GeomObjectList : GenericModelEntityList<GeomObject> {
	}
}
