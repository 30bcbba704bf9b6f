/*
 * Identifies a selection container by its model ID and object ID pair, and that pair alone decides
 * equality and hashing. ToString gets its text from the engine. The IDs go to the base constructor
 * and are also kept here in properties with private setters.
 */
using VelteLix.Engine;
using System;

namespace VelteLix
{
	public class SelectionContainerImpl : PrimitiveModelEntityImpl, SelectionContainer
	{
		public int ModelID {get; private set;}

		public int ObjectID {get; private set;}

		internal SelectionContainerImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
			this.ModelID = ModelID;
			this.ObjectID = ObjectID;
		}

        /// <summary>
        /// Returns false for null or for any object that is not a SelectionContainerImpl or a
        /// subclass of it.
        /// </summary>
        public override bool Equals(object obj)
        {
            SelectionContainerImpl that = obj as SelectionContainerImpl;
            return that != null && this.ModelID == that.ModelID && this.ObjectID == that.ObjectID;
        }

        public override int GetHashCode() {
            // Multiplication binds before XOR, so IDs 1 and 3 give 8191 ^ 3 = 8188.
            return 8191 * this.ModelID ^ this.ObjectID;
        }

        public override string ToString()
        {
            return (String)APIEngine.RunMethod(this, "toString", new object[]{});
        }
    }
}
