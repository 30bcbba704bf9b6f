/*
 * Wraps a model node, and each accessor forwards its name and any tagged argument to
 * APIEngine.RunMethod before casting the result. Getters take no argument, while each setter sends
 * one tagged value and returns the result cast to ModelNode, which allows calls to be chained.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
	public class ModelNodeImpl : ModelEntityImpl, ModelNode {
		
		#region Constructors

		internal ModelNodeImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {

		}

		#endregion

		#region Methods


		public UnitSystem baseSystem() {
			return (UnitSystem) APIEngine.RunMethod(this, "baseSystem");
		}

		public ModelNode baseSystem(string name) {
			return (ModelNode) APIEngine.RunMethod(this, "baseSystem", PrimitiveDataTypeSerializer.STRING, name);
		}



		public string sorder() {
			return (string) APIEngine.RunMethod(this, "sorder");
		}

		public ModelNode sorder(string sorder) {
			return (ModelNode)APIEngine.RunMethod(this, "sorder", PrimitiveDataTypeSerializer.STRING, sorder);
		}



		/// <summary>
		/// Unboxes to Boolean, so a null result throws NullReferenceException instead of reading as
		/// false.
		/// </summary>
		public Boolean defineLocalCoord() {
			return (Boolean) APIEngine.RunMethod(this, "defineLocalCoord");
		}

		public ModelNode defineLocalCoord(Boolean define) {
			return (ModelNode) APIEngine.RunMethod(this, "defineLocalCoord", PrimitiveDataTypeSerializer.BOOLEAN, define);
		}

		#endregion
	}
}
