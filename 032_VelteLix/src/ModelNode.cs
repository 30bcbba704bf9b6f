/*
 * A node with a unit system, an sorder string and a local-coordinates flag, plus its list.
 */
using System;

namespace VelteLix {
	public interface ModelNode : ModelEntity {
		/// <summary>
		/// baseSystem returns a UnitSystem object but is set by a name String, so the getter and
		/// setter types differ.
		/// </summary>
		UnitSystem       baseSystem();
		ModelNode  baseSystem(String name);
		String            sorder();
		ModelNode    sorder(String sorder);
		bool			  defineLocalCoord();
		ModelNode   defineLocalCoord(bool define);
	}

	public interface ModelNodeList : ModelEntityList<ModelNode> {
		ModelNode    create(String tag);
		ModelNode    createExtraDim(String tag);
	}
}
