/*
 * Enumerable, movable PropFeature list creating Cpl features from a tag and type, with an overload
 * that also names a geometry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface CplList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		Cpl create( String tag, String type );
		Cpl create( String tag, String type, String geom );
	}

}
