/*
 * A feature with five string slots (constr, lbound, ubound, comp and scale). Each slot is set by a
 * void overload and read by its parameterless overload, and the list creates features by tag.
 */
using System;

namespace VelteLix {
	public interface OptFeature : PropFeature {
		void            constr(String constrExpr);
		void            lbound(String boundExpr);
		void            ubound(String boundExpr);
		void            comp(String compName);
		void            scale(String scaleExpr);
		String          constr();
		String          lbound();
		String          ubound();
		String          comp();
		String          scale();
	}

	public interface OptFeatureList : PropFeatureList {
		OptFeature  create(String tag);
	}
}
