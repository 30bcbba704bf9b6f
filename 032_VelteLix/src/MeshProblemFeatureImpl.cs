/*
 * Extends the mesh feature and its list with problem data. A problem feature reports an integer
 * depth and returns the problem feature at a given depth index. The problem list adds error and
 * warning name arrays to the inherited create, problemNames and move.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class MeshProblemFeatureImpl : MeshFeatureImpl, MeshProblemFeature
	{
		internal MeshProblemFeatureImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public int depth()
		{
			return (int) APIEngine.RunMethod(this,"depth");
		}

		/// <summary>
		/// depthIndex is sent as one INT-tagged argument; no range check against depth() happens
		/// here.
		/// </summary>
		public MeshProblemFeature get(int depthIndex)
		{
			return (MeshProblemFeature) APIEngine.RunMethod(this,"get",PrimitiveDataTypeSerializer.INT,depthIndex);
		}
	}

	public class MeshProblemFeatureListImpl : MeshFeatureListImpl, MeshProblemFeatureList
	{
		internal MeshProblemFeatureListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public String[] errorNames()
		{
			return (String[]) APIEngine.RunMethod(this,"errorNames");
		}

		public String[] warningNames()
		{
			return (String[]) APIEngine.RunMethod(this,"warningNames");
		}
	}
}
