/*
 * Movable list of export features that can run them and create one from a tag and operation, or
 * from a tag, plot group and export type with an optional plot name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelteLix {

	public interface ExportFeatureList : PropFeatureList, ModelEntityList<PropFeature>, ModelEntity, PrimitiveModelEntity, IEnumerable<PropFeature>, IEnumerable, IListMove {

		ExportFeature create( String tag, String oper );

		ExportFeature create( String tag, String plotGroupTag, String exportType );

		void run();

		ExportFeature create( String tag, String plotGroupTag, String plotName, String exportType );
	}

}
