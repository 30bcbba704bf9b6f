using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class SolverFeatureListImpl : PropFeatureListImpl, SolverFeatureList
    {
        internal SolverFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public SolverFeature create(System.String tag, System.String type)
        {
            return ((SolverFeature)APIEngine.RunMethod(this, "create", new object[]{0, tag, 0, type}));
        }
        public void move(System.String tag, int newPosition)
        {
            APIEngine.RunMethod(this, "move", new object[]{0, tag, 5, newPosition});
        }
    }
}
