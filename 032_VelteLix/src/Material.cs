/*
 * A material entity that holds information entries, property groups looked up by name, a material
 * type, a selection and nested features. The movable list creates materials from a tag, optionally
 * adding a type and then a component.
 */
using System;

namespace VelteLix {
	public interface Material : PropFeature, SelectionEntity, SelectionContainer, StudyContainer {
		InformationList		info();
		Information			info(String name);
		MaterialModelList	propertyGroup();
		MaterialModel		propertyGroup(String group);
		String		materialType();
		Material	materialType(String name);
		XDLocalSelection    selection();
		MaterialList		feature();
		Material			feature(String tag);
	}

	public interface MaterialList : ModelEntityList<Material>, IListMove {
		Material		create(String tag);
		Material		create(String tag, String type);
		Material		create(String tag, String type, String component);
	}
}
