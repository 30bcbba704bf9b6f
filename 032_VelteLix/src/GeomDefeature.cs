/*
 * Geometry feature that deletes by tag, one entry or all, returning a GeomFeature.
 */
using System;

namespace VelteLix {
	public interface GeomDefeature : GeomFeature, GeomMeshFeature, PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		GeomFeature delete( String tag );

		new GeomFeature deleteAll( String tag );
	}

}
