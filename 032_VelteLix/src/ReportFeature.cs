/*
 * A result feature that can be run, nests further report features and creates them by tag and
 * type, plus a movable list of such features.
 */
using System;

namespace VelteLix {
	public interface ReportFeature : ResultBaseFeature {
		ReportFeatureList	feature();
		ReportFeature		feature(String tag);
		void				run();
		ReportFeature		create(String tag, String type);
	}

	public interface ReportFeatureList : PropFeatureList, IListMove {
		ReportFeature		create(String tag, String type);
	}
}
