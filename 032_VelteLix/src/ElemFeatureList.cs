/*
 * Enumerable ElemFeature list whose create takes a tag and type, or only a type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface ElemFeatureList : ModelEntityList<ElemFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<ElemFeature>, IEnumerable {

		ElemFeature create( String tag, String type );

		new ElemFeature create( String type );

	}

}
