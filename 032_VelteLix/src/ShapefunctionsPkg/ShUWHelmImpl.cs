/*
 * Proxy built by reflection through the internal (int, int) constructor shown.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShUWHelmImpl : ShapeFeatureImpl, ShUWHelm {
		internal ShUWHelmImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
