/*
 * Measurement results on a GeomObjectSelection: entity counts, volume, boundary volume, vertex
 * coordinates and distances.
 */
namespace VelteLix {
	public interface GeomMeasure : ModelEntity, PrimitiveModelEntity, SelectionContainer {

		int[] getNEntities();

		GeomObjectSelection selection();

		double getVolume();

		double getBoundaryVolume();

		double[] getVtxCoord();

		double[] getVtxDistance();
	}

}
