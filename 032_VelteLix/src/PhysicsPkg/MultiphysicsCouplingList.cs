/*
 * Declares a movable list of couplings, each created from a tag, a feature name and a geom,
 * optionally with a dim.
 */
namespace VelteLix.PhysicsPkg
{

	public interface MultiphysicsCouplingList : ModelEntityList<MultiphysicsCoupling>, IListMove
	{
	  MultiphysicsCoupling create(string tag, string feature, string geom, int dim);
	  MultiphysicsCoupling create(string tag, string feature, string geom);
	}
}
