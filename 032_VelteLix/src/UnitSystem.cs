/*
 * Declares a unit system with base, derived and additional unit lists; units in each list can also
 * be looked up by name.
 */
namespace VelteLix
{

	public interface UnitSystem : ModelEntity, PrimitiveModelEntity
	{
	  UnitList baseUnit();
	  UnitList derivedUnit();
	  UnitList additionalUnit();

	  Unit baseUnit(string name);
	  Unit derivedUnit(string name);
	  Unit additionalUnit(string name);
	}
}
