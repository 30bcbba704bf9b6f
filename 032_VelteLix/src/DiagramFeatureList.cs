/*
 * Enumerable PropFeature list whose create builds a DiagramFeature from a tag and an operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface DiagramFeatureList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable {

		DiagramFeature create( String tag, String oper );
	}

}
