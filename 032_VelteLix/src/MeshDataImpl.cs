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
			return (double[][]) APIEngine.RunMethod(this,"getVertex");
		}

		public double[][] getVertex(int position, int number)
		{
			return (double[][]) APIEngine.RunMethod(this,"getVertex",5,position,5,number);
		}

		public int[][] getElem(String type)
		{
			return (int[][]) APIEngine.RunMethod(this,"getElem",0,type);
		}

		public int[][] getElem(String type, int position, int number)
		{
			return (int[][]) APIEngine.RunMethod(this,"getElem",0,type,5,position,5,number);
		}

		public int[] getElemEntity(String type)
		{
			return (int[]) APIEngine.RunMethod(this,"getElemEntity",0,type);
		}

		public int[] getElemEntity(String type, int position, int number)
		{
			return (int[]) APIEngine.RunMethod(this,"getElemEntity",0,type,5,position,5,number);
		}

		public MeshData setVertex(double[][] vtx)
		{
			return (MeshData) APIEngine.RunMethod(this,"setVertex",14,vtx);
		}

		public MeshData setElem(String type, int[][] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElem",0,type,7,elem);
		}

		public MeshData setElem(String type, int position, int[][] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElem",0,type,5,position,7,elem);
		}

		public MeshData setElemEntity(String type, int[] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElemEntity",0,type,6,elem);
		}

		public MeshData setElemEntity(String type, int position, int[] elem)
		{
			return (MeshData) APIEngine.RunMethod(this,"setElemEntity",0,type,5,position,6,elem);
		}

		public MeshData setVertex(int position, double[][] vtx)
		{
			return (MeshData) APIEngine.RunMethod(this,"setVertex",5,position,14,vtx);
		}

		public void createMesh()
		{
			APIEngine.RunMethod(this,"createMesh");
		}

		public void clearData()
		{
			APIEngine.RunMethod(this,"clearData");
		}

		public int getNumElem(String type)
		{
			return (int) APIEngine.RunMethod(this,"getNumElem",0,type);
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
			APIEngine.RunMethod(this,"transferMesh",0,tag);
		}
	}
}
