/*
 * GenericModelEntityList fixed to FeatureInfo elements, adding no members.
 */
namespace VelteLix.PhysicsPkg {
	public interface FeatureInfoList : GenericModelEntityList<FeatureInfo> {
	}
}
