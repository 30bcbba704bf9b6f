/*
 * Declares node data: coords, gCoords, dof names and a jagged dofs table.
 */
namespace VelteLix
{

	public interface XmeshInfoNodes : PrimitiveModelEntity
	{
	  double[][] coords();
	  double[][] gCoords();
	  string[] dofNames();
	  int[][] dofs();
	}
}
