/*
 * A level feature that maps a geometry name to a mesh name and a physics name to a discretization
 * name, with a movable list.
 */
using System;

namespace VelteLix {
	public interface MultigridLevel : PropFeature, SelectionEntity, SelectionContainer, StudyContainer {
		String mesh(String geom);
		MultigridLevel   mesh(String geom, String mesh);
		/// <summary>
		/// The getters take only the key, and the setters take the key plus the value and return
		/// the level.
		/// </summary>
		MultigridLevel   discretization(String physics, String disc);
		String discretization(String physics);
	}

	public interface MultigridLevelList : PropFeatureList, IListMove {
		MultigridLevel     create(String tag);
	}
}
