/*
 * Typed enumerable entity list whose create needs only a tag and returns T.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {
	
	public interface GenericModelEntityList<T> : ModelEntityList<T>, ModelEntity, PrimitiveModelEntity, IEnumerable<T>, IEnumerable {

		T create( String tag);
	}
}
