/*
 * Adds no members to SelectionFeature; everything it offers is inherited.
 */
namespace VelteLix {
	public interface SavePointSelection : SelectionFeature {
	}
}
