/*
 * Binds GenericModelEntityList to ElementSet elements and adds no members.
 */
namespace VelteLix {
	public interface ElementSetList : GenericModelEntityList<ElementSet> {
	}
}
