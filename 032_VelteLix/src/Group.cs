/*
 * A group entity with a readable and settable paramName, and a movable list that creates groups
 * from a tag and a type.
 */
using System;

namespace VelteLix {
	public interface Group : ModelEntity {
		String		paramName();
		Group  paramName(String name);
		String		type();
	}

	public interface GroupList : ModelEntityList<Group>, IListMove {
		Group		create(String tag, String type);
	}

}
