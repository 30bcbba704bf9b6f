/*
 * Movable list of Expr entries that adds a create taking a tag and a geometry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface ExprList : GenericModelEntityList<Expr>, ModelEntityList<Expr>, ModelEntity, PrimitiveModelEntity, IEnumerable<Expr>, IEnumerable, IListMove{
		Expr create(string tag, String geom);
	}
}
