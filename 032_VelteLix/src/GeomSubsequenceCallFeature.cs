/*
 * A GeomFeature subtype that declares nothing new of its own.
 */
namespace VelteLix {
	public interface GeomSubsequenceCallFeature : GeomFeature {
	}
}
