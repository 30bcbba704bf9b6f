/*
 * Declares a physics entity tied to a geom. It holds properties, features, fields, feature info
 * and a diagram. Each collection has a list accessor and a lookup by tag or name.
 */
namespace VelteLix.PhysicsPkg
{

	public interface Physics : SelectionEntity, StudyContainer
	{
	  string geom();
	  PhysicsPropList prop();
	  PhysicsFeatureList feature();
	  PhysicsFeature feature(string tag);
	  PhysicsField field(string field);
	  PhysicsProp prop(string propname);
	  PhysicsFieldList field();
	  string getType();
	  Diagram diagram();

	  FeatureInfoList featureInfo();
	  FeatureInfo featureInfo(string tag);
	  /// <summary>
	  /// The two create overloads differ only by the optional dim argument.
	  /// </summary>
	  PhysicsFeature create(string tag, string feature);
	  PhysicsFeature create(string tag, string feature, int dim);
	}
}
