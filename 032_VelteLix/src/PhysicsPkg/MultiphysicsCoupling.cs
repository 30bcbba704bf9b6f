/*
 * Declares a coupling that carries parameters, a selection and study containment, and exposes
 * feature info as a list or by tag.
 */
namespace VelteLix.PhysicsPkg
{

	public interface MultiphysicsCoupling : ParameterEntity, SelectionEntity, StudyContainer
	{
	  FeatureInfoList featureInfo();
	  FeatureInfo featureInfo(string tag);
	}
}
