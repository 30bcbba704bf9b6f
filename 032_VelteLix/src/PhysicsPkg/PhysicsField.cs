/*
 * Declares a field whose name and component names can be read or set, either all at once or one
 * component at a position.
 */
namespace VelteLix.PhysicsPkg
{

	public interface PhysicsField : ModelEntity, PrimitiveModelEntity
	{
	  PhysicsField component(string[] names);
	  PhysicsField component(int pos, string name);
	  string[] component();
	  string field();
	  PhysicsField field(string name);
	}
}
