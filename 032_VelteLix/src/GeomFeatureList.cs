/*
 * Movable PropFeature list creating geometry features from a tag and type; createAfter
 * additionally takes a positionTag.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface GeomFeatureList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		GeomFeature create( String featureTag, String featureType );

		GeomFeature createAfter( String featureTag, String featureType, String positionTag );
	}

}
