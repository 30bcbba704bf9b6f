/*
 * A title-and-body entity whose setters return Information, so calls can be chained.
 * InformationList adds nothing to GenericModelEntityList.
 */
using System;

namespace VelteLix {
	public interface Information : ModelEntity {
		String			title();
		String			body();
		Information		title(String title);
		Information		body(String text);
	}

	public interface InformationList : GenericModelEntityList<Information> {
	}
}
