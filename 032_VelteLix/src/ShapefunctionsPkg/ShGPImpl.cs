/*
 * Proxy for a server object, constructed by reflection with model and object IDs.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShGPImpl : ShapeFeatureImpl, ShGP {
		internal ShGPImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
