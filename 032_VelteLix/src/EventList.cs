/*
 * Enumerable Event list whose create builds an Event from a tag and type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface EventList : ModelEntityList<Event>, ModelEntity, PrimitiveModelEntity, IEnumerable<Event>, IEnumerable {

		new Event create(String tag, String type);
	}

}
