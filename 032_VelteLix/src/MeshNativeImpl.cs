/*
 * A mesh entity that adds no members to GeomInfoBaseImpl beyond its ID-passing constructor.
 */
using VelteLix.Engine;

namespace VelteLix
{
	public class MeshNativeImpl : GeomInfoBaseImpl, MeshNative
	{
		internal MeshNativeImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}
	}
}
