/*
 * Builds on ModelEntityList, not GenericModelEntityList, with PhysicsField as the element type.
 */
namespace VelteLix.PhysicsPkg {
	public interface PhysicsFieldList : ModelEntityList<PhysicsField> {
	}
}
