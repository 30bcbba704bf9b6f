/*
 * Declares dof data as arrays: geom numbers, nodes, coords optionally per geom tag, gCoords, dof
 * names, nameInds and solVectorInds.
 */
namespace VelteLix
{

	public interface XmeshInfoDofs : PrimitiveModelEntity
	{
	  int[] geomNums();
	  int[] nodes();
	  double[][] coords();
	  double[][] coords(string xdGeomTag);
	  double[][] gCoords();
	  string[] dofNames();
	  int[] nameInds();
	  int[] solVectorInds();
	}
}
