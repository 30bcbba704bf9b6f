/*
 * GenericModelEntityList fixed to Weak elements, declaring nothing more.
 */
namespace VelteLix {
	public interface WeakList : GenericModelEntityList<Weak> {
	}
}
