/*
 * A mutable store of vertex coordinates, per-type element arrays and element entity numbers, where
 * the type is given as a String and listed by getTypes. Each getter and setter also has a form
 * that takes a position, and the getters additionally take a number. createMesh, clearData and
 * transferMesh act on the stored data as a whole.
 */
using System;

namespace VelteLix {
	public interface MeshData : PropFeature, SelectionEntity, SelectionContainer {
		/// <summary>
		/// Vertices come back as double arrays, while elements and element entities are int arrays.
		/// </summary>
		double[][]  getVertex();
		double[][]  getVertex(int position, int number);
		int[][]     getElem(String type);
		int[][]     getElem(String type, int position, int number);
		int[]       getElemEntity(String type);
		int[]       getElemEntity(String type, int position, int number);
		MeshData    setVertex(double[][] vtx);
		MeshData    setElem(String type, int[][] elem);
		MeshData    setElem(String type, int position, int[][] elem);
		MeshData    setElemEntity(String type, int[] elem);
		MeshData    setElemEntity(String type, int position, int[] elem);
		MeshData    setVertex(int position, double[][] vtx);
		void        createMesh();
		void        clearData();
		int         getNumElem(String type);
		String[]    getTypes();
		int 		getNumVertex();
		void 		transferMesh();
		void 		transferMesh(String tag);
	}
}
