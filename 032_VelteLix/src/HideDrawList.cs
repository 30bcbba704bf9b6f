/*
 * A list of HideDraw items that is also a SelectionContainer; new items are created by name.
 */
using System;

namespace VelteLix {
	public interface HideDrawList : ModelEntityList<HideDraw>, SelectionContainer {
		HideDraw   create(String name);
	}
}
