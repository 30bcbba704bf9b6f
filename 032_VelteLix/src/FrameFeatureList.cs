/*
 * Enumerable FrameFeature list whose create takes a tag and a type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface FrameFeatureList : ModelEntityList<FrameFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<FrameFeature>, IEnumerable {

		FrameFeature create( String tag, String type );
	}

}
