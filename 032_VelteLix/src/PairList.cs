/*
 * A movable list of Pair items, created from a tag, type and geom, with an optional int dim.
 */
using System;

namespace VelteLix {
	public interface PairList : ModelEntityList<Pair>, IListMove {
		Pair       create(String tag, String type, String geom);
		Pair       create(String tag, String type, String geom, int dim);
	}
}
