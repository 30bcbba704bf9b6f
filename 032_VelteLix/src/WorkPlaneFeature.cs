/*
 * A GeomFeature subtype that adds no members of its own.
 */
namespace VelteLix {
	public interface WorkPlaneFeature : GeomFeature {
	}
}
