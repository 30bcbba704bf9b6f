/*
 * Lets a list move an item, identified by its tag, to a new integer position; many list interfaces
 * here inherit it.
 */
using System;

namespace VelteLix {
	public interface IListMove {
		void		move(String tag, int newPosition);
	}
}
