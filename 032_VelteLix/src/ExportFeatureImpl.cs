/*
 * Wraps an export feature, where each method sends its own name and arguments to
 * APIEngine.RunMethod with this object as the target and casts the result. feature() with no tag
 * returns the child list, feature(tag) returns one child and create adds one. run returns void, so
 * it discards whatever the engine returns.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class ExportFeatureImpl : ResultBaseFeatureImpl, ExportFeature
    {
        internal ExportFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public ExportFeatureList feature()
        {
            return (ExportFeatureList)APIEngine.RunMethod(this, "feature", new object[] {  });
        }
        public ExportFeature feature(String tag)
        {
            return (ExportFeature)APIEngine.RunMethod(this, "feature", new object[] { CommandFlags.NONE, tag });
        }
        public void run()
        {
            APIEngine.RunMethod(this, "run", new object[] {  });
        }
        public ExportFeature create(String tag, String oper)
        {
            return (ExportFeature)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, oper });
        }
    }
}
