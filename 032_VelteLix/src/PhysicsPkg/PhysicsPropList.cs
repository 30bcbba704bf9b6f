/*
 * A ModelEntityList of PhysicsProp elements that declares no members itself.
 */
namespace VelteLix.PhysicsPkg {
	public interface PhysicsPropList : ModelEntityList<PhysicsProp> {
	}
}
