/*
 * Enumerable, movable PropFeature list whose create builds a BatchFeature from a tag and an
 * operation name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface BatchFeatureList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		BatchFeature create( String tag, String oper );
	}

}
