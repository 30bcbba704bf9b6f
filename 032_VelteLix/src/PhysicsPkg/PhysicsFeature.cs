/*
 * Declares a nestable physics feature with parameters, child features and feature info. Its
 * selection is an XDLocalSelection.
 */
namespace VelteLix.PhysicsPkg
{

	public interface PhysicsFeature : ParameterEntity, SelectionEntity, StudyContainer
	{
	  PhysicsFeatureList feature();
	  PhysicsFeature feature(string tag);

		string getType();

	  FeatureInfoList featureInfo();
	  FeatureInfo featureInfo(string tag);

	  /// <summary>
	  /// This declares selection() with the narrower XDLocalSelection return type, which hides
	  /// SelectionEntity's LocalSelection selection(), so an implementation must supply both
	  /// members.
	  /// </summary>
	  XDLocalSelection selection();

	  PhysicsFeature create(string tag, string feature);
	  PhysicsFeature create(string tag, string feature, int dim);
	}
}
