/*
 * GenericModelEntityList bound to SavePointData elements, with nothing added.
 */
namespace VelteLix {
	public interface SavePointDataList : GenericModelEntityList<SavePointData> {
	}
}
