/*
 * A typed GenericModelEntityList of SavePointGeom that declares no members.
 */
namespace VelteLix {
	public interface SavePointGeomList : GenericModelEntityList<SavePointGeom> {
	}
}
