/*
 * Entity holding field names and integration rules, each set whole from an array or one position
 * by index, with child features looked up or created by tag.
 */
using System;

namespace VelteLix {
	public interface Coeff : ModelEntity, PrimitiveModelEntity {
		Coeff field( String[] fields );

		Coeff field( int pos, String field );

		String[] field();

		CoeffFeatureList feature();

		Coeff intRule( String[] irlist);

		Coeff intRule(int pos, String irule);

		String[] intRule();

		CoeffFeature feature( String tag );

		CoeffFeature create( String tag );
	}

}
