/*
 * Enumerable, movable PropFeature list whose create builds a FunctionFeature from a tag and
 * operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface FunctionFeatureList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		FunctionFeature create( String tag, String oper );
	}

}
