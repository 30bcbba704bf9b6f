/*
 * Enumerable, movable PropFeature list whose create returns a DatasetFeature built from a tag and
 * operation name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface DatasetFeatureList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {
		new DatasetFeature create(String tag, String oper);
	}

}
