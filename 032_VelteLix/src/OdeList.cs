/*
 * Types GenericModelEntityList with Ode elements and declares nothing more.
 */
namespace VelteLix {
	public interface OdeList : GenericModelEntityList<Ode> {
	}
}
