/*
 * Enumerable list of PropFeature entries whose create takes a tag and a type and returns a
 * BEMFeature.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface BEMFeatureList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable {

		BEMFeature create( String tag, String type );
	}

}
