/*
 * Enumerable Frame list whose create takes a tag and a geometry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface FrameList : ModelEntityList<Frame>, ModelEntity, PrimitiveModelEntity, IEnumerable<Frame>, IEnumerable {

		Frame create( String tag, String geom );
	}

}
