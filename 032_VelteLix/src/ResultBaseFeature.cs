/*
 * Base for result features: a PropFeature that is selectable and holds a list of child features.
 */
namespace VelteLix {
	public interface ResultBaseFeature : PropFeature, SelectionEntity, SelectionContainer {
		PropFeatureList    feature();
	}
}
