/*
 * Declares a list of units created from a symbol and a quantity, from an int dimension array, or
 * from units with powers.
 */
namespace VelteLix
{

	public interface UnitList : ModelEntityList<Unit>
	{
	  Unit create(string name, string symbol, string quantity);
	  Unit create(string name, int[] dim);
	  Unit create(string name, string[] units, int[] powers);
	}
}
