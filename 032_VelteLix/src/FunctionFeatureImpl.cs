/*
 * Wraps a function feature held by the engine. It reaches child features, passes a model string,
 * imports, exports or discards data, lists function names and creates children, each method
 * forwarding one named engine call.
 */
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
            return (FunctionFeature)APIEngine.RunMethod(this, "feature", PrimitiveDataTypeSerializer.STRING, tag);
        }

        public FunctionFeature model(String model)
        {
            return (FunctionFeature)APIEngine.RunMethod(this, "model", PrimitiveDataTypeSerializer.STRING, model);
        }

        /// <summary>
        /// importData, exportData and discardData return nothing, so any reply the engine sends
        /// back is dropped.
        /// </summary>
        public void importData()
        {
            APIEngine.RunMethod(this, "importData");
        }

        public void exportData(String filename)
        {
            APIEngine.RunMethod(this, "exportData", PrimitiveDataTypeSerializer.STRING, filename);
        }

        public void discardData()
        {
            APIEngine.RunMethod(this, "discardData");
        }

        public String[] functionNames()
        {
            return (String[])APIEngine.RunMethod(this, "functionNames");
        }

        /// <summary>
        /// Not virtual, and CapeOpenFeatureImpl hides it with new, so the version that runs depends
        /// on the reference's static type; both send the same create request.
        /// </summary>
        public FunctionFeature create(String tag, String oper)
        {
            return (FunctionFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper);
        }
    }
}
