/*
 * Result feature that nests its own dataset features, can be run, and creates a deformed
 * configuration from two tags.
 */
using System;

namespace VelteLix {
	public interface DatasetFeature : ResultBaseFeature, PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {
		DatasetFeatureList feature();

		DatasetFeature feature(String tag);

		void run();

		void createDeformedConfig(String gtag, String mtag);

		DatasetFeature create(String tag, String oper);
	}

}
