/*
 * An empty PropFeature subtype that View inherits alongside ViewBase.
 */
namespace VelteLix {
	public interface ViewFeature : PropFeature {
	}
}
