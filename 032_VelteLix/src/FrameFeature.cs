/*
 * Frame sub-feature with a type, reference frame tag and shape order, plus coordinate dofs and
 * expressions set whole from an array or one position at a time.
 */
using System;

namespace VelteLix {
	public interface FrameFeature : SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		FrameFeature type( String type );

		String type();

		FrameFeature refframe( String frameTag );

		String refframe();

		int sorder();

		FrameFeature sorder( int order );

		FrameFeature coorddof( String[] dofs);

		FrameFeature coorddof( int pos, String dof);

		FrameFeature coordexpr( String[] dofs);

		FrameFeature coordexpr(int pos, String expr);

		String[] coorddof();

		String[] coordexpr ();

	}

}
