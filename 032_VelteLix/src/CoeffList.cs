/*
 * Enumerable list of Coeff entries; create takes a tag with either several field names or a single
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface CoeffList : ModelEntityList<Coeff>, ModelEntity, PrimitiveModelEntity, IEnumerable<Coeff>, IEnumerable {

		Coeff create( String tag, String[] fields);

		Coeff create(String tag, String field);
	}

}
