/*
 * Wraps an entity that is identified by a model ID and an object ID. Its move and toString calls
 * are forwarded to APIEngine.RunMethod, which receives this instance, the method name, and each
 * argument preceded by its PrimitiveDataTypeSerializer type tag.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class IListMoveImpl : IListMove
	{
		public int ModelID { get; private set; }
		public int ObjectID { get; private set; }

		/// <summary>
		/// The constructor is internal, so only code in this assembly can bind an instance to an ID
		/// pair; the IDs are read-only after construction.
		/// </summary>
		internal IListMoveImpl(int ModelID, int ObjectID)
		{
			this.ModelID = ModelID;
			this.ObjectID = ObjectID;
		}

		public void move(String tag, int newPosition)
		{
			APIEngine.RunMethod(this,"move",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.INT,newPosition);
		}

		public override bool Equals(object obj)
		{
			// Because of `as`, a null argument or one of another type gives false, while subclass
			// instances with the same two IDs compare equal.
			IListMoveImpl o = obj as IListMoveImpl;
			return o != null
				&& (this.ModelID == o.ModelID && this.ObjectID == o.ObjectID);
		}

		public override int GetHashCode()
		{
			// Multiplication binds tighter than XOR, so ModelID 1 and ObjectID 2 give 8191 ^ 2 =
			// 8189; instances equal under Equals share both IDs and therefore the hash.
			return 8191 * this.ModelID ^ this.ObjectID;
		}

		public override String ToString()
		{
			return (String) APIEngine.RunMethod(this,"toString");
		}
	}
}
