/*
 * Enumerable Constr list whose two create overloads match Constr's global count and shape tag
 * forms.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface ConstrList : ModelEntityList<Constr>, ModelEntity, PrimitiveModelEntity, IEnumerable<Constr>, IEnumerable {

		Constr create( String tag, int nglobal);

		Constr create( String tag, String[] shtags);
	}

}
