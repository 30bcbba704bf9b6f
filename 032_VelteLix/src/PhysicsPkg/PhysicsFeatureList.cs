/*
 * Declares a movable list of physics features, each created from a tag and a feature name,
 * optionally with a dim.
 */
namespace VelteLix.PhysicsPkg
{

	public interface PhysicsFeatureList : ModelEntityList<PhysicsFeature>, IListMove
	{
	  PhysicsFeature create(string tag, string feature);
	  PhysicsFeature create(string tag, string feature, int dim);
	}
}
