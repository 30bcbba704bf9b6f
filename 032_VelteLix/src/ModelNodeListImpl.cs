/*
 * A ModelNode list: create and createExtraDim each send one STRING-tagged tag to RunMethod and
 * cast the result to ModelNode.
 */
using VelteLix.Engine;


namespace VelteLix
{
	public class ModelNodeListImpl : ModelEntityListImpl<ModelNode>, ModelNodeList {
	

		#region Constructors

		internal ModelNodeListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

		#endregion

		#region Methods

		public ModelNode create(string tag) {
			return (ModelNode) APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public ModelNode createExtraDim(string tag) {
			return (ModelNode) APIEngine.RunMethod(this, "createExtraDim", PrimitiveDataTypeSerializer.STRING, tag);
		}

		#endregion
	}
}
