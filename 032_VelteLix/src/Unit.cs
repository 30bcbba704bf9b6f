/*
 * Declares a unit whose symbol, scale, offset, quantity and aliases can each be read and set. It
 * also exposes an int dimension array. definition sets the unit from unit names and int powers.
 */
namespace VelteLix
{

	public interface Unit : ModelEntity, PrimitiveModelEntity
	{
	  int[] dimension();
	  string symbol();
	  double scale();
	  double offset();

	  Unit definition(string[] units, int[] powers);
	  Unit symbol(string symbol);
	  Unit scale(double scale);
	  Unit offset(double offset);
	  string quantity();
	  Unit quantity(string id);
	  string[] aliases();
	  Unit aliases(string[] aliases);
	}
}
