/*
 * Declares element data: local coords, jagged node and dof tables, and local dof names with their
 * coords.
 */
namespace VelteLix
{

	public interface XmeshInfoElements : PrimitiveModelEntity
	{
	  double[][] localCoords();
	  int[][] nodes();
	  string[] localDofNames();
	  double[][] localDofCoords();
	  int[][] dofs();
	}
}
