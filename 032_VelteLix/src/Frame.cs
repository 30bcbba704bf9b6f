/*
 * Frame contract: shape order, geometry tag and coordinates settable whole or by position, flags
 * for geometry, material, mesh and spatial kinds, accessors to each related frame, and identifier
 * and suffix strings.
 */
using System;

namespace VelteLix {

	public interface Frame : ModelEntity, PrimitiveModelEntity {
		FrameFeature sshape( String tag );

		FrameFeatureList sshape();

		Frame geom( String gtag );

		String geom();

		String[] coord();

		Frame coord( String[] coordlist );

		Frame coord( int pos, String coord);

		bool isGeometryFrame();

		int sorder();

		Frame sorder( int order);

		Frame geometryFrame();

		String identifier();

		String varNameSuffix();

		bool isMaterialFrame();

		bool isMeshFrame();

		Frame materialFrame();

		Frame meshFrame();

		bool isSpatialFrame();

		Frame spatialFrame();

		String[] inPlaneCoord();
	}
}
