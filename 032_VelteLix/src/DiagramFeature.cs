/*
 * An empty PropFeature subtype, usable wherever a PropFeature is expected.
 */
namespace VelteLix {
	public interface DiagramFeature : PropFeature {
	}
}
