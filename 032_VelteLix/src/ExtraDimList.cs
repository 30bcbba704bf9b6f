/*
 * Enumerable, movable PropFeature list whose create returns an ExtraDimFeature from a tag and
 * operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface ExtraDimList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		new ExtraDimFeature create( String tag, String oper );
	}

}
