/*
 * The movable Physics list. Its create overloads progressively add geom and default field names,
 * given either as a flat array or as a jagged array.
 */
using System;

namespace VelteLix {
	using VelteLix.PhysicsPkg;

	public interface PhysicsList : ModelEntityList<Physics>, IListMove {
		Physics create(String tag, String physIntID);
		Physics create(String tag, String physIntID, String geom);
		Physics create(String tag, String physIntID, String geom, String[] defaultFieldNames);
		Physics create(String tag, String physIntID, String geom, String[][] defaultFieldNames);
	}
}
