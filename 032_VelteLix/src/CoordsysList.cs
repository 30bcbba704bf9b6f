/*
 * Enumerable, movable PropFeature list whose create builds a Coordsys from a tag, a geometry and a
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface CoordsysList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		Coordsys create(String tag, String geom, String type);
	}

}
