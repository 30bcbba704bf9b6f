/*
 * An empty GeomFeatureList subtype, kept as a separately named type.
 */
namespace VelteLix {
	public interface GeomProblemFeatureList : GeomFeatureList {
	}
}
