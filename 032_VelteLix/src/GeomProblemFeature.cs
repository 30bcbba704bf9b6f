/*
 * Declares no members beyond those that GeomFeature already provides.
 */
namespace VelteLix {
	public interface GeomProblemFeature : GeomFeature {
	}
}
