/*
 * A result feature that is also a view and can be run. It exposes nested result features, its plot
 * group and named local selections. Render data (vertices, elements, boundary elements and typed
 * float data with min and max) is read per render index and group index.
 */
using System;

namespace VelteLix {
	public interface ResultFeature : ResultBaseFeature, ViewBase, ViewFeature {
		void			run();
		ResultFeatureList   feature();
		ResultFeature		feature(String tag);
		ResultFeature     getPlotGroup();
		bool				isPlotGroup();
		LocalSelection    selection(String name);
		/// <summary>
		/// The counting methods getRenderGroups and getGroups(renderIndex) use the same index
		/// parameters that these getters take.
		/// </summary>
		int[]		getVertexElements(int renderIndex, int groupIndex);
		float[][]	getVertices(int renderIndex, int groupIndex);
		int[][]		getBoundaryElements(int renderIndex, int groupIndex);
		int[][]		getElements(int renderIndex, int groupIndex);
		float[]		getData(int renderIndex, int groupIndex, String dataType);
		float[]		getDataMinMax(int renderIndex, int groupIndex, String dataType);
		String[]	getDataTypes(int renderIndex);

		int			getRenderGroups();
		int			getGroups(int renderIndex);
		int         getSDim();
		ResultFeature		create(String tag, String type);		
	}

	public interface ResultFeatureList : PropFeatureList, IListMove {
		ResultFeature		create(String tag, String type);
	}
}
