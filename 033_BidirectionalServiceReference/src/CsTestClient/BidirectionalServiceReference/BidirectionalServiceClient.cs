namespace CsTestClient.BidirectionalServiceReference
{
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.CodeDom.Compiler;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class BidirectionalServiceClient : System.ServiceModel.ClientBase<IBidirectionalService>, IBidirectionalService
    {

        public BidirectionalServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public BidirectionalServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public BidirectionalServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public BidirectionalServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public BidirectionalServiceClient()
        {
        }


        public int setEquations(int nEquations, string[] names, string[] values)
        {
            return base.Channel.setEquations(nEquations, names, values);
        }

        public string[] exportModel2(string assocFileName)
        {
            return base.Channel.exportModel2(assocFileName);
        }

        public string[] exportModel3(string cadIdsFile, int needAllBodies)
        {
            return base.Channel.exportModel3(cadIdsFile, needAllBodies);
        }

        public string getGeomUnit(int type)
        {
            return base.Channel.getGeomUnit(type);
        }

        public string queryFeatureType(string featStr)
        {
            return base.Channel.queryFeatureType(featStr);
        }

        public string getLastError()
        {
            return base.Channel.getLastError();
        }

        public string getLastErrorDetails()
        {
            return base.Channel.getLastErrorDetails();
        }

        public string getLastWarnings()
        {
            return base.Channel.getLastWarnings();
        }

        public int openModel(string model)
        {
            return base.Channel.openModel(model);
        }

        public int saveModel(string filename)
        {
            return base.Channel.saveModel(filename);
        }

        public int close()
        {
            return base.Channel.close();
        }

        public void quit()
        {
            base.Channel.quit();
        }

        public string[] getParameterInfo(string[] inNames, ref string warning)
        {
            return base.Channel.getParameterInfo(inNames, ref warning);
        }

        public void setAssocFlags(int assocFlags)
        {
            base.Channel.setAssocFlags(assocFlags);
        }

        public void setObjectTypeFilter(int objectTypeFilterFlag)
        {
            base.Channel.setObjectTypeFilter(objectTypeFilterFlag);
        }
    }
}
