/*
 * Proxy built by APIEngine reflection through the internal (int, int) constructor.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShEulB3DImpl : ShapeFeatureImpl, ShEulB3D {
		internal ShEulB3DImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
