/*
 * A probe feature with nested features, named local selections and feature information entries,
 * and genResult taking a solution String. Both the feature and its movable list offer create with
 * a tag and an oper.
 */
using System;

namespace VelteLix {
	using VelteLix.PhysicsPkg;

	public interface ProbeFeature : PropFeature, SelectionEntity, SelectionContainer {
		ProbeFeatureList	feature();
		ProbeFeature		feature(String tag);
		void				genResult(String solution);
		LocalSelection    selection(String name);
		ProbeFeature        create(String tag, String oper);
		FeatureInfoList		featureInfo();
		FeatureInfo			featureInfo(String tag);
	}

	public interface ProbeFeatureList : PropFeatureList, IListMove {
		ProbeFeature    create(String tag, String oper);
	}
}
