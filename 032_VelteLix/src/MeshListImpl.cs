/*
 * A list of mesh sequences that can clear its meshes, create a sequence from a tag and gtag, and
 * run, with each call made through APIEngine.RunMethod.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class MeshListImpl : ModelEntityListImpl<MeshSequence>, MeshList
	{
		internal MeshListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public void clearMeshes()
		{
			APIEngine.RunMethod(this,"clearMeshes");
		}

		/// <summary>
		/// tag and gtag go out in that order as two STRING-tagged arguments.
		/// </summary>
		public MeshSequence create(String tag, String gtag)
		{
			return (MeshSequence) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,gtag);
		}

		public void run()
		{
			APIEngine.RunMethod(this,"run");
		}
	}
}
