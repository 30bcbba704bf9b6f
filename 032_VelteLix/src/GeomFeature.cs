/*
 * Geometry sequence feature: reaches its owning GeomSequence, object names, output selections,
 * named object selections and problem features, edits vertices and edges by integer index
 * (vertexNew and edgeNew return an int), and imports to or updates a CAD parameter table with add
 * and overwrite flags.
 */
using System;

namespace VelteLix {
	public interface GeomFeature : GeomMeshFeature, PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		GeomObjectGroupSelection detail();

		GeomFeature find();

		GeomSequence geom();

		String[] objectNames();

		GeomProblemFeatureList problem();

		GeomProblemFeature problem( String fTag );

		GeomObjectSelection selection( String name );

		String[] outputSelection();

		int vertexNew();

		void vertexDelete( int vertex );

		void vertexSnap( int vertex );

		void startVertexDisconnect( int edge );

		void endVertexDisconnect( int edge );

		int edgeNew();

		void edgeDelete( int edge );

		new void importToTable();

		void updateCadParamTable( Boolean addParameters, Boolean overwriteValues );
	}

}
