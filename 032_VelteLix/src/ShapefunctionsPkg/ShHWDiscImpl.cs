/*
 * Proxy built by reflection, passing model and object IDs to the base.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShHWDiscImpl : ShapeFeatureImpl, ShHWDisc {
		internal ShHWDiscImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
