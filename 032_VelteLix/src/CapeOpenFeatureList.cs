/*
 * Enumerable, movable list shared with the function feature list contract, whose create builds a
 * CapeOpenFeature from a tag and operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface CapeOpenFeatureList : FunctionFeatureList, PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		CapeOpenFeature create( String tag, String oper );
	}

}
