/*
 * An empty GeomObjectSelection subtype from which CumulativeSelection derives.
 */
namespace VelteLix {
	public interface GeomObjectSelectionFeature : GeomObjectSelection {
	}
}
