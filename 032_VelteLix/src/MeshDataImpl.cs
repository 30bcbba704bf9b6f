/*
 * Moves mesh data in and out through APIEngine.RunMethod. Vertices are read and written as double
 * matrices, and elements and element entities as int matrices and int arrays keyed by a type
 * string. Most readers and writers have an overload with an INT-tagged position, and the readers
 * also take a number. Further calls count data, list types, clear data, build the mesh or transfer
 * it, optionally to a tag.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class MeshDataImpl : PropFeatureImpl, MeshData
	{
		internal MeshDataImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public double[][] getVertex()
		{
			// The result must be a jagged double[][]; a rectangular double[,] would throw at this
			// cast.
			return (double[][]) APIEngine.RunMethod(this,"getVertex");
		}

		/// <summary>
		/// position and number are sent as two INT-tagged arguments in that order; no bounds check
		/// happens here, so the engine decides on out-of-range values.
		/// </summary>
		public double[][] getVertex(int position, int number)
		{
			return (double[][]) APIEngine.RunMethod(this,"getVertex",PrimitiveDataTypeSerializer.INT,position,PrimitiveDataTypeSerializer.INT,number);
		}

		public int[][] getElem(String type)
		{
			return (int[][]) APIEngine.RunMethod(this,"getElem",PrimitiveDataTypeSerializer.STRING,type);
		}

		/// <summary>
		/// The type string comes first, then position and number, each behind its own tag, matching
		/// the order of getElem(type) plus the range.
		/// </summary>
		public int[][] getElem(String type, int position, int number)
		{
			return (int[][]) APIEngine.RunMethod(this,"getElem",PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.INT,position,PrimitiveDataTypeSerializer.INT,number);
		}

		public int[] getElemEntity(String type)
		{
			return (int[]) APIEngine.RunMethod(this,"getElemEntity",PrimitiveDataTypeSerializer.STRING,type);
		}

		public int[] getElemEntity(String type, int position, int number)
		{
			return (int[]) APIEngine.RunMethod(this,"getElemEntity",PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.INT,position,PrimitiveDataTypeSerializer.INT,number);
		}

		/// <summary>
		/// The vertex matrix goes out under the DOUBLEMATRIX tag and element matrices under
		/// INTMATRIX, so the jagged arrays are handed to RunMethod without any conversion here.
		/// </summary>
		public MeshData setVertex(double[][] vtx)
		{
			return (MeshData) APIEngine.RunMethod(this,"setVertex",PrimitiveDataTypeSerializer.DOUBLEMATRIX,vtx);
		}

		public MeshData setElem(String type, int[][] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElem",PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.INTMATRIX,elem);
		}

		public MeshData setElem(String type, int position, int[][] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElem",PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.INT,position,PrimitiveDataTypeSerializer.INTMATRIX,elem);
		}

		public MeshData setElemEntity(String type, int[] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElemEntity",PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.INTARRAY,elem);
		}

		public MeshData setElemEntity(String type, int position, int[] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElemEntity",PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.INT,position,PrimitiveDataTypeSerializer.INTARRAY,elem);
		}

		/// <summary>
		/// Position comes before the matrix in this call, the same order setElem and setElemEntity
		/// use for their positional overloads.
		/// </summary>
		public MeshData setVertex(int position, double[][] vtx)
		{
			return (MeshData) APIEngine.RunMethod(this,"setVertex",PrimitiveDataTypeSerializer.INT,position,PrimitiveDataTypeSerializer.DOUBLEMATRIX,vtx);
		}

		/// <summary>
		/// createMesh, clearData and transferMesh return nothing, so their effect shows only
		/// through later reads such as getNumVertex.
		/// </summary>
		public void createMesh()
		{
			APIEngine.RunMethod(this,"createMesh");
		}

		public void clearData()
		{
			APIEngine.RunMethod(this,"clearData");
		}

		/// <summary>
		/// Unboxing the count requires a boxed int; null throws at this cast.
		/// </summary>
		public int getNumElem(String type)
		{
			return (int) APIEngine.RunMethod(this,"getNumElem",PrimitiveDataTypeSerializer.STRING,type);
		}

		public String[] getTypes()
		{
			return (String[]) APIEngine.RunMethod(this,"getTypes");
		}

		public int getNumVertex()
		{
			return (int) APIEngine.RunMethod(this,"getNumVertex");
		}

		public void transferMesh()
		{
			APIEngine.RunMethod(this,"transferMesh");
		}

		public void transferMesh(String tag)
		{
			APIEngine.RunMethod(this,"transferMesh",PrimitiveDataTypeSerializer.STRING,tag);
		}
	}
}
