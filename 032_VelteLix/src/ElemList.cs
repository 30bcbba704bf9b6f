/*
 * Enumerable Element list whose create builds an Element from a tag and type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface ElemList : ModelEntityList<Element>, ModelEntity, PrimitiveModelEntity, IEnumerable<Element>, IEnumerable {

		Element create(String tag, String type);

	}

}
