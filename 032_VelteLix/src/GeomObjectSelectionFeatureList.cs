/*
 * A typed list of GeomObjectSelectionFeature items, each created from a selection tag and a
 * selection type.
 */
using System;

namespace VelteLix {
	public interface GeomObjectSelectionFeatureList : ModelEntityList<GeomObjectSelectionFeature> {
		GeomObjectSelectionFeature    create(String selectionTag, String selectionType);
	}
}
