/*
 * Same measurements as GeomMeasure, but its selection is a LocalSelection.
 */
namespace VelteLix {
	public interface GeomMeasureFinal : ModelEntity, PrimitiveModelEntity, SelectionContainer {

		int[] getNEntities();

		LocalSelection selection();

		double getVolume();

		double getBoundaryVolume();

		double[] getVtxCoord();

		double[] getVtxDistance();
	}
}
