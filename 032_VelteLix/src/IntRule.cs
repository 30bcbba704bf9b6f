/*
 * A rule entity with a settable frame tag and a nested list of features, each holding an int
 * order; the list creates rules from a tag and a frame tag.
 */
using System;

namespace VelteLix {
	public interface IntRule : ModelEntity {
		IntRuleFeatureList		feature();
		IntRuleFeature			feature(String tag);
		String        frame();
		IntRule   frame(String frameTag);
		IntRuleFeature			create(String tag);
	}

	public interface IntRuleFeature : ModelEntity, StudyContainer {
		int			order();
		/// <summary>
		/// The order setter returns void, so unlike frame(String) it cannot be chained.
		/// </summary>
		void		order(int gporder);
	}

	public interface IntRuleList : ModelEntityList<IntRule> {
		IntRule create(String tag, String frameTag);
	}

	public interface IntRuleFeatureList : GenericModelEntityList<IntRuleFeature> {
	}
}
