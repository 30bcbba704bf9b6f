/*
 * Declares a selection whose scope is set through global, the geom overloads, allGeom or all. Its
 * entity numbers are set, added or removed as int params. Each of these returns Selection, so
 * calls chain.
 */
namespace VelteLix
{

	public interface Selection : AbstractSelection, ModelEntity, PrimitiveModelEntity
	{
	  Selection global();
	  Selection geom(string geom);
	  Selection geom(string geom, int dim);
	  /// <summary>
	  /// This overload takes a high and a low dimension together with a typelist.
	  /// </summary>
	  Selection geom(string geom, int highdim, int lowdim, string[] typelist);
	  Selection geom(int dim);
	  Selection allGeom();
	  Selection all();
	  Selection set(params int[] entities);
	  Selection add(params int[] entities);
	  Selection remove(params int[] entities);
	  Selection inherit(bool flag);
	  int inputDimension();
	  int[] inputEntities();
	}
}
