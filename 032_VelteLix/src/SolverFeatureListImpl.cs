/*
 * Proxies a list of solver features. It adds engine calls that create a feature from a tag and a
 * type, and move a tagged feature to a new position.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class SolverFeatureListImpl : PropFeatureListImpl, SolverFeatureList
    {
        internal SolverFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public SolverFeature create(System.String tag, System.String type)
        {
            return ((SolverFeature)APIEngine.RunMethod(this, "create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, type}));
        }
        public void move(System.String tag, int newPosition)
        {
            // The engine's reply is dropped, and newPosition is sent without a check here.
            APIEngine.RunMethod(this, "move", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition});
        }
    }
}
