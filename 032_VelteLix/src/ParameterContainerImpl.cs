/*
 * Wraps a remote parameter container and keeps its ModelID and ObjectID, which gives it value
 * equality. hasParam and param query the engine, and ToString returns the engine's toString text.
 */
using VelteLix.Engine;
using System;

namespace VelteLix
{
    public class ParameterContainerImpl : PrimitiveModelEntityImpl, ParameterContainer
    {
        /// <summary>
        /// The setters are private and are only used in the constructor, so the IDs fixed there do
        /// not change afterwards, and neither do the results of Equals and GetHashCode.
        /// </summary>
        public int ModelID { get; private set; }
        public int ObjectID { get; private set; }

        internal ParameterContainerImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
            this.ModelID = ModelID;
            this.ObjectID = ObjectID;
        }

        public bool hasParam(String pname)
        {
            return (bool)APIEngine.RunMethod(this, "hasParam", new Object[] { PrimitiveDataTypeSerializer.STRING, pname });
        }

        public String[] param()
        {
            return (String[])APIEngine.RunMethod(this, "param", new Object[] { });
        }

        public override bool Equals(Object obj)
        {
            ParameterContainerImpl that = obj as ParameterContainerImpl;
            // as yields null for null or for an unrelated type, so those compare unequal without
            // throwing. A subclass instance with the same two IDs compares equal.
            return (that != null) ? this.ModelID == that.ModelID && this.ObjectID == that.ObjectID : false;
        }

        public override int GetHashCode()
        {
            // * binds tighter than ^, so this is (8191*ModelID)^ObjectID. For example, ModelID 1
            // and ObjectID 2 give 8191^2 = 8189. Equal IDs always give equal hashes, which is
            // consistent with Equals.
            return 8191 * ModelID ^ ObjectID;
        }

        public override string ToString()
        {
            return (String)APIEngine.RunMethod(this, "toString", new Object[] { });
        }
    }
}
