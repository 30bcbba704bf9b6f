/*
 * Identifies a model entity by a ModelID and ObjectID pair, and forwards display, container and
 * string queries through APIEngine.RunMethod.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{

	public class PrimitiveModelEntityImpl : PrimitiveModelEntity
	{
		public int ModelID { get; private set; }
		public int ObjectID { get; private set; }

		internal PrimitiveModelEntityImpl(int ModelID, int ObjectID)
		{
			this.ModelID = ModelID;
			this.ObjectID = ObjectID;
		}

		public string getDisplayString()
		{
			return (string)APIEngine.RunMethod(this, "getDisplayString");
		}

		public PrimitiveModelEntity getContainer()
		{
			return (PrimitiveModelEntity)APIEngine.RunMethod(this, "getContainer");
		}

		public override bool Equals(Object obj)
		{
			// Because `as` accepts subclasses, a ModelEntityImpl and a SelectionEntityImpl with
			// the same IDs compare equal.
			var that = obj as PrimitiveModelEntityImpl;

			return ((that != null) && (this.ModelID == that.ModelID) && (this.ObjectID == that.ObjectID));
		}

		public override int GetHashCode() {
			// Multiplication binds before XOR; for example, ModelID 1 and ObjectID 2 give 8191 ^ 2
			// = 8189.
			return 8191 * ModelID ^ ObjectID;
		}
      
		public override string ToString()
		{
			return (string)APIEngine.RunMethod(this, "toString");
		}
	}
}
