/*
 * Identifies a study container by its ModelID and ObjectID pair for equality and hashing, and gets
 * its text from RunMethod's "toString".
 */
using VelteLix.Engine;


namespace VelteLix
{
    public class StudyContainerImpl : PrimitiveModelEntityImpl, StudyContainer
    {
        public int ModelID { get; private set; }

        public int ObjectID { get; private set; }

        internal StudyContainerImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
            this.ModelID = ModelID;
            this.ObjectID = ObjectID;
        }

        public override bool Equals(object obj)
        {

            // Because of the as cast, null or any other type compares unequal; a subclass instance
            // with the same IDs compares equal.
            StudyContainerImpl impl = obj as StudyContainerImpl;
            return impl != null && ModelID == impl.ModelID && ObjectID == impl.ObjectID;

        }

        public override int GetHashCode()
        {
            // Multiplication binds before ^, so this is (8191 * ModelID) ^ ObjectID. For ModelID 1
            // and ObjectID 5 it gives 8191 ^ 5 = 8186, and unchecked lets large products wrap
            // instead of throwing.
            return unchecked(8191 * ModelID ^ ObjectID);
        }

        public override string ToString()
        {
            return (string)APIEngine.RunMethod(this, "toString");
        }
    }
}
