/*
 * Root contract that gives every entity a display string and a container; because the container is
 * itself a PrimitiveModelEntity, parents can be walked upward.
 */
using System;

namespace VelteLix {
	public interface PrimitiveModelEntity {
		String getDisplayString();
		PrimitiveModelEntity	getContainer();
	}
}
