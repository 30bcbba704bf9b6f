/*
 * Lets callers list parameter names with param and test for a single name with hasParam.
 */
using System;

namespace VelteLix {
	public interface ParameterContainer {
		bool    hasParam(String pname);
		String[]  param();
	}
}
