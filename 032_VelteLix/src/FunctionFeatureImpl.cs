using System;
using VelteLix;
using VelteLix.Engine;



namespace VelteLix
{
    public class FunctionFeatureImpl : PropFeatureImpl, FunctionFeature
    {
        internal FunctionFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public FunctionFeatureList feature()
        {
            return (FunctionFeatureList)APIEngine.RunMethod(this, "feature");
        }

        public FunctionFeature feature(String tag)
        {
            return (FunctionFeature)APIEngine.RunMethod(this, "feature", 0, tag);
        }

        public FunctionFeature model(String model)
        {
            return (FunctionFeature)APIEngine.RunMethod(this, "model", 0, model);
        }

        public void importData()
        {
            APIEngine.RunMethod(this, "importData");
        }

        public void exportData(String filename)
        {
            APIEngine.RunMethod(this, "exportData", 0, filename);
        }

        public void discardData()
        {
            APIEngine.RunMethod(this, "discardData");
        }

        public String[] functionNames()
        {
            return (String[])APIEngine.RunMethod(this, "functionNames");
        }

        public FunctionFeature create(String tag, String oper)
        {
            return (FunctionFeature)APIEngine.RunMethod(this, "create", 0, tag, 0, oper);
        }
    }
}
