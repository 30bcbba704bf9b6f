/*
 * Read-only queries on a geometry: a validity check, edge and face evaluation at parameter values,
 * adjacency between entity dimensions, entity counts, raw vertex, edge and face arrays, bounding
 * box and space dimension, type string, and flags for CAD representation, existence and labelled
 * voids.
 */
using System;

namespace VelteLix {

	public interface GeomInfo : ModelEntity, PrimitiveModelEntity {

		bool check();

		/// <summary>
		/// Edge queries take one edge index and an array s of parameter values; edgeParamRange
		/// gives the range those values are drawn from.
		/// </summary>
		double[] edgeCurvature( int edge, double[] s );

		double[][] edgeDDDX( int edge, double[] s );

		double[][] edgeDDX( int edge, double[] s );

		double[][] edgeDX( int edge, double[] s );

		double[] edgeMaxFaceAngle( int[] edge, int[] face1, int[] face2 );

		double[][] edgeNormal( int edge, double[] s );

		double[] edgeParamRange( int edge );

		double[] edgeTorsion( int edge, double[] s );

		double[][] edgeX( int edge, double[] s );

		/// <summary>
		/// Face queries take one face index and a two-dimensional param array, and faceParamRange
		/// gives its range.
		/// </summary>
		double[][][][] faceDDX( int face, double[][] param );

		double[][][] faceDX( int face, double[][] param );

		double[][][] faceFF1( int face, double[][] param );

		double[][][] faceFF2( int face, double[][] param );

		double[] faceGaussCurvature( int face, double[][] param );

		double[] faceMeanCurvature( int face, double[][] param );

		double[][] faceNormal( int face, double[][] param );

		double[] faceParamRange( int face );

		double[][] faceX( int face, double[][] param );

		/// <summary>
		/// Adjacency goes from fromDim to toDim; overloads with fromIdx return a single row instead
		/// of the full table.
		/// </summary>
		int[][] getAdj( int fromDim, int toDim );

		int[] getAdj( int fromDim, int toDim, int fromIdx );

		int[][] getAdjOrient( int fromDim, int toDim );

		int[] getAdjOrient( int fromDim, int toDim, int fromIdx );

		int[][] getAdjSparse( int fromDim, int toDim );

		double[] getBoundingBox();

		double[][] getEdge();
		
		double[][] getFace();

		int getNBoundaries();

		int getNDomains();

		int getNEdges();

		int getNFaces();

		int[] getNEntities();

		int[] getNEntitiesMesh();

		int getNVertices();

		double[][] getPEdge();

		double[][] getPVertex();

		double[] getSD();

		int getSDim();

		int[][] getStartEnd();

		String getType();

		int[][] getUpDown();
		
		int[][] getUpDownExt();

		double[][] getVertex();

		double[][] getVertexCoord();

		int[] getVertexDomain();

		double[][] getVtx();

		bool hasCadRep();

		new bool exists();

		bool voidsAreLabeled();
	}

}
