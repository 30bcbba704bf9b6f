/*
 * Base list of PropFeature items, each created from a tag and an oper String; many feature lists
 * here extend it.
 */
using System;

namespace VelteLix {
	public interface PropFeatureList : ModelEntityList<PropFeature> {
		PropFeature create(String tag, String oper);
	}
}
