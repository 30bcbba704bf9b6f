/*
 * Groups the objective, gconstr, bound and scale OptFeature lists and a Constr list; each can be
 * fetched whole or one entry by tag.
 */
using System;

namespace VelteLix {
	public interface OptSequence : ModelEntity {
		OptFeatureList		objective();
		OptFeature			objective(String tag);
		Constr				constr(String tag);
		ConstrList			constr();
		OptFeatureList		gconstr();
		OptFeature			gconstr(String tag);
		OptFeatureList		bound();
		OptFeature			bound(String tag);
		OptFeatureList		scale();
		OptFeature			scale(String tag);
	}
}
