/*
 * Wraps a mesh export entity that adds no members of its own to PropFeatureImpl.
 */
using VelteLix.Engine;

namespace VelteLix
{
	public class MeshExportImpl : PropFeatureImpl, MeshExport
	{
		internal MeshExportImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}
	}
}
