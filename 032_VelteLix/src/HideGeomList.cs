/*
 * A list of HideGeom items that is also a SelectionContainer; new items are created by tag.
 */
using System;

namespace VelteLix {
	public interface HideGeomList : ModelEntityList<HideGeom>, SelectionContainer {
		HideGeom   create(String tag);
	}
}
