/*
 * Server object proxy created through its internal (int, int) constructor by reflection.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShDivImpl : ShapeFeatureImpl, ShDiv {
		internal ShDivImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
