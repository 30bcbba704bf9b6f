/*
 * Declares mesh info that exposes getters only. It covers geoms, dofs, nodes optionally per geom,
 * elements per mesh type, a dof count, mesh types, mesh cases, and field names with per-field dof
 * counts.
 */
namespace VelteLix
{

	public interface XmeshInfo : PrimitiveModelEntity
	{
	  string[] geoms();
	  XmeshInfoDofs dofs();
	  XmeshInfoNodes nodes();
	  XmeshInfoNodes nodes(string geomTag);
	  XmeshInfoElements elements(string meshType);
	  XmeshInfoElements elements(string meshType, string geomTag);
	  int nDofs();
	  string[] meshTypes();
	  string[] meshTypes(string geomTag);
	  string[] meshCases();
	  string[] fieldNames();
	  int[] fieldNDofs();
	}
}
