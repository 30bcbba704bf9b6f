/*
 * Enumerable Field list whose create takes a tag and a field name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface FieldList : ModelEntityList<Field>, ModelEntity, PrimitiveModelEntity, IEnumerable<Field>, IEnumerable {

		Field create(String tag, String fieldname);
	}
}
