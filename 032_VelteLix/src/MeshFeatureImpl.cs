/*
 * Gives mesh features access to child features, selections and problem features, and lets them
 * expand or create features. The list type creates features, reads problem names and moves
 * entries, and each member makes one APIEngine.RunMethod call.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class MeshFeatureImpl : GeomMeshFeatureImpl, MeshFeature
	{
		internal MeshFeatureImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public void expand()
		{
			APIEngine.RunMethod(this,"expand");
		}

		/// <summary>
		/// The feature and its list both expose create(tag, oper), and both send two STRING-tagged
		/// arguments under "create".
		/// </summary>
		public MeshFeature create(String tag, String oper)
		{
			return (MeshFeature) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,oper);
		}

		public MeshFeatureList feature()
		{
			return (MeshFeatureList) APIEngine.RunMethod(this,"feature");
		}

		public MeshFeature feature(String tag)
		{
			return (MeshFeature) APIEngine.RunMethod(this,"feature",PrimitiveDataTypeSerializer.STRING,tag);
		}

		/// <summary>
		/// Both overloads send "selection", but this one takes a name and is cast to LocalSelection
		/// while the overload without arguments is cast to MeshSelection, so the two overloads
		/// return different interfaces.
		/// </summary>
		public LocalSelection selection(String name)
		{
			return (LocalSelection) APIEngine.RunMethod(this,"selection",PrimitiveDataTypeSerializer.STRING,name);
		}

		public MeshSelection selection()
		{
			return (MeshSelection) APIEngine.RunMethod(this,"selection");
		}

		public MeshProblemFeatureList problem()
		{
			return (MeshProblemFeatureList) APIEngine.RunMethod(this,"problem");
		}

		/// <summary>
		/// Problem features come back as MeshProblemFeature, which extends this class.
		/// </summary>
		public MeshProblemFeature problem(String tag)
		{
			return (MeshProblemFeature) APIEngine.RunMethod(this,"problem",PrimitiveDataTypeSerializer.STRING,tag);
		}
	}

	/// <summary>
	/// MeshFeatureListImpl derives from PropFeatureListImpl rather than from a generic list base,
	/// and MeshProblemFeatureListImpl inherits these three members from it.
	/// </summary>
	public class MeshFeatureListImpl : PropFeatureListImpl, MeshFeatureList
	{
		internal MeshFeatureListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public MeshFeature create(String tag, String oper)
		{
			return (MeshFeature) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,oper);
		}

		public String[] problemNames()
		{
			return (String[]) APIEngine.RunMethod(this,"problemNames");
		}

		/// <summary>
		/// move sends the same STRING tag and INT position pair as IListMoveImpl.move.
		/// </summary>
		public void move(String tag, int newPosition)
		{
			APIEngine.RunMethod(this,"move",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.INT,newPosition);
		}
	}
}
